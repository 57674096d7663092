/*
 * Builds the serializable snapshot of a configuration session and the messages returned to
 * callers. Configuration either reads a stored line item XML, or pulls its id, error flag,
 * messages, draft setting and optional XML from the current user's CompatEngineGraph. When no
 * configuration is in progress, it falls back to a single info message. GetMessages can rebuild
 * the engine's message set for chosen categories. Without a rebuild, it appends an error for each
 * required category that has no selection, through CreateForRequiredCategories.
 * ConfigurationMessage maps engine UIMessage objects onto a kind, a text, and option or rule
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    [DataContract]
    public sealed class Configuration
    {
        /// <summary>
        /// Reads the current user's graph through Update, using the graph's own engine. Passing
        /// generateXml as false skips building the line item XML.
        /// </summary>
        public Configuration(Boolean generateXml = true)
        {
            this.Update(null, generateXml);
        }

        /// <summary>
        /// Works from the given XML alone, without touching user state. Messages is empty and
        /// deferred rules are false. Settings stays null, so HasSettings is false.
        /// </summary>
        public Configuration(String lineItemXml)
        {
            this.Id = Renlerio.MPC.Common.Documents.Configuration.ExtractLineItemId(lineItemXml);
            this.HasErrors = Renlerio.MPC.Common.Documents.Configuration.ExtractHasErrors(lineItemXml);
            this.HasDeferredRules = false;
            this.Messages = new List<ConfigurationMessage>();
            this.Xml = lineItemXml;
        }

        public void Update(CompatEngine compatEngine = null, Boolean generateXml = true)
        {
            // An explicit engine replaces the graph's engine, but the in-progress check still
            // comes from the graph.
            CompatEngineGraph state = UserState.Get(true).CompatEngineGraph;
            if (compatEngine == null)
                compatEngine = state.CompatEngine;

            if (state.IsConfigurationInProgress)
            {
                this.Id = compatEngine.ActualLineItemId;
                this.HasErrors = compatEngine.HasErrors;
                this.HasDeferredRules = compatEngine.HasDeferredRules;
                this.Messages = Configuration.GetMessages(compatEngine, false, false);
                this.Settings = getSettings(compatEngine);
                this.Xml = generateXml ? new Renlerio.MPC.Common.Documents.Configuration(compatEngine).GetLineItemXml(ConfigurationOptions.None) : null;
            }
            else
            {
                // An Id of -1 marks the no-configuration case. Messages holds one info message, so
                // HasMessages is true here.
                this.Id = -1;
                this.HasErrors = false;
                this.HasDeferredRules = false;
                this.Messages = getNoConfigMessage().ToEnumerable().ToList();
                this.Settings = null;
                this.Xml = null;
            }
        }

        private ConfigurationMessage getNoConfigMessage()
        {
            return new ConfigurationMessage(new UIMessage(UIMessageType.Info, "Configuration is not in progress."));
        }

        internal void ClearXml()
        {
            this.Xml = null;
        }

        [DataMember]
        public Int32 Id { get; private set; }

        [DataMember]
        public String Xml { get; private set; }

        [DataMember]
        public Boolean HasErrors { get; private set; }

        public Boolean HasMessages { get { return this.Messages.Any(); } }

        [DataMember]
        public List<ConfigurationMessage> Messages { get; private set; }

        [DataMember]
        public Boolean HasDeferredRules { get; private set; }

        public Boolean HasSettings { get { return this.Settings != null && this.Settings.Any(); } }

        [DataMember]
        public List<ConfigurationSetting> Settings { get; private set; }

        /// <summary>
        /// errorsOnly matters only when forceRefresh is true, because only then is the engine's
        /// message set rebuilt. categoryIds feeds the rebuild or, without a refresh, the
        /// required-category check.
        /// </summary>
        internal static List<ConfigurationMessage> GetMessages(CompatEngine compatEngine, Boolean errorsOnly, Boolean forceRefresh, String[] categoryIds = null)
        {
            if (forceRefresh)
            {
                // Each id is swapped for its category's ClientId when the engine knows it and
                // otherwise passes through unchanged. For example, ids A and B, where only A maps
                // to client id C1, are joined with a comma from C1 and B. A null or empty list
                // sends "0".
                String catIds = (categoryIds != null && categoryIds.Any()) 
                    ? DelimitedString.Build(categoryIds.Select(catId => new { catId, cat = compatEngine.CategoryOptionInfo.GetCategoryById(catId) }).Select(c => c.cat == null ? c.catId : c.cat.ClientId), ",") : "0";
                compatEngine.BuildCategoryMessageSet(catIds, errorsOnly, true);
            }

            List<ConfigurationMessage> messages =
                compatEngine.HasMessagesToDisplay ?
                compatEngine.MessageSet.Messages.Select(m => new ConfigurationMessage(m)).ToList()
                : new List<ConfigurationMessage>();
            // Required-category errors are added only when the message set was not rebuilt here.
            if (!forceRefresh)
            {
                foreach (ConfigurationMessage msg in ConfigurationMessage.CreateForRequiredCategories(compatEngine, categoryIds))
                {
                    messages.Add(msg);
                }
            }

            return messages;
        }

        private static List<ConfigurationSetting> getSettings(CompatEngine compatEngine)
        {
            // Settings always holds exactly one entry, the engine's draft flag.
            return new List<ConfigurationSetting>() { new ConfigurationSetting(ConfigSettingId.DraftMode, compatEngine.IsDraft) };
        }
    }

    [DataContract]
    [DebuggerDisplay("{DebugDisplay}")]
    public class ConfigurationMessage
    {
        public ConfigurationMessage()
        {
        }

        public ConfigurationMessage(UIMessage src)
        {
            this.Kind = src.Type.ToString();
            // Suggestion messages with empty text get a cached add or remove caption, chosen by
            // type. Every item becomes an option.
            if (UIMessageType.SuggestionsForThis == src.Type || UIMessageType.SuggestionsToRemove == src.Type)
            {
                this.Text = String.IsNullOrEmpty(src.Text)
                    ? (UIMessageType.SuggestionsForThis == src.Type ? StringCache.GetString("RUL_MSG_SUG_ADD") : StringCache.GetString("RUL_MSG_SUG_REM"))
                    : src.Text;
                this.Options = src.Items.Select(i => i.Text.ToString()).ToArray();
            }
            else
            {
                // A leading colon marks the rest of the text as a StringCache key; for example
                // ":KEY" reads the string stored under KEY. Any other text is used verbatim.
                this.Text = src.Text.StartsWith(":") ? StringCache.GetString(src.Text.Substring(1)) : src.Text;
                // If any item is a missing-item entry, only those items become Options and
                // RuleMessages stays null. Otherwise every item becomes a rule message.
                if (src.Items.Any(i => i is UIMessageMissingItem))
                    this.Options = src.Items.Where(i => i is UIMessageMissingItem).Select(i => i.Text.ToString()).ToArray();
                else
                    this.RuleMessages = src.Items.Select(i => i.Text.ToString()).ToArray();
            }
        }

        /// <summary>
        /// Yields nothing unless the engine reports errors. As an iterator, it reads categories
        /// only while the caller enumerates.
        /// </summary>
        internal static IEnumerable<ConfigurationMessage> CreateForRequiredCategories(CompatEngine compatEngine, String[] catIds = null)
        {
            if (!compatEngine.HasErrors)
                yield break;

            // A null or empty catIds matches every category. Otherwise a category's Id must equal
            // one of the given ids exactly.
            Func<UserCategory, Boolean> fnCatFilter = (catIds == null || catIds.Length == 0) ? (Func<UserCategory, Boolean>)(cat => true) : (cat => catIds.Any(x => x == cat.Id));
            // A category is reported only when it is required and has zero selections.
            foreach (UserCategory cat in compatEngine.CategoryOptionInfo.EnumCategories().Where(c => fnCatFilter(c)).Where(c => c.Required && c.SelCount == 0))
            {
                ConfigurationMessage reqdMsg = new ConfigurationMessage()
                {
                    Kind = UIMessageType.Error.ToString(),
                    Text = String.Format(StringCache.GetString("RUL_MSG_REQ01"), cat.Description ),
                    Options = cat.Description.ToEnumerable().ToArray()
                };
                yield return reqdMsg;
            }
        }

        [DataMember]
        public String Kind { get; private set; }

        [DataMember]
        public String Text { get; private set; }

        /// <summary>
        /// Null arrays are left out of the serialized message.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public String[] Options { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public String[] RuleMessages { get; private set; }

        /// <summary>
        /// Backs the DebuggerDisplay attribute and shows, for example, "(Error) text".
        /// </summary>
        internal string DebugDisplay
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append("(");
                sb.Append(this.Kind);
                sb.Append(") ");
                sb.Append(this.Text);
                return sb.ToString();
            }
        }
    }
}
