/*
 * Checks contract types in process, with no service involved. It covers how ConfigurationMessage
 * turns a UIMessage into kind, text, options and rule messages, how ConfigStateGraphParameters
 * chooses its spec, and how Configuration reflects the compat engine held on the current user
 * state's graph. The last test puts an engine on that shared graph and must clear it again,
 * because every Configuration built later in the same process reads it.
 */
using System;
using System.Linq;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.Services.WebConfigurator.Contracts;
using Xunit;
using LineItemDocument = Renlerio.MPC.Common.Documents.Configuration;

namespace Renlerio.Services.WebConfigurator.Contracts.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Items are added after construction so that each test can pass any number of them,
        /// including none, in the order given.
        /// </summary>
        private static UIMessage Message(UIMessageType type, string text, params UIMessageItem[] items)
        {
            var message = new UIMessage(type, text);
            message.Items.AddRange(items);
            return message;
        }

        [Fact]
        public void SuggestionMessagesTakeTheStringTableTextWhenEmpty()
        {
            // The add message has empty text, so its Text is expected to come from the string
            // table entry, while the remove message keeps its own text. Both suggestion kinds put
            // their item texts into Options and leave RuleMessages null.
            var add = new ConfigurationMessage(Message(UIMessageType.SuggestionsForThis, "", new UIMessageItem("Chrome frame")));
            var remove = new ConfigurationMessage(Message(UIMessageType.SuggestionsToRemove, "Drop these", new UIMessageItem("Mesh cover")));

            Assert.Equal("SuggestionsForThis", add.Kind);
            Assert.Equal(StringCache.GetString("RUL_MSG_SUG_ADD"), add.Text);
            Assert.Equal(new[] { "Chrome frame" }, add.Options);
            Assert.Equal("Drop these", remove.Text);
            Assert.Equal(new[] { "Mesh cover" }, remove.Options);
            Assert.Null(remove.RuleMessages);
        }

        [Fact]
        public void OtherMessagesLookUpColonTextAndSplitMissingItemsFromRuleMessages()
        {
            // Text that starts with a colon is expected to be looked up by the key after the
            // colon. Of a UIMessageMissingItem and a plain item, only the missing item's text
            // reaches Options. A message with no missing items carries its items as RuleMessages
            // instead.
            var missing = new ConfigurationMessage(Message(UIMessageType.Error, ":RUL_MSG_REQ01", new UIMessageMissingItem("Black frame"), new UIMessageItem("rule")));
            var rules = new ConfigurationMessage(Message(UIMessageType.Info, "Frame", new UIMessageItem("Black frame")));

            Assert.Equal(StringCache.GetString("RUL_MSG_REQ01"), missing.Text);
            Assert.Equal(new[] { "Black frame" }, missing.Options);
            Assert.Null(missing.RuleMessages);
            Assert.Equal("Frame", rules.Text);
            Assert.Null(rules.Options);
            Assert.Equal(new[] { "Black frame" }, rules.RuleMessages);
        }

        [Fact]
        public void UsedSpecPrefersSpecTextAndRejectsBadText()
        {
            // SpecText wins over the constructor's spec and is matched without regard to case.
            // Empty SpecText falls back to the constructor's value, and text that names no spec
            // makes reading UsedSpec throw.
            Assert.Equal(StateGraphSpec.Default, new ConfigStateGraphParameters(StateGraphSpec.All) { SpecText = "dEfAuLt" }.UsedSpec);
            Assert.Equal(StateGraphSpec.All, new ConfigStateGraphParameters(StateGraphSpec.All) { SpecText = "" }.UsedSpec);
            Assert.Throws<ArgumentException>(() => new ConfigStateGraphParameters { SpecText = "everything" }.UsedSpec);
        }

        [Fact]
        public void ConfigurationReflectsTheEngineInProgress()
        {
            // Every Configuration built below reads the engine from this graph, so the finally
            // block sets it back to null even if an assert fails.
            CompatEngineGraph graph = UserState.Get(true).CompatEngineGraph;
            try
            {
                var none = new Configuration();
                // With no engine, Id is -1 and a single message says that nothing is in progress.
                Assert.Equal(-1, none.Id);
                Assert.Equal("Configuration is not in progress.", none.Messages.Single().Text);

                // Series CHAIR, model TASK, line item id 42, in draft mode. While nothing is
                // selected, one message per empty category is expected, naming Frame and then
                // Cover, and DraftMode is the only setting.
                var engine = new CompatEngine("CHAIR", "TASK", null, 42) { IsDraft = true };
                graph.CompatEngine = engine;
                var inProgress = new Configuration();
                Assert.Equal(42, inProgress.Id);
                Assert.True(inProgress.HasErrors);
                Assert.Equal(new[] { "Frame", "Cover" }, inProgress.Messages.Select(m => m.Options.Single()));
                Assert.Equal(ConfigSettingId.DraftMode, inProgress.Settings.Single().Id);
                Assert.Equal(true, inProgress.Settings.Single().Value);
                Assert.Null(new Configuration(false).Xml);

                // Selecting the first option of every required category is enough to clear all
                // errors and messages.
                foreach (UserCategory category in engine.CategoryOptionInfo.EnumCategories().Where(c => c.Required))
                    engine.Select(category, category.Options[0]);
                var complete = new Configuration();
                Assert.False(complete.HasErrors);
                Assert.Empty(complete.Messages);

                // The Xml taken while errors remained reads back as id 42 with its errors. Loading
                // it into an engine and writing it out with no options gives the same Xml.
                var read = new Configuration(inProgress.Xml);
                Assert.Equal(42, read.Id);
                Assert.True(read.HasErrors);
                Assert.Equal(inProgress.Xml, new LineItemDocument(CompatEngine.Load(inProgress.Xml)).GetLineItemXml(Renlerio.MPC.Common.Documents.ConfigurationOptions.None));
            }
            finally
            {
                graph.CompatEngine = null;
            }
        }
    }
}
