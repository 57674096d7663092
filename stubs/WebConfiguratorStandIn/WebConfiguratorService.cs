// Stand-in for the configurator service that the client proxies call: a plain WCF host over the platform stand-in.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Renlerio.Common.Security;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MPC.Common.Integration.NetSuite.Service.DataContracts;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Services.WebConfigurator.Contracts;
using Configuration = Renlerio.Services.WebConfigurator.Contracts.Configuration;
using LineItemDocument = Renlerio.MPC.Common.Documents.Configuration;

namespace WebConfiguratorStandIn
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class WebConfiguratorService : IMSAxWebConfig, INetSuiteWebConfig, IWebConfigStatelessOperations
    {
        public const string DefaultAddress = "net.tcp://localhost:8733/WebConfigurator/";

        private static int lastLineItemId = 1000;
        private static readonly Dictionary<string, ExpNetSuiteResult[]> jobs = new Dictionary<string, ExpNetSuiteResult[]>();

        private readonly Stack<CompatEngine> undo = new Stack<CompatEngine>();
        private bool signedIn;
        private string userName;
        private string hostSystem;
        private ConfigHeader header;

        public static void Main(string[] args)
        {
            ServiceHost host = Open(args.Length > 0 ? args[0] : DefaultAddress);
            Console.WriteLine("Configurator service stand-in listening on " + host.BaseAddresses[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Opens the host on the base address, with the endpoints WebConfig, MSAx, NetSuite and Operations.</summary>
        public static ServiceHost Open(string baseAddress)
        {
            var host = new ServiceHost(typeof(WebConfiguratorService), new Uri(baseAddress));
            var binding = new NetTcpBinding(SecurityMode.None);
            host.AddServiceEndpoint(typeof(IWebConfig), binding, "WebConfig");
            host.AddServiceEndpoint(typeof(IMSAxWebConfig), binding, "MSAx");
            host.AddServiceEndpoint(typeof(INetSuiteWebConfig), binding, "NetSuite");
            host.AddServiceEndpoint(typeof(IWebConfigStatelessOperations), binding, "Operations");
            host.Open();
            return host;
        }

        public void Dispose()
        {
        }

        #region Session operations (IWebConfig)

        /// <summary>Sign-in stand-in: any credentials sign the session in.</summary>
        public void AuthenticateClient(ClientConnectInfo connectInfo, ConfigHeader header = null)
        {
            signedIn = true;
            userName = connectInfo?.AuthUserName;
            hostSystem = connectInfo?.GetType().Name;
            this.header = header ?? this.header;
        }

        public ConfigurationMetadata GetMetadata(ConfigHeader header)
        {
            if (!signedIn)
                throw Denied("Sign in with AuthenticateClient first.");
            return Metadata(header);
        }

        public CreateConfigurationResult CreateConfigurationFromModel(NewModelConfigParameters parameters)
        {
            return Run(parameters, true, () => Start<CreateConfigurationResult>(NewEngine(parameters.SeriesId, parameters.ModelId, parameters.ModelVariantId, parameters.LineItemId),
                parameters, parameters, parameters.UILanguage, parameters.FormattingCulture));
        }

        public CreateConfigurationResult CreateConfigurationFromXml(NewXmlConfigParameters parameters)
        {
            return Run(parameters, true, () => Start<CreateConfigurationResult>(XmlEngine(parameters), parameters, parameters, parameters.UILanguage, parameters.FormattingCulture));
        }

        public CreateConfigurationResult CreateConfigurationFromCopy(NewCopyConfigParameters parameters)
        {
            return Run(parameters, true, () =>
            {
                Begin(Prepare(CopyEngine(parameters), parameters.ContextProperties, parameters.UILanguage, parameters.FormattingCulture), parameters.Header);
                return Answer<CreateConfigurationResult>(parameters);
            });
        }

        public ReplaceConfigurationResult ReplaceConfigurationXml(ReplaceXmlConfigParameters parameters)
        {
            return Run(parameters, true, () =>
            {
                ReplaceConfigurationResult result = Start<ReplaceConfigurationResult>(XmlEngine(parameters), parameters, parameters, parameters.UILanguage, parameters.FormattingCulture);
                Save(Engine(), header);
                return result;
            });
        }

        public DeleteConfigurationResult DeleteConfiguration(DeleteConfigParameters parameters)
        {
            return Run(parameters, true, () =>
            {
                DeleteLineItem(parameters);
                DeleteConfigurationResult result = Answer<DeleteConfigurationResult>(parameters);
                result.LineItemId = parameters.LineItemId;
                return result;
            });
        }

        public LoadConfigurationResult LoadConfiguration(LoadConfigParameters parameters)
        {
            return Run(parameters, true, () =>
            {
                object[] saved = SavedLineItem(parameters.Header, parameters.LineItemId);
                Begin(Prepare(CompatEngine.Load((string)saved[0]), parameters.ContextProperties, parameters.UILanguage, parameters.FormattingCulture), parameters.Header);
                LoadConfigurationResult result = Answer<LoadConfigurationResult>(parameters);
                bool locked = Convert.ToBoolean(saved[1]);
                result.AccessLevel = locked ? AccessLevel.ReadOnly : AccessLevel.Full;
                result.AccessLevelReason = locked ? "The line item is locked." : null;
                return result;
            });
        }

        public UpdateConfigurationResult UpdateConfiguration(UpdateConfigParameters parameters)
        {
            return Run(parameters, true, () => Update<UpdateConfigurationResult>(parameters, parameters));
        }

        public CancelConfigurationResult CancelConfiguration()
        {
            return CancelConfiguration2(new CancelConfigParameters());
        }

        public CancelConfigurationResult CancelConfiguration2(CancelConfigParameters parameters)
        {
            return Run(parameters, false, () =>
            {
                CancelConfigurationResult result = Answer<CancelConfigurationResult>(parameters);
                End();
                return result;
            });
        }

        public SaveConfigurationResult SaveConfiguration()
        {
            return SaveConfiguration2(new SaveConfigParameters());
        }

        public SaveConfigurationResult SaveConfiguration2(SaveConfigParameters parameters)
        {
            return Run(parameters, true, () =>
            {
                CompatEngine engine = Engine();
                engine.HasDeferredRules = false;
                Save(engine, header);
                SaveConfigurationResult result = Answer<SaveConfigurationResult>(parameters);
                End();
                return result;
            });
        }

        public FixConfigurationResult FixConfiguration()
        {
            return FixConfiguration2(new FixConfigParameters());
        }

        /// <summary>Each required category without selection (only the given ones, if any) gets its first option.</summary>
        public FixConfigurationResult FixConfiguration2(FixConfigParameters parameters)
        {
            return Run(parameters, true, () =>
            {
                CompatEngine current = Engine(), work = current.Clone();
                List<string> categoryIds = parameters?.CategoryIds;
                foreach (UserCategory category in work.CategoryOptionInfo.EnumCategories()
                    .Where(c => c.Required && c.SelCount == 0 && (categoryIds == null || categoryIds.Count == 0 || categoryIds.Contains(c.Id))).ToList())
                    work.Select(category, category.Options[0]);
                Commit(current, work);
                return Answer<FixConfigurationResult>(parameters);
            });
        }

        public ExecuteDeferredRulesConfigurationResult ExecuteDeferredRules(ConfigDeferredRuleType ruleType)
        {
            return ExecuteDeferredRules2(new ExecuteDeferredRulesConfigParameters { RuleType = ruleType });
        }

        public ExecuteDeferredRulesConfigurationResult ExecuteDeferredRules2(ExecuteDeferredRulesConfigParameters parameters)
        {
            return Run(parameters, true, () =>
            {
                CompatEngine engine = Engine();
                if (parameters.RuleType.HasFlag(ConfigDeferredRuleType.OnSave))
                    engine.HasDeferredRules = false;
                return Answer<ExecuteDeferredRulesConfigurationResult>(parameters);
            });
        }

        public void KeepAlive()
        {
        }

        public GetMessagesResult GetMessages(GetMessagesParameters parameters)
        {
            return Run(parameters, false, () =>
            {
                GetMessagesResult result = Answer<GetMessagesResult>(parameters);
                result.Messages = Configuration.GetMessages(Engine(), parameters.OnlyErrorMessages, true, parameters.CategoryIds?.ToArray());
                return result;
            });
        }

        public GetConfigurationResult GetConfiguration(GetConfigParameters parameters)
        {
            return Run(parameters, false, () =>
            {
                GetConfigurationResult result = Answer<GetConfigurationResult>(parameters);
                result.Configuration = new Configuration(!(parameters?.OmitConfigurationXmlFromResult ?? false));
                return result;
            });
        }

        public UndoResult Undo(UndoParameters parameters)
        {
            return Run(parameters, false, () =>
            {
                if (undo.Count == 0)
                    throw new Failure(ConfigurationFailureCode.InvalidOperation, "There is nothing to undo.");
                Graph.CompatEngine = undo.Pop();
                return Answer<UndoResult>(parameters);
            });
        }

        public ConfigurationStateGraphBase GetStateGraph(ConfigStateGraphParameters parameters)
        {
            CompatEngine engine = Graph.CompatEngine;
            return engine == null ? null : StateGraph(engine, parameters);
        }

        /// <summary>Runs a JSON query of the configuration database, its parameters bound.</summary>
        public ExecuteQueryResult ExecuteQuery(ExecuteQueryParameters parameters)
        {
            CompatEngine engine = Graph.CompatEngine;
            var query = parameters as ConfigDbExecuteQueryParameters;
            try
            {
                if (query == null || query.ResultFormat != ResultFormat.Json)
                    throw new ArgumentException("Only configuration database queries with a JSON result are supported.");
                string json = CatalogDatabase.Use(db =>
                {
                    using (var command = new SqliteCommand(query.Sql, db))
                    {
                        if (query.CommandTimeout > 0)
                            command.CommandTimeout = query.CommandTimeout;
                        foreach (QueryParameter parameter in query.Parameters ?? new List<QueryParameter>())
                            command.Parameters.AddWithValue(parameter.Name, ParameterValue(parameter, engine) ?? DBNull.Value);
                        var rows = new List<Dictionary<string, object>>();
                        using (SqliteDataReader reader = command.ExecuteReader())
                            while (reader.Read())
                                rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => reader.IsDBNull(i) ? null : reader.GetValue(i)));
                        return JsonConvert.SerializeObject(rows);
                    }
                });
                return new ExecuteQueryResultJson { JsonResult = json, SessionContext = Context(engine) };
            }
            catch (Exception ex) when (ex is ArgumentException || ex is DbException || ex is InvalidOperationException)
            {
                return new ExecuteQueryResult { ResultCode = ConfigurationResultCode.Failure, FailureCode = ConfigurationFailureCode.InvalidArgument, SessionContext = Context(engine) };
            }
        }

        #endregion

        #region MSAx and NetSuite

        /// <summary>Saves as SaveConfiguration; one record per line item saved under the session's header.</summary>
        public IEnumerable<ExpAxProcessedRecordResult> SaveAxConfiguration(SaveProcessFlags processFlags)
        {
            if (Graph.CompatEngine == null)
                return new[] { new ExpAxProcessedRecordResult { Success = false } };
            SaveConfiguration();
            return Metadata(header).LineItemIds.Select(id => new ExpAxProcessedRecordResult { LineItemId = id, Success = true }).ToArray();
        }

        /// <summary>One work order per saved line item of the header.</summary>
        public IEnumerable<ExpNetSuiteResult> CreateWorkOrdersForSalesOrder(ConfigHeader header)
        {
            return Metadata(header).LineItemIds.Select(id => new ExpNetSuiteResult { LineItemId = id, WorkOrderId = "WO-" + header.Id + "-" + id, Success = true }).ToArray();
        }

        public IEnumerable<ExpNetSuiteResult> CreateWorkOrdersForSalesOrderJob(ConfigHeader header)
        {
            string jobId = Guid.NewGuid().ToString("N");
            ExpNetSuiteResult[] results = CreateWorkOrdersForSalesOrder(header).ToArray();
            foreach (ExpNetSuiteResult result in results)
                result.JobId = jobId;
            lock (jobs)
                jobs[jobId] = results;
            return new[] { new ExpNetSuiteResult { JobId = jobId, Success = true } };
        }

        public IEnumerable<ExpNetSuiteResult> GetWorkOrdersJobStatus(string jobId)
        {
            ExpNetSuiteResult[] results;
            lock (jobs)
                if (jobs.TryGetValue(jobId ?? string.Empty, out results))
                    return results;
            return new[] { new ExpNetSuiteResult { JobId = jobId, Success = false, Message = "Unknown job '" + jobId + "'." } };
        }

        #endregion

        #region Stateless operations (IWebConfigStatelessOperations)

        public ConfigurationMetadata GetMetadata(ClientConnectInfo connectInfo, ConfigHeader header)
        {
            if (connectInfo == null)
                throw Denied("Connect info is required.");
            return Metadata(header);
        }

        public CreateConfigurationResult CreateConfigurationFromModel(ClientConnectInfo connectInfo, NewModelConfigParameters parameters)
        {
            return Stateless<CreateConfigurationResult>(connectInfo, parameters, () => Apply(Prepare(NewEngine(parameters.SeriesId, parameters.ModelId, parameters.ModelVariantId, parameters.LineItemId),
                null, parameters.UILanguage, parameters.FormattingCulture), parameters));
        }

        public CreateConfigurationResult CreateConfigurationFromXml(ClientConnectInfo connectInfo, NewXmlConfigParameters parameters)
        {
            return Stateless<CreateConfigurationResult>(connectInfo, parameters, () => Apply(Prepare(XmlEngine(parameters), null, parameters.UILanguage, parameters.FormattingCulture), parameters));
        }

        public CreateConfigurationResult CreateConfigurationFromCopy(ClientConnectInfo connectInfo, NewCopyConfigParameters parameters)
        {
            return Stateless<CreateConfigurationResult>(connectInfo, parameters, () => Prepare(CopyEngine(parameters), parameters.ContextProperties, parameters.UILanguage, parameters.FormattingCulture));
        }

        public ReplaceConfigurationResult ReplaceConfigurationXml(ClientConnectInfo connectInfo, ReplaceXmlConfigParameters parameters)
        {
            return Stateless<ReplaceConfigurationResult>(connectInfo, parameters, () => Apply(Prepare(XmlEngine(parameters), null, parameters.UILanguage, parameters.FormattingCulture), parameters));
        }

        public DeleteConfigurationResult DeleteConfiguration(ClientConnectInfo connectInfo, DeleteConfigParameters parameters)
        {
            if (connectInfo == null)
                throw Denied("Connect info is required.");
            return Run(parameters, false, () =>
            {
                DeleteLineItem(parameters);
                return new DeleteConfigurationResult { Header = parameters.Header, LineItemId = parameters.LineItemId };
            });
        }

        public UpdateConfigurationResult UpdateConfiguration(ClientConnectInfo connectInfo, UpdateConfigParameters parameters, int lineItemId)
        {
            return Stateless<UpdateConfigurationResult>(connectInfo, parameters, () => Apply(CompatEngine.Load((string)SavedLineItem(parameters.Header, lineItemId)[0]), parameters));
        }

        /// <summary>The saved line item moves to the new series/model, keeping the selections the new model also has.</summary>
        public ReplaceSeriesModelResult ReplaceSeriesModel(ClientConnectInfo connectInfo, ReplaceSeriesModelParameters parameters)
        {
            return Stateless<ReplaceSeriesModelResult>(connectInfo, parameters, () =>
            {
                CompatEngine old = CompatEngine.Load((string)SavedLineItem(parameters.Header, parameters.LineItemId)[0]);
                CompatEngine engine = parameters.ValidateIdentifiers ? NewEngine(parameters.SeriesId, parameters.ModelId, null, parameters.LineItemId)
                    : new CompatEngine(parameters.SeriesId, parameters.ModelId, null, parameters.LineItemId);
                Prepare(engine, old.ContextProperties.Select(c => new ConfigContextProperty(c.Key, c.Value)).ToArray(), old.UILanguage, old.FormattingCulture);
                foreach (Selection selection in old.Selections)
                {
                    UserCategory category = engine.CategoryOptionInfo.GetCategoryById(selection.CategoryId);
                    UserOption option = category?.Options.FirstOrDefault(o => o.Id == selection.OptionId);
                    if (option != null)
                        engine.Select(category, option);
                }
                engine.IsDraft = parameters.AutoDraftMode || old.IsDraft;
                engine.LockOnSave = old.LockOnSave;
                return engine;
            });
        }

        #endregion

        #region Helpers

        private sealed class Failure : Exception
        {
            public Failure(ConfigurationFailureCode code, string message) : base(message)
            {
                Code = code;
            }

            public ConfigurationFailureCode Code { get; private set; }
        }

        private static FaultException<IntegratorUserAccessFault> Denied(string message)
        {
            return new FaultException<IntegratorUserAccessFault>(new IntegratorUserAccessFault(message), message);
        }

        private CompatEngineGraph Graph
        {
            get { return UserState.Get(true).CompatEngineGraph; }
        }

        private CompatEngine Engine()
        {
            return Graph.CompatEngine ?? throw new Failure(ConfigurationFailureCode.CompatEngineNotInitialized, "No configuration is in progress.");
        }

        /// <summary>Runs an operation; a failure becomes a Failure result saying why.</summary>
        private T Run<T>(ParametersBase parameters, bool signInNeeded, Func<T> operation) where T : ConfigurationResult, new()
        {
            if (signInNeeded && !signedIn)
                throw Denied("Sign in with AuthenticateClient first.");
            try
            {
                return operation();
            }
            catch (Exception ex) when (ex is Failure || ex is ArgumentException || ex is XmlException || ex is FormatException)
            {
                T result = Answer<T>(parameters);
                result.ResultCode = ConfigurationResultCode.Failure;
                result.FailureCode = (ex as Failure)?.Code ?? ConfigurationFailureCode.InvalidArgument;
                result.ResultMessages = new[] { new ConfigurationResultMessage { Message = ex.Message } };
                return result;
            }
        }

        /// <summary>A result for the configuration in progress, if any.</summary>
        private T Answer<T>(ParametersBase parameters) where T : ConfigurationResult, new()
        {
            CompatEngine engine = Graph.CompatEngine;
            var result = new T { Header = (parameters as ConfigParameters)?.Header ?? header, LineItemId = engine?.ActualLineItemId ?? 0, SessionContext = Context(engine) };
            if (engine != null)
            {
                result.Configuration = new Configuration(!(parameters?.OmitConfigurationXmlFromResult ?? false));
                ConfigStateGraphParameters graphParameters = parameters?.OperationBehaviors?.StateGraphParameters;
                if (graphParameters != null)
                    result.StateGraph = StateGraph(engine, graphParameters);
            }
            return result;
        }

        /// <summary>Each stateless call signs in with its own connect info and saves at once.</summary>
        private T Stateless<T>(ClientConnectInfo connectInfo, ConfigParameters parameters, Func<CompatEngine> make) where T : ConfigurationResult, new()
        {
            if (connectInfo == null)
                throw Denied("Connect info is required.");
            return Run(parameters, false, () =>
            {
                CompatEngine engine = make();
                string xml = Save(engine, parameters.Header);
                return new T { Header = parameters.Header, LineItemId = engine.ActualLineItemId, SessionContext = Context(engine), Configuration = new Configuration(xml) };
            });
        }

        private static SessionContext Context(CompatEngine engine)
        {
            return engine == null ? null : new SessionContext
            {
                LineItemId = engine.ActualLineItemId,
                PublishSetId = engine.PublishSetId,
                SeriesId = engine.SeriesId,
                ModelId = engine.ModelId,
                ModelVariantId = engine.ModelVariantId,
            };
        }

        private void Begin(CompatEngine engine, ConfigHeader header)
        {
            this.header = header ?? this.header;
            Graph.CompatEngine = engine;
            undo.Clear();
        }

        private void Commit(CompatEngine current, CompatEngine work)
        {
            undo.Push(current);
            Graph.CompatEngine = work;
        }

        private void End()
        {
            Graph.CompatEngine = null;
            undo.Clear();
        }

        /// <summary>Starts a configuration: context properties, language, culture, then the changes.</summary>
        private T Start<T>(CompatEngine engine, ConfigParameters parameters, IUpdateConfig update, string language, string culture) where T : ConfigurationResult, new()
        {
            Begin(Prepare(engine, update.ContextProperties, language, culture), parameters.Header);
            return update.Changes == null || update.Changes.Length == 0 ? Answer<T>(parameters) : Update<T>(update, parameters);
        }

        /// <summary>Applies the changes to a copy of the configuration in progress; a failure leaves it as it was.</summary>
        private T Update<T>(IUpdateConfig update, ParametersBase parameters) where T : ConfigurationResult, new()
        {
            CompatEngine current = Engine();
            CompatEngine work = Apply(current.Clone(), update);
            work.HasDeferredRules = true;
            Commit(current, work);
            if (parameters.OperationBehaviors?.AutoSaveConfiguration == true)
                Save(work, header);
            return Answer<T>(parameters);
        }

        private static CompatEngine NewEngine(string seriesId, string modelId, string modelVariantId, int? lineItemId)
        {
            if (!CatalogDatabase.Rows("SELECT ModelId FROM Model WHERE SeriesId = @p0 AND ModelId = @p1", seriesId, modelId).Any())
                throw new ArgumentException("Unknown series/model '" + seriesId + "/" + modelId + "'.");
            return new CompatEngine(seriesId, modelId, modelVariantId, lineItemId ?? Interlocked.Increment(ref lastLineItemId));
        }

        private static CompatEngine XmlEngine(NewXmlConfigParameters parameters)
        {
            CompatEngine engine = CompatEngine.Load(parameters.LineItemXml);
            if (parameters.LineItemId.HasValue)
                engine.ActualLineItemId = parameters.LineItemId.Value;
            return engine;
        }

        private static CompatEngine CopyEngine(NewCopyConfigParameters parameters)
        {
            object[] source = CatalogDatabase.Rows("SELECT Xml FROM LineItem WHERE HeaderType = @p0 AND HeaderId = @p1 ORDER BY LineItemId LIMIT 1",
                parameters.SourceHeader?.Type, parameters.SourceHeader?.Id).FirstOrDefault() ?? throw new ArgumentException("The source header has no saved line item.");
            CompatEngine engine = CompatEngine.Load((string)source[0]);
            engine.ActualLineItemId = parameters.LineItemId;
            return engine;
        }

        private static CompatEngine Prepare(CompatEngine engine, ConfigContextProperty[] contextProperties, string language, string culture)
        {
            foreach (ConfigContextProperty property in contextProperties ?? new ConfigContextProperty[0])
                if (property.Behavior != ContextPropertyBehavior.SkipOnConflict || !engine.ContextProperties.ContainsKey(property.Name))
                    engine.ContextProperties[property.Name] = property.Value;
            engine.UILanguage = language ?? engine.UILanguage;
            engine.FormattingCulture = culture ?? engine.FormattingCulture;
            return engine;
        }

        private static CompatEngine Apply(CompatEngine engine, IUpdateConfig update)
        {
            Prepare(engine, update.ContextProperties, null, null);
            foreach (ConfigChange change in update.Changes ?? new ConfigChange[0])
                Apply(engine, change);
            return engine;
        }

        private static void Apply(CompatEngine engine, ConfigChange change)
        {
            if (change is SelectionChange selection)
            {
                if (selection.ChangeType == ObjectChangeType.Add)
                {
                    UserCategory category = Category(engine, selection.CategoryId, selection.OptionId);
                    engine.Select(category, category.Options.First(o => o.Id == selection.OptionId));
                }
                else
                    engine.Deselect(Selected(engine, selection.CategoryId, selection.OptionId, selection.SelectionIndex));
            }
            else if (change is RawSelectionChange raw)
            {
                if (raw.ChangeType == ObjectChangeType.Add)
                {
                    UserCategory category = engine.CategoryOptionInfo.EnumCategories().FirstOrDefault(c => c.Options.Any(o => o.ClientId == raw.ClientId))
                        ?? throw new ArgumentException("Unknown option '" + raw.ClientId + "'.");
                    engine.Select(category, category.Options.First(o => o.ClientId == raw.ClientId));
                }
                else
                    engine.Deselect(engine.Selections.FirstOrDefault(s => s.Id == raw.ClientId || s.OptionClientId == raw.ClientId)
                        ?? throw new ArgumentException("Unknown selection '" + raw.ClientId + "'."));
            }
            else if (change is SetPropertyChange set)
                engine.SetProperty(Selected(engine, set.CategoryId, set.OptionId, set.SelectionIndex).Id + ":" + set.PropertyId, set.Value);
            else if (change is SetPropertyChangeEx setEx)
                engine.SetProperty(Owner(engine, setEx.Specifier) + ":" + setEx.PropertyId, setEx.Value);
            else if (change is SetRawPropertyChange setRaw)
                engine.SetProperty(setRaw.ClientId, setRaw.Value);
            else if (change is ResetPropertyChange reset)
                engine.SetProperty(Selected(engine, reset.CategoryId, reset.OptionId, reset.SelectionIndex).Id + ":" + reset.PropertyId, null);
            else if (change is SetSettingChange setting)
            {
                if (setting.Setting == ConfigSettingId.DraftMode)
                    engine.IsDraft = Convert.ToBoolean(setting.Value);
                else
                    engine.LockOnSave = Convert.ToBoolean(setting.Value);
            }
        }

        /// <summary>The category holding the option: the named one, or any when none is named.</summary>
        private static UserCategory Category(CompatEngine engine, string categoryId, string optionId)
        {
            IEnumerable<UserCategory> categories = categoryId == null ? engine.CategoryOptionInfo.EnumCategories()
                : new[] { engine.CategoryOptionInfo.GetCategoryById(categoryId) ?? throw new ArgumentException("Unknown category '" + categoryId + "'.") };
            return categories.FirstOrDefault(c => c.Options.Any(o => o.Id == optionId)) ?? throw new ArgumentException("Unknown option '" + optionId + "'.");
        }

        /// <summary>The index-th selection of the option.</summary>
        private static Selection Selected(CompatEngine engine, string categoryId, string optionId, int index)
        {
            string optionClientId = Category(engine, categoryId, optionId).Options.First(o => o.Id == optionId).ClientId;
            return engine.Selections.Where(s => s.OptionClientId == optionClientId).ElementAtOrDefault(index)
                ?? throw new ArgumentException("Option '" + optionId + "' has no selection " + index + ".");
        }

        private static string Owner(CompatEngine engine, PropertyOriginSpecifierBase specifier)
        {
            switch (specifier)
            {
                case StaticPropertySpecifier category:
                    return (engine.CategoryOptionInfo.GetCategoryById(category.CategoryId) ?? throw new ArgumentException("Unknown category '" + category.CategoryId + "'.")).ClientId;
                case SelectionIndexSpecifier selection:
                    return Selected(engine, selection.CategoryId, selection.OptionId, selection.SelectionIndex).Id;
                case RecordIdSpecifier record:
                    return (engine.Selections.FirstOrDefault(s => s.Id == record.RecordId) ?? throw new ArgumentException("Unknown selection '" + record.RecordId + "'.")).Id;
                default:
                    throw new ArgumentException("A property specifier is required.");
            }
        }

        private static object ParameterValue(QueryParameter parameter, CompatEngine engine)
        {
            if (parameter is SqlQueryParameter sql)
                return sql.Value;
            if (parameter is ParamValuePublishSetId)
                return engine?.PublishSetId;
            if (parameter is ParamValueSeriesId)
                return engine?.SeriesId;
            if (parameter is ParamValueModelId)
                return engine?.ModelId;
            if (parameter is ParamValueModelVariantId)
                return engine?.ModelVariantId;
            throw new ArgumentException("Unknown query parameter '" + parameter.Name + "'.");
        }

        private static string Save(CompatEngine engine, ConfigHeader header)
        {
            string xml = new LineItemDocument(engine).GetLineItemXml(ConfigurationOptions.None);
            CatalogDatabase.Execute("INSERT OR REPLACE INTO LineItem (HeaderType, HeaderId, LineItemId, Xml, Locked) VALUES (@p0, @p1, @p2, @p3, @p4)",
                header?.Type, header?.Id, engine.ActualLineItemId, xml, engine.LockOnSave);
            return xml;
        }

        private static object[] SavedLineItem(ConfigHeader header, int lineItemId)
        {
            return CatalogDatabase.Rows("SELECT Xml, Locked FROM LineItem WHERE HeaderType = @p0 AND HeaderId = @p1 AND LineItemId = @p2", header?.Type, header?.Id, lineItemId)
                .FirstOrDefault() ?? throw new ArgumentException("No line item " + lineItemId + " is saved under the header.");
        }

        private static void DeleteLineItem(DeleteConfigParameters parameters)
        {
            if (CatalogDatabase.Execute("DELETE FROM LineItem WHERE HeaderType = @p0 AND HeaderId = @p1 AND LineItemId = @p2",
                parameters.Header?.Type, parameters.Header?.Id, parameters.LineItemId) == 0)
                throw new ArgumentException("No line item " + parameters.LineItemId + " is saved under the header.");
        }

        /// <summary>The header's saved line items: ids, their XML under one root, read-only when one is locked.</summary>
        private static ConfigurationMetadata Metadata(ConfigHeader header)
        {
            List<object[]> rows = CatalogDatabase.Rows("SELECT LineItemId, Xml, Locked FROM LineItem WHERE HeaderType = @p0 AND HeaderId = @p1 ORDER BY LineItemId", header?.Type, header?.Id);
            return new ConfigurationMetadata(header, "<lineItems>" + string.Concat(rows.Select(r => r[1])) + "</lineItems>",
                rows.Select(r => Convert.ToInt32(r[0])).ToArray(), rows.Any(r => Convert.ToBoolean(r[2])));
        }

        private ConfigurationStateGraphBase StateGraph(CompatEngine engine, ConfigStateGraphParameters parameters)
        {
            StateGraphSpec spec = parameters.UsedSpec;
            bool min = parameters.GraphType == StateGraphType.Minimal;
            ConfigurationStateGraphBase graph = min ? (ConfigurationStateGraphBase)new MinConfigurationStateGraph() : new ConfigurationStateGraph();
            graph.Id = engine.ActualLineItemId.ToString(CultureInfo.InvariantCulture);
            graph.GraphType = parameters.GraphType.ToString();
            if (spec.HasFlag(StateGraphSpec.IncludeSysProps))
                graph.Sys = new StateGraphSys
                {
                    HostSystem = hostSystem,
                    HeaderId = header?.Id,
                    HeaderType = header?.Type,
                    UserId = userName,
                    UserLanguage = engine.UILanguage,
                    UserCulture = engine.FormattingCulture,
                    SeriesId = engine.SeriesId,
                    SeriesDesc = engine.SeriesDescription,
                    ModelId = engine.ModelId,
                    ModelDesc = engine.ModelDescription,
                    ModelVariantId = engine.ModelVariantId,
                    ConfigNo = engine.ActualLineItemId,
                    PublishSetId = engine.PublishSetId,
                    HasErrors = engine.HasErrors,
                    IsDraft = engine.IsDraft,
                };
            if (spec.HasFlag(StateGraphSpec.IncludeInboundProps))
                graph.ContextProperties = engine.ContextProperties.Select(c => new StateGraphContextProperty { Id = c.Key, Value = c.Value }).ToArray();
            if (spec.HasFlag(StateGraphSpec.IncludeCategories))
                graph.Categories = engine.CategoryOptionInfo.EnumCategories().Select((c, i) =>
                {
                    StateGraphCategoryBase category = min ? (StateGraphCategoryBase)new MinStateGraphCategory()
                        : new StateGraphCategory { SelCount = c.SelCount, IsRequired = c.Required, IsError = c.Required && c.SelCount == 0 };
                    category.Id = c.Id;
                    category.ClientId = c.ClientId;
                    category.Desc = c.Description;
                    category.SeqNo = i + 1;
                    category.Props = Props(engine, c.ClientId, min);
                    if (spec.HasFlag(StateGraphSpec.IncludeCategories_Options))
                        category.Options = c.Options.Select(o =>
                        {
                            StateGraphOptionBase option = min ? (StateGraphOptionBase)new MinStateGraphOption() : new StateGraphOption { IsAllowed = true };
                            option.Id = o.Id;
                            option.ClientId = o.ClientId;
                            option.Desc = o.Description;
                            return option;
                        }).ToArray();
                    if (spec.HasFlag(StateGraphSpec.IncludeCategories_Selections))
                        category.Selections = engine.Selections.Where(s => s.CategoryId == c.Id).Select((s, j) =>
                        {
                            StateGraphSelectionBase selected = min ? (StateGraphSelectionBase)new MinStateGraphSelection() : new StateGraphSelection { InstanceId = s.Index };
                            selected.Id = s.OptionId;
                            selected.ClientId = s.Id;
                            selected.RecordId = s.Id;
                            selected.Desc = c.Options.First(o => o.Id == s.OptionId).Description;
                            selected.SeqNo = j + 1;
                            selected.Props = Props(engine, s.Id, min);
                            return selected;
                        }).ToArray();
                    return category;
                }).ToArray();
            return graph;
        }

        /// <summary>The property values owned by a category client id or a selection id.</summary>
        private static StateGraphPropBase[] Props(CompatEngine engine, string owner, bool min)
        {
            return engine.PropertyValues.Where(p => p.Key.StartsWith(owner + ":", StringComparison.Ordinal)).Select(p =>
            {
                StateGraphPropBase property = min ? (StateGraphPropBase)new MinStateGraphProp() : new StateGraphProp();
                property.Id = p.Key.Substring(owner.Length + 1);
                property.ClientId = owner;
                property.PropClientId = p.Key;
                property.Value = p.Value;
                property.FormattedValue = Convert.ToString(p.Value, CultureInfo.InvariantCulture);
                return property;
            }).ToArray();
        }

        #endregion
    }
}
