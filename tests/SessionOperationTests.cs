/*
 * Exercises the session-based WebConfigSvcClient against the shared service host. Each test signs
 * in and creates a configuration from a model, from XML or as a copy. It then drives that
 * configuration through updates, fixes, undo, deferred rules, state graph and message queries,
 * save, cancel, delete and a database query. The session keeps one configuration in progress
 * between calls, so results are checked either in each call's answer or by reading the state graph
 * back through Category. Saved line items are found by header, and a new header per test keeps
 * other tests' line items out of view.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Renlerio.Common.Security;
using Renlerio.Services.WebConfigurator.Contracts;
using Xunit;
using static Renlerio.Services.WebConfigurator.Contracts.Tests.ServiceFixture;

namespace Renlerio.Services.WebConfigurator.Contracts.Tests
{
    /// <summary>
    /// Shares one ServiceFixture, and so one host, with the other service test classes.
    /// </summary>
    [Collection("service")]
    public class SessionOperationTests
    {
        private readonly ServiceFixture service;

        public SessionOperationTests(ServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// Series CHAIR, model TASK. The changes are applied as part of the create.
        /// </summary>
        private static NewModelConfigParameters Model(ConfigHeader header, params ConfigChange[] changes)
        {
            return new NewModelConfigParameters(header, "CHAIR", "TASK") { Changes = changes };
        }

        /// <summary>
        /// A failure result is expected to carry the given code and exactly one non-empty message.
        /// Single makes a second message fail the test.
        /// </summary>
        private static void AssertFailure(ConfigurationFailureCode code, ConfigurationResult result)
        {
            Assert.Equal(ConfigurationResultCode.Failure, result.ResultCode);
            Assert.Equal(code, result.FailureCode);
            Assert.NotEmpty(result.ResultMessages.Single().Message);
        }

        /// <summary>
        /// Reads the full state graph and takes the one category with this id. Single throws if the
        /// id is missing or repeated, which fails the test.
        /// </summary>
        private static StateGraphCategoryBase Category(WebConfigSvcClient client, string categoryId)
        {
            return client.GetStateGraph(new ConfigStateGraphParameters(StateGraphSpec.All)).Categories.Single(c => c.Id == categoryId);
        }

        /// <summary>
        /// The id is taken from the create, because a save ends the configuration in progress. The
        /// save itself must succeed.
        /// </summary>
        private static int Saved(WebConfigSvcClient client, ConfigHeader header, params ConfigChange[] changes)
        {
            int lineItemId = client.CreateConfiguration(Model(header, changes)).LineItemId;
            Assert.Equal(ConfigurationResultCode.Success, client.SaveConfiguration().ResultCode);
            return lineItemId;
        }

        [Fact]
        public void OperationsNeedSignInAndKeepAliveKeepsTheSession()
        {
            using (WebConfigSvcClient client = service.Client())
            {
                // Before AuthenticateClient, any operation faults with an access fault. Empty
                // connect info is then enough to sign in.
                Assert.Throws<FaultException<IntegratorUserAccessFault>>(() => client.CreateConfiguration(Model(NewHeader())));

                client.AuthenticateClient(new ClientConnectInfo());
                int lineItemId = client.CreateConfiguration(Model(NewHeader())).LineItemId;
                // KeepAlive must leave the configuration in progress, so GetConfiguration still
                // answers the line item just created.
                client.KeepAlive();

                Assert.Equal(lineItemId, client.GetConfiguration(new GetConfigParameters()).Configuration.Id);
            }
        }

        [Fact]
        public void CreateFromModelStartsWithTheRequiredCategoryError()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                // With only the frame selected, the create succeeds but holds a single Error
                // message whose options name Cover, the category still unfilled. The session
                // context echoes the series, the model and the new line item id.
                CreateConfigurationResult result = client.CreateConfiguration(Model(NewHeader(), SelectionChange.Add("BLACK", "FRAME")));

                Assert.Equal(ConfigurationResultCode.Success, result.ResultCode);
                Assert.Equal(result.LineItemId, result.Configuration.Id);
                Assert.Equal(result.LineItemId, result.SessionContext.LineItemId);
                Assert.Equal("CHAIR", result.SessionContext.SeriesId);
                Assert.Equal("TASK", result.SessionContext.ModelId);
                Assert.True(result.Configuration.HasErrors);
                ConfigurationMessage message = result.Configuration.Messages.Single();
                Assert.Equal("Error", message.Kind);
                Assert.Equal(new[] { "Cover" }, message.Options);

                // An unknown model comes back as an InvalidArgument failure, not as a fault.
                AssertFailure(ConfigurationFailureCode.InvalidArgument, client.CreateConfiguration(new NewModelConfigParameters(NewHeader(), "CHAIR", "SOFA")));
            }
        }

        [Fact]
        public void CreateFromXmlTakesTheXmlsSelections()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                // The XML of a configuration with a BLACK frame feeds a second create. That create
                // takes id 7001 from its parameters and then adds MESH, so with both picks made no
                // errors remain.
                string xml = client.CreateConfiguration(Model(NewHeader(), SelectionChange.Add("BLACK", "FRAME"))).Configuration.Xml;

                CreateConfigurationResult result = client.CreateConfiguration(new NewXmlConfigParameters(NewHeader(), xml, 7001) { Changes = new ConfigChange[] { SelectionChange.Add("MESH") } });

                Assert.Equal(7001, result.LineItemId);
                Assert.False(result.Configuration.HasErrors);
                Assert.Equal("BLACK", Category(client, "FRAME").Selections.Single().Id);
                // Truncated XML is rejected with InvalidArgument.
                AssertFailure(ConfigurationFailureCode.InvalidArgument, client.CreateConfiguration(new NewXmlConfigParameters(NewHeader(), "<lineItem id=", null)));
            }
        }

        [Fact]
        public void CreateFromCopyTakesTheSourceHeadersLineItem()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                ConfigHeader source = NewHeader();
                // A SILVER frame is saved under the source header. The copy reads that line item
                // into a new header under id 7002.
                Saved(client, source, SelectionChange.Add("SILVER", "FRAME"));

                CreateConfigurationResult copy = client.CreateConfiguration(new NewCopyConfigParameters(NewHeader(), source, 7002));

                Assert.Equal(7002, copy.Configuration.Id);
                Assert.Equal("SILVER", Category(client, "FRAME").Selections.Single().Id);
                // A source header with nothing saved under it fails with InvalidArgument.
                AssertFailure(ConfigurationFailureCode.InvalidArgument, client.CreateConfiguration(new NewCopyConfigParameters(NewHeader(), NewHeader(), 7003)));
            }
        }

        [Fact]
        public void LoadGivesReadOnlyAccessToALockedLineItem()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                ConfigHeader header = NewHeader();
                int open = Saved(client, header);
                // The second line item is saved with LockOnSave. Loading it gives ReadOnly with a
                // reason, and after that load the header's metadata reports read-only too, while
                // the first line item loads with Full access.
                int locked = Saved(client, header, new SetSettingChange { Setting = ConfigSettingId.LockOnSave, Value = true });

                LoadConfigurationResult openResult = client.LoadConfiguration(new LoadConfigParameters(header, open));
                Assert.Equal(AccessLevel.Full, openResult.AccessLevel);
                Assert.Equal(open, openResult.Configuration.Id);
                LoadConfigurationResult lockedResult = client.LoadConfiguration(new LoadConfigParameters(header, locked));
                Assert.Equal(AccessLevel.ReadOnly, lockedResult.AccessLevel);
                Assert.NotNull(lockedResult.AccessLevelReason);
                Assert.True(client.GetMetadata(header).IsReadOnly);
                // Id 1 is not expected among the line items of this new header, so the load fails.
                AssertFailure(ConfigurationFailureCode.InvalidArgument, client.LoadConfiguration(new LoadConfigParameters(header, 1)));
            }
        }

        [Fact]
        public void ReplaceXmlReplacesTheSavedLineItem()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                ConfigHeader header = NewHeader();
                int lineItemId = Saved(client, header);
                // The metadata XML wraps the saved line items in a lineItems element. Stripping
                // those tags leaves just the one line item's XML to pass back.
                string xml = client.GetMetadata(header).ConfigurationXml.Replace("<lineItems>", "").Replace("</lineItems>", "");

                // The replace applies MESH on top of the XML and writes over the saved line item,
                // as the header's metadata then shows.
                ReplaceConfigurationResult result = client.ReplaceConfiguration(new ReplaceXmlConfigParameters(header, xml, lineItemId) { Changes = new ConfigChange[] { SelectionChange.Add("MESH") } });

                Assert.Equal(ConfigurationResultCode.Success, result.ResultCode);
                Assert.Contains("option=\"MESH\"", client.GetMetadata(header).ConfigurationXml);
            }
        }

        [Fact]
        public void SelectionAndPropertyChangesShowInTheStateGraph()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                client.CreateConfiguration(Model(NewHeader()));

                // Every change form runs in one update, in order. Tilt is set and then reset, so
                // only Height stays on the BLACK selection. Two FIXED arms are added, one by raw
                // id and one with no category given. The Pad changes reach them by index 1 and by
                // record id index 0, so ARMS reads hard then soft.
                UpdateConfigurationResult result = client.UpdateConfiguration(new UpdateConfigParameters(new ConfigChange[]
                {
                    SelectionChange.Add("BLACK", "FRAME"),
                    RawSelectionChange.Add("c3.FIXED"),
                    SelectionChange.Add("FIXED"),
                    SetPropertyChange.Create("FRAME", "BLACK", "Height", 45),
                    SetPropertyChange.Create("FRAME", "BLACK", "Tilt", "on"),
                    ResetPropertyChange.Create("FRAME", "BLACK", "Tilt"),
                    SetPropertyChangeEx.StaticProperty("COVER", "Note", "quiet"),
                    SetPropertyChangeEx.BySelectionIndex("ARMS", "FIXED", 1, "Pad", "soft"),
                    SetPropertyChangeEx.ByRecordId("c3.FIXED[0]", "Pad", "hard"),
                    SetRawPropertyChange.Create("c1:Finish", "matte"),
                }));

                Assert.Equal(ConfigurationResultCode.Success, result.ResultCode);
                StateGraphSelectionBase black = Category(client, "FRAME").Selections.Single();
                Assert.Equal(45, black.Props.Single().Value);
                Assert.Equal("Height", black.Props.Single().Id);
                // The raw c1:Finish property is expected on the FRAME category itself rather than
                // on its selection, and the static Note on COVER.
                Assert.Equal("matte", Category(client, "FRAME").Props.Single().Value);
                Assert.Equal("quiet", Category(client, "COVER").Props.Single().Value);
                Assert.Equal(new[] { "hard", "soft" }, Category(client, "ARMS").Selections.Select(s => s.Props.Single().Value));

                // The two FIXED selections are removed, one by category and index 0 and one by raw
                // id and index 1. The raw c2.MESH add lands in COVER.
                client.UpdateConfiguration(new UpdateConfigParameters(new ConfigChange[] { SelectionChange.Remove("FIXED", 0, "ARMS"), RawSelectionChange.Remove("c3.FIXED", 1), RawSelectionChange.Add("c2.MESH") }));

                Assert.Empty(Category(client, "ARMS").Selections);
                Assert.Equal("MESH", Category(client, "COVER").Selections.Single().Id);
            }
        }

        [Fact]
        public void AnUnknownTargetFailsTheUpdateAndAppliesNothing()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                client.CreateConfiguration(Model(NewHeader()));

                // Each bad change follows a valid BLACK frame add in the same update. Every such
                // update must fail with InvalidArgument.
                foreach (ConfigChange bad in new ConfigChange[] { SelectionChange.Add("PURPLE"), SelectionChange.Add("BLACK", "LEGS"), SelectionChange.Remove("BLACK", 1, "FRAME"),
                    SetPropertyChangeEx.ByRecordId("c1.BLACK[5]", "Height", 1), RawSelectionChange.Remove("c9.NONE") })
                    AssertFailure(ConfigurationFailureCode.InvalidArgument, client.UpdateConfiguration(new UpdateConfigParameters(new[] { SelectionChange.Add("BLACK", "FRAME"), bad })));

                // FRAME stays empty, so the failing update applied none of its changes, not even
                // the valid first one.
                Assert.Empty(Category(client, "FRAME").Selections);
            }
        }

        [Fact]
        public void FixSelectsTheFirstOptionOfTheNamedRequiredCategories()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                client.CreateConfiguration(Model(NewHeader()));

                // FixConfiguration2 fills only the named categories, here COVER with its first
                // option FABRIC, and leaves FRAME empty.
                client.FixConfiguration2(new FixConfigParameters(new List<string> { "COVER" }));
                Assert.Empty(Category(client, "FRAME").Selections);
                Assert.Equal("FABRIC", Category(client, "COVER").Selections.Single().Id);

                // The plain fix fills what is still required, BLACK for FRAME, clears the errors
                // and leaves ARMS empty.
                Assert.False(client.FixConfiguration().Configuration.HasErrors);
                Assert.Equal("BLACK", Category(client, "FRAME").Selections.Single().Id);
                Assert.Empty(Category(client, "ARMS").Selections);
            }
        }

        [Fact]
        public void UndoRestoresTheStateBeforeTheLastUpdate()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                client.CreateConfiguration(Model(NewHeader()));
                // With no update made yet, Undo fails with InvalidOperation.
                AssertFailure(ConfigurationFailureCode.InvalidOperation, client.Undo(new UndoParameters()));

                client.UpdateConfiguration(new UpdateConfigParameters(SelectionChange.Add("BLACK", "FRAME")));
                client.UpdateConfiguration(new UpdateConfigParameters(SelectionChange.Add("MESH", "COVER")));

                // Undo reverts only the last update, so MESH is gone while BLACK stays, and the
                // empty cover brings the errors back.
                Assert.True(client.Undo(new UndoParameters()).Configuration.HasErrors);
                Assert.Empty(Category(client, "COVER").Selections);
                Assert.Equal("BLACK", Category(client, "FRAME").Selections.Single().Id);
            }
        }

        [Fact]
        public void DeferredRulesPendAfterAnUpdateUntilRunOnSave()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                client.CreateConfiguration(Model(NewHeader()));

                // An update leaves deferred rules pending. Running the None type keeps them
                // pending, and only the OnSave type clears them.
                Assert.True(client.UpdateConfiguration(new UpdateConfigParameters(SelectionChange.Add("BLACK"))).Configuration.HasDeferredRules);
                Assert.True(client.ExecuteDeferredRules(ConfigDeferredRuleType.None).Configuration.HasDeferredRules);
                Assert.False(client.ExecuteDeferredRules(ConfigDeferredRuleType.OnSave).Configuration.HasDeferredRules);
            }
        }

        [Fact]
        public void DraftModeSettingShowsInTheConfigurationSettings()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                client.CreateConfiguration(Model(NewHeader()));

                // A setting change goes through UpdateConfiguration like any other change and
                // shows in the answer's Settings.
                Configuration configuration = client.UpdateConfiguration(new UpdateConfigParameters(new SetSettingChange { Setting = ConfigSettingId.DraftMode, Value = true })).Configuration;

                Assert.Equal(true, configuration.Settings.Single(s => s.Id == ConfigSettingId.DraftMode).Value);
            }
        }

        [Fact]
        public void GetMessagesFiltersByCategoryAndErrors()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                client.CreateConfiguration(Model(NewHeader(), SelectionChange.Add("BLACK", "FRAME")));

                // With no filter, the BLACK frame gives an Info message carrying its rule text,
                // and the empty cover gives an Error listing Fabric cover and Mesh cover. The true
                // flag keeps errors only, and a category id keeps that category's messages, so
                // FRAME with errors only is empty.
                List<ConfigurationMessage> all = client.GetMessages(new GetMessagesParameters(new string[0], false)).Messages;
                Assert.Equal(new[] { "Info", "Error" }, all.Select(m => m.Kind));
                Assert.Equal(new[] { "Black frame" }, all[0].RuleMessages);
                Assert.Equal(new[] { "Fabric cover", "Mesh cover" }, all[1].Options);
                Assert.Equal("Error", client.GetMessages(new GetMessagesParameters(new string[0], true)).Messages.Single().Kind);
                Assert.Equal("Info", client.GetMessages(new GetMessagesParameters("FRAME", false)).Messages.Single().Kind);
                Assert.Empty(client.GetMessages(new GetMessagesParameters("FRAME", true)).Messages);
            }
        }

        [Fact]
        public void StateGraphTypeAndSpecPickTheParts()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                // Model EXEC with a Region context property, to be read back through the graph's
                // sys and inbound properties.
                client.CreateConfiguration(new NewModelConfigParameters(NewHeader(), "CHAIR", "EXEC") { ContextProperties = new[] { new ConfigContextProperty("Region", "EU") } });

                // The minimal graph type with the sys and inbound flags carries the model
                // description, the user and the context properties, but no categories.
                ConfigurationStateGraphBase minimal = client.GetStateGraph(new ConfigStateGraphParameters(StateGraphSpec.IncludeSysProps | StateGraphSpec.IncludeInboundProps) { GraphType = StateGraphType.Minimal });
                Assert.IsType<MinConfigurationStateGraph>(minimal);
                Assert.Equal("Executive chair", minimal.Sys.ModelDesc);
                Assert.Equal("tester", minimal.Sys.UserId);
                Assert.Equal("EU", minimal.ContextProperties.Single(p => p.Id == "Region").Value);
                Assert.Null(minimal.Categories);

                // SpecText lists flags separated by commas. The standard graph then has categories
                // with options, but neither sys data nor context properties.
                ConfigurationStateGraphBase standard = client.GetStateGraph(new ConfigStateGraphParameters { SpecText = "IncludeCategories, IncludeCategories_Options" });
                Assert.IsType<ConfigurationStateGraph>(standard);
                Assert.Null(standard.Sys);
                Assert.Null(standard.ContextProperties);
                Assert.Equal(new[] { "ALU", "WOOD" }, standard.Categories.Single(c => c.Id == "BASE").Options.Select(o => o.Id));

                // Bad spec text reaches the client as a fault whose message quotes that text.
                FaultException fault = Assert.ThrowsAny<FaultException>(() => client.GetStateGraph(new ConfigStateGraphParameters { SpecText = "everything" }));
                Assert.Contains("'everything' is not a valid StateGraphSpec option", fault.Message);
            }
        }

        [Fact]
        public void SaveEndsTheConfigurationAndGetMetadataListsIt()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                ConfigHeader header = NewHeader();
                client.CreateConfiguration(Model(header));
                // Fixing first means the save has no errors, and FABRIC, picked for the cover by
                // the fix, shows in the saved XML.
                client.FixConfiguration();

                SaveConfigurationResult saved = client.SaveConfiguration();

                Assert.False(saved.Configuration.HasErrors);
                ConfigurationMetadata metadata = client.GetMetadata(header);
                Assert.Equal(new[] { saved.LineItemId }, metadata.LineItemIds);
                Assert.Contains("option=\"FABRIC\"", metadata.ConfigurationXml);
                Assert.False(metadata.IsReadOnly);
                // The save ended the session's configuration, so Id is -1 and a second save fails
                // with CompatEngineNotInitialized.
                Assert.Equal(-1, client.GetConfiguration(new GetConfigParameters()).Configuration.Id);
                AssertFailure(ConfigurationFailureCode.CompatEngineNotInitialized, client.SaveConfiguration());
            }
        }

        [Fact]
        public void CancelEndsTheConfigurationUnsaved()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                ConfigHeader header = NewHeader();
                client.CreateConfiguration(Model(header));

                // Cancel ends the configuration without saving, so nothing is configured for the
                // header afterwards.
                client.CancelConfiguration();

                Assert.False(client.GetMetadata(header).IsConfigured);
                Assert.Equal(-1, client.GetConfiguration(new GetConfigParameters()).Configuration.Id);
            }
        }

        [Fact]
        public void DeleteRemovesTheSavedLineItem()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                ConfigHeader header = NewHeader();
                int lineItemId = Saved(client, header);

                Assert.Equal(ConfigurationResultCode.Success, client.DeleteConfiguration(new DeleteConfigParameters(header, lineItemId)).ResultCode);

                Assert.False(client.GetMetadata(header).IsConfigured);
                // Deleting the same line item a second time fails with InvalidArgument.
                AssertFailure(ConfigurationFailureCode.InvalidArgument, client.DeleteConfiguration(new DeleteConfigParameters(header, lineItemId)));
            }
        }

        [Fact]
        public void ExecuteQueryBindsItsParametersAndAnswersJson()
        {
            using (WebConfigSvcClient client = service.SignedIn())
            {
                client.CreateConfiguration(Model(NewHeader()));
                // @series is filled by ParamValueSeriesId with no value given here, and @model
                // from a literal. The answer is expected to be a JSON array with one object per
                // row.
                var query = new ConfigDbExecuteQueryParameters("SELECT ModelId, Description FROM Model WHERE SeriesId = @series AND ModelId = @model");
                query.Parameters.Add(new ParamValueSeriesId("@series"));
                query.Parameters.Add(new SqlQueryParameter("@model", "EXEC"));

                var result = Assert.IsType<ExecuteQueryResultJson>(client.ExecuteQuery(query));

                Assert.Equal("[{\"ModelId\":\"EXEC\",\"Description\":\"Executive chair\"}]", result.JsonResult);
                // Malformed SQL comes back as a Failure result with InvalidArgument rather than as
                // a fault.
                ExecuteQueryResult bad = client.ExecuteQuery(new ConfigDbExecuteQueryParameters("SELEC 1"));
                Assert.Equal(ConfigurationResultCode.Failure, bad.ResultCode);
                Assert.Equal(ConfigurationFailureCode.InvalidArgument, bad.FailureCode);
            }
        }
    }
}
