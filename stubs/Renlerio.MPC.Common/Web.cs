// Stand-in for the platform's Renlerio.MPC.Common.Web UI messages.
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Web
{
    public enum UIMessageType
    {
        Info,
        Error,
        SuggestionsForThis,
        SuggestionsToRemove,
    }

    public class UIMessageItem
    {
        public UIMessageItem(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public class UIMessageMissingItem : UIMessageItem
    {
        public UIMessageMissingItem(string text) : base(text)
        {
        }
    }

    public class UIMessage
    {
        public UIMessage(UIMessageType type, string text)
        {
            Type = type;
            Text = text;
            Items = new List<UIMessageItem>();
        }

        public UIMessageType Type { get; private set; }
        public string Text { get; private set; }
        public List<UIMessageItem> Items { get; private set; }
    }
}
