// Stand-in for the platform's rules engine: its only rule is "a required category needs a selection".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.Common
{
    public class Selection
    {
        public Selection(string categoryId, string optionId, string optionClientId, int index)
        {
            CategoryId = categoryId;
            OptionId = optionId;
            OptionClientId = optionClientId;
            Index = index;
        }

        public string CategoryId { get; private set; }
        public string OptionId { get; private set; }
        public string OptionClientId { get; private set; }
        public int Index { get; private set; }
        public string Id { get { return GetSelectionId(OptionClientId, Index); } }

        public static string GetSelectionId(string optionClientId, int index)
        {
            return string.Format("{0}[{1}]", optionClientId, index);
        }
    }

    public class Selections : List<Selection>
    {
        public Selections()
        {
        }

        public Selections(IEnumerable<Selection> selections) : base(selections)
        {
        }
    }

    public class UserOption
    {
        public UserOption(string id, string clientId, string description)
        {
            Id = id;
            ClientId = clientId;
            Description = description;
        }

        public string Id { get; private set; }
        public string ClientId { get; private set; }
        public string Description { get; private set; }
    }

    public class UserCategory
    {
        private readonly CompatEngine engine;

        internal UserCategory(CompatEngine engine, UserCategory category)
            : this(engine, category.Id, category.ClientId, category.Description, category.Required, category.Options)
        {
        }

        internal UserCategory(CompatEngine engine, string id, string clientId, string description, bool required, List<UserOption> options)
        {
            this.engine = engine;
            Id = id;
            ClientId = clientId;
            Description = description;
            Required = required;
            Options = options;
        }

        public string Id { get; private set; }
        public string ClientId { get; private set; }
        public string Description { get; private set; }
        public bool Required { get; private set; }
        public List<UserOption> Options { get; private set; }
        public int SelCount { get { return engine.Selections.Count(s => s.CategoryId == Id); } }
    }

    public class CategoryOptionInfo
    {
        private readonly List<UserCategory> categories;

        internal CategoryOptionInfo(IEnumerable<UserCategory> categories)
        {
            this.categories = categories.ToList();
        }

        public IEnumerable<UserCategory> EnumCategories()
        {
            return categories;
        }

        public UserCategory GetCategoryById(string id)
        {
            return categories.FirstOrDefault(c => c.Id == id);
        }
    }

    public class MessageSet
    {
        public List<UIMessage> Messages { get; private set; } = new List<UIMessage>();
    }

    public class CompatEngine
    {
        /// <summary>An engine for a catalog series/model; an unknown one has no categories.</summary>
        public CompatEngine(string seriesId, string modelId, string modelVariantId, int lineItemId)
        {
            SeriesId = seriesId;
            ModelId = modelId;
            ModelVariantId = modelVariantId;
            ActualLineItemId = lineItemId;
            object[] model = CatalogDatabase.Rows("SELECT s.Description, s.PublishSetId, m.Description FROM Series s JOIN Model m ON m.SeriesId = s.SeriesId WHERE s.SeriesId = @p0 AND m.ModelId = @p1", seriesId, modelId).FirstOrDefault();
            if (model != null)
            {
                SeriesDescription = (string)model[0];
                PublishSetId = Convert.ToInt32(model[1]);
                ModelDescription = (string)model[2];
            }
            List<object[]> options = CatalogDatabase.Rows("SELECT CategoryId, OptionId, Description FROM CategoryOption WHERE SeriesId = @p0 AND ModelId = @p1 ORDER BY SeqNo", seriesId, modelId);
            CategoryOptionInfo = new CategoryOptionInfo(CatalogDatabase.Rows("SELECT CategoryId, ClientId, Description, Required FROM Category WHERE SeriesId = @p0 AND ModelId = @p1 ORDER BY SeqNo", seriesId, modelId)
                .Select(c => new UserCategory(this, (string)c[0], (string)c[1], (string)c[2], Convert.ToBoolean(c[3]),
                    options.Where(o => (string)o[0] == (string)c[0]).Select(o => new UserOption((string)o[1], c[1] + "." + o[1], (string)o[2])).ToList())));
        }

        public int ActualLineItemId { get; set; }
        public string SeriesId { get; private set; }
        public string SeriesDescription { get; private set; }
        public string ModelId { get; private set; }
        public string ModelDescription { get; private set; }
        public string ModelVariantId { get; private set; }
        public int PublishSetId { get; private set; }
        public bool IsDraft { get; set; }
        public bool LockOnSave { get; set; }
        public bool HasDeferredRules { get; set; }
        public string UILanguage { get; set; }
        public string FormattingCulture { get; set; }
        public Selections Selections { get; private set; } = new Selections();
        /// <summary>Keyed by property client id: "{owner client id}:{propertyId}", the owner a category's client id or a selection id.</summary>
        public Dictionary<string, object> PropertyValues { get; private set; } = new Dictionary<string, object>();
        public Dictionary<string, string> ContextProperties { get; private set; } = new Dictionary<string, string>();
        public CategoryOptionInfo CategoryOptionInfo { get; private set; }
        public MessageSet MessageSet { get; private set; } = new MessageSet();

        public bool HasErrors { get { return CategoryOptionInfo.EnumCategories().Any(c => c.Required && c.SelCount == 0); } }

        public bool HasMessagesToDisplay { get { return MessageSet.Messages.Any(); } }

        public void Select(UserCategory category, UserOption option)
        {
            int index = Selections.Where(s => s.OptionClientId == option.ClientId).Select(s => s.Index + 1).DefaultIfEmpty(0).Max();
            Selections.Add(new Selection(category.Id, option.Id, option.ClientId, index));
            MessageSet.Messages.Clear();
        }

        public void Deselect(Selection selection)
        {
            Selections.Remove(selection);
            MessageSet.Messages.Clear();
        }

        /// <summary>Sets a property value; null removes it.</summary>
        public void SetProperty(string propertyClientId, object value)
        {
            if (value == null)
                PropertyValues.Remove(propertyClientId);
            else
                PropertyValues[propertyClientId] = value;
            MessageSet.Messages.Clear();
        }

        /// <summary>Categories named by client id (comma-separated, "0" for all): an error per required one without selection, and, unless errorsOnly, an info per one with selections.</summary>
        public void BuildCategoryMessageSet(string categoryClientIds, bool errorsOnly, bool refresh)
        {
            string[] named = categoryClientIds.Split(',');
            MessageSet.Messages.Clear();
            foreach (UserCategory category in CategoryOptionInfo.EnumCategories().Where(c => categoryClientIds == "0" || named.Contains(c.ClientId)))
            {
                UIMessage message;
                if (category.Required && category.SelCount == 0)
                {
                    message = new UIMessage(UIMessageType.Error, string.Format(StringCache.GetString("RUL_MSG_REQ01"), category.Description));
                    message.Items.AddRange(category.Options.Select(o => new UIMessageMissingItem(o.Description)));
                }
                else if (!errorsOnly && category.SelCount > 0)
                {
                    message = new UIMessage(UIMessageType.Info, category.Description);
                    message.Items.AddRange(Selections.Where(s => s.CategoryId == category.Id)
                        .Select(s => new UIMessageItem(category.Options.First(o => o.Id == s.OptionId).Description)));
                }
                else
                    continue;
                MessageSet.Messages.Add(message);
            }
        }

        /// <summary>A copy whose changes leave this engine as it is.</summary>
        public CompatEngine Clone()
        {
            var copy = (CompatEngine)MemberwiseClone();
            copy.Selections = new Selections(Selections);
            copy.PropertyValues = new Dictionary<string, object>(PropertyValues);
            copy.ContextProperties = new Dictionary<string, string>(ContextProperties);
            copy.CategoryOptionInfo = new CategoryOptionInfo(CategoryOptionInfo.EnumCategories().Select(c => new UserCategory(copy, c)));
            copy.MessageSet = new MessageSet();
            return copy;
        }

        /// <summary>An engine loaded from line item XML (see Documents.Configuration); malformed XML throws.</summary>
        public static CompatEngine Load(string lineItemXml)
        {
            XElement root = XElement.Parse(lineItemXml);
            var engine = new CompatEngine((string)root.Attribute("series"), (string)root.Attribute("model"), (string)root.Attribute("variant"), (int)root.Attribute("id"))
            {
                IsDraft = (bool)root.Attribute("draft"),
                LockOnSave = (bool)root.Attribute("locked"),
                UILanguage = (string)root.Attribute("language"),
                FormattingCulture = (string)root.Attribute("culture"),
            };
            foreach (XElement context in root.Elements("context"))
                engine.ContextProperties[(string)context.Attribute("name")] = (string)context.Attribute("value");
            foreach (XElement selection in root.Elements("selection"))
                engine.Selections.Add(new Selection((string)selection.Attribute("category"), (string)selection.Attribute("option"), (string)selection.Attribute("optionClientId"), (int)selection.Attribute("index")));
            foreach (XElement property in root.Elements("property"))
                engine.PropertyValues[(string)property.Attribute("id")] = (string)property.Attribute("value");
            return engine;
        }
    }
}
