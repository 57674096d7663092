/*
 * Client-side proxies and contracts for a configuration web service reached over WCF, plus the
 * enums its messages carry. WebConfigSvcClient.Create turns a service Uri and an optional
 * certificate into an address and binding, builds the client, and then runs setMaxRetryCount to
 * rewrite the binding before it is returned. Two separate contract families exist: IWebConfig
 * requires a session, so its operations carry no connection info per call, while
 * IWebConfigStatelessOperations allows sessions but passes ClientConnectInfo on every operation.
 * Each proxy method forwards its arguments unchanged to the matching Channel operation and returns
 * that operation's result.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;

namespace Renlerio.Services.WebConfigurator.Contracts {

    /// <summary>
    /// Concrete proxy for the session-based IWebConfig contract; the constructors only pass their
    /// arguments to the base, so Create is where the address, binding and credentials are chosen
    /// together.
    /// </summary>
    public class WebConfigSvcClient : WebConfigSvcClientBase<IWebConfig> {

        public WebConfigSvcClient() {
        }

        public WebConfigSvcClient(string endpointConfigurationName) : base(endpointConfigurationName) {
        }

        public WebConfigSvcClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) {
        }

        public WebConfigSvcClient(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress) {
        }

        public WebConfigSvcClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        /// <summary>
        /// Builds a ready-to-use client from a Uri. A non-null serviceCertificate switches on
        /// message-level certificate credentials; validateCertificate only decides whether that
        /// certificate is also bound to the address as its expected identity. A caller-supplied
        /// binding replaces the default one, but the certificate still decides the address and
        /// credential settings.
        /// </summary>
        public static WebConfigSvcClient Create(Uri serviceUri, X509Certificate2 serviceCertificate = null, Binding binding = null, bool validateCertificate = true) {
            bool useSsl = serviceUri.Scheme == Uri.UriSchemeHttps;
            EndpointAddress address;
            bool useMessageCertificate;

            if (serviceCertificate != null) {
                if (validateCertificate) {
                    // The expected service identity is taken from this certificate, so the
                    // endpoint identity that WCF checks is tied to it.
                    EndpointIdentity identity = EndpointIdentity.CreateX509CertificateIdentity(serviceCertificate);
                    address = new EndpointAddress(serviceUri, identity);
                } else {
                    // With validation turned off the address carries no identity, so the endpoint
                    // identity is not matched against the certificate.
                    address = new EndpointAddress(serviceUri);
                }
                // Set in both certificate branches, so the certificate drives the binding's
                // security mode whatever validateCertificate is.
                useMessageCertificate = true;
            } else {
                address = new EndpointAddress(serviceUri);
                useMessageCertificate = false;
            }

            // Example with no binding passed: https plus a certificate gives
            // TransportWithMessageCredential, https alone gives Transport, http plus a certificate
            // gives Message, and http alone gives None.
            WebConfigSvcClient client = new WebConfigSvcClient(binding ?? GetDefaultServiceBinding(useSsl, useMessageCertificate), address);
            // Sets the endpoint's contract to the description built from IWebConfig.
            client.Endpoint.Contract = ContractDescription.GetContract(typeof(IWebConfig));

            if (useMessageCertificate) {
                // The certificate passed in is also assigned as the client's own certificate for
                // message-level credentials.
                client.ClientCredentials.ClientCertificate.Certificate = serviceCertificate;
                // With mode None the certificate presented by the service during message security
                // goes through no chain or peer-trust check.
                client.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;
            }

            // Runs before the client is returned, so the binding is swapped before any operation
            // call can open the channel.
            client.setMaxRetryCount();
            return client;
        }
    }

    /// <summary>
    /// Proxy base for the stateless contract; every method sends ClientConnectInfo along, because
    /// this contract gives each call its connection info rather than relying on a session opened
    /// earlier.
    /// </summary>
    public abstract class WebConfigOperationSvcClientBase<T> : ClientBase<T> where T : class, IWebConfigStatelessOperations {

        protected WebConfigOperationSvcClientBase() {
        }

        protected WebConfigOperationSvcClientBase(string endpointConfigurationName) : base(endpointConfigurationName) {
        }

        protected WebConfigOperationSvcClientBase(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) {
        }

        protected WebConfigOperationSvcClientBase(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress) {
        }

        protected WebConfigOperationSvcClientBase(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        /// <summary>
        /// Default binding for the stateless proxy. It uses BasicHttpBinding, with no reliable
        /// session and no message credentials, unlike the WSHttpBinding default of the
        /// session-based proxy.
        /// </summary>
        public static BasicHttpBinding GetDefaultServiceBinding(bool useSSL = true) {
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.Name = "BasicHttpBinding";
            binding.MessageEncoding = WSMessageEncoding.Mtom;
            // TimeSpan(0, 1, 0, 0) is 0 days, 1 hour, 0 minutes, 0 seconds, so sends and receives
            // may take up to one hour.
            binding.ReceiveTimeout = new TimeSpan(0, 1, 0, 0);
            binding.SendTimeout = new TimeSpan(0, 1, 0, 0);
            binding.MaxReceivedMessageSize = int.MaxValue;
            // Kept equal to MaxReceivedMessageSize, which buffered transfer mode requires of
            // BasicHttpBinding.
            binding.MaxBufferSize = int.MaxValue;
            // Only transport security is on offer here; useSSL false sends messages with no
            // security at all.
            binding.Security.Mode = useSSL ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None;
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.AllowCookies = true;
            return binding;
        }

        /// <summary>
        /// The three CreateConfiguration overloads below are picked by the type of the parameters
        /// object and each goes to a differently named service operation.
        /// </summary>
        public ConfigurationMetadata GetMetadata(ClientConnectInfo connectInfo, ConfigHeader header) {
            return Channel.GetMetadata(connectInfo, header);
        }

        public CreateConfigurationResult CreateConfiguration(ClientConnectInfo connectInfo, NewModelConfigParameters parameters) {
            return Channel.CreateConfigurationFromModel(connectInfo, parameters);
        }

        public CreateConfigurationResult CreateConfiguration(ClientConnectInfo connectInfo, NewXmlConfigParameters parameters) {
            return Channel.CreateConfigurationFromXml(connectInfo, parameters);
        }

        public CreateConfigurationResult CreateConfiguration(ClientConnectInfo connectInfo, NewCopyConfigParameters parameters) {
            return Channel.CreateConfigurationFromCopy(connectInfo, parameters);
        }

        public ReplaceConfigurationResult ReplaceConfiguration(ClientConnectInfo connectInfo, ReplaceXmlConfigParameters parameters) {
            return Channel.ReplaceConfigurationXml(connectInfo, parameters);
        }

        public DeleteConfigurationResult DeleteConfiguration(ClientConnectInfo connectInfo, DeleteConfigParameters parameters) {
            return Channel.DeleteConfiguration(connectInfo, parameters);
        }

        /// <summary>
        /// Only the stateless form of UpdateConfiguration takes a lineItemId; it is passed through
        /// untouched.
        /// </summary>
        public UpdateConfigurationResult UpdateConfiguration(ClientConnectInfo connectInfo, UpdateConfigParameters parameters, int lineItemId) {
            return Channel.UpdateConfiguration(connectInfo, parameters, lineItemId);
        }

        public ReplaceSeriesModelResult ReplaceSeriesModel(ClientConnectInfo connectInfo, ReplaceSeriesModelParameters parameters) {
            return Channel.ReplaceSeriesModel(connectInfo, parameters);
        }
    }

    /// <summary>
    /// Proxy base for the session-based IWebConfig contract. Apart from AuthenticateClient, its
    /// methods send no ClientConnectInfo, and setMaxRetryCount gives it a hook to rewrite the
    /// binding after construction.
    /// </summary>
    public abstract class WebConfigSvcClientBase<T> : ClientBase<T> where T : class, IWebConfig {

        protected WebConfigSvcClientBase() {
        }

        protected WebConfigSvcClientBase(string endpointConfigurationName) : base(endpointConfigurationName) {
        }

        protected WebConfigSvcClientBase(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) {
        }

        protected WebConfigSvcClientBase(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress) {
        }

        protected WebConfigSvcClientBase(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        /// <summary>
        /// Default binding for the session-based proxy. The two flags pick one of four security
        /// modes, and a reliable session is always switched on.
        /// </summary>
        public static WSHttpBinding GetDefaultServiceBinding(bool useSSL = true, bool useMessageCertificate = true) {
            WSHttpBinding binding = new WSHttpBinding();
            binding.Name = "WSHttpBinding_IWebConfig";
            binding.MessageEncoding = WSMessageEncoding.Mtom;
            binding.ReceiveTimeout = new TimeSpan(0, 1, 0, 0);
            binding.SendTimeout = new TimeSpan(0, 1, 0, 0);
            binding.MaxReceivedMessageSize = int.MaxValue;
            // setMaxRetryCount looks for the reliable session element that this setting adds.
            binding.ReliableSession.Enabled = true;
            if (useSSL) {
                // Over SSL, certificate credentials travel in the message while the transport
                // gives encryption; without a certificate, transport security alone is used.
                binding.Security.Mode = useMessageCertificate ? SecurityMode.TransportWithMessageCredential : SecurityMode.Transport;
            } else {
                // Without SSL, a certificate means message-level security only, and no certificate
                // means no security.
                binding.Security.Mode = useMessageCertificate ? SecurityMode.Message : SecurityMode.None;
            }
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            // Stays in step with the mode chosen above: certificate credentials exactly when
            // useMessageCertificate is true.
            binding.Security.Message.ClientCredentialType = useMessageCertificate ? MessageCredentialType.Certificate : MessageCredentialType.None;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.AllowCookies = true;
            return binding;
        }

        /// <summary>
        /// Sends a null header, so the contract's optional header is never set from this proxy.
        /// </summary>
        public void AuthenticateClient(ClientConnectInfo connectInfo) {
            Channel.AuthenticateClient(connectInfo, null);
        }

        public ConfigurationMetadata GetMetadata(ConfigHeader header) {
            return Channel.GetMetadata(header);
        }

        public ConfigurationStateGraphBase GetStateGraph(ConfigStateGraphParameters parameters) {
            return Channel.GetStateGraph(parameters);
        }

        public CreateConfigurationResult CreateConfiguration(NewModelConfigParameters parameters) {
            return Channel.CreateConfigurationFromModel(parameters);
        }

        public CreateConfigurationResult CreateConfiguration(NewXmlConfigParameters parameters) {
            return Channel.CreateConfigurationFromXml(parameters);
        }

        public CreateConfigurationResult CreateConfiguration(NewCopyConfigParameters parameters) {
            return Channel.CreateConfigurationFromCopy(parameters);
        }

        public ReplaceConfigurationResult ReplaceConfiguration(ReplaceXmlConfigParameters parameters) {
            return Channel.ReplaceConfigurationXml(parameters);
        }

        public DeleteConfigurationResult DeleteConfiguration(DeleteConfigParameters parameters) {
            return Channel.DeleteConfiguration(parameters);
        }

        public LoadConfigurationResult LoadConfiguration(LoadConfigParameters parameters) {
            return Channel.LoadConfiguration(parameters);
        }

        public UpdateConfigurationResult UpdateConfiguration(UpdateConfigParameters parameters) {
            return Channel.UpdateConfiguration(parameters);
        }

        /// <summary>
        /// Each parameterless operation here (Cancel, Save, Fix) has a numbered twin that takes a
        /// parameters object; both go to separate service operations.
        /// </summary>
        public CancelConfigurationResult CancelConfiguration() {
            return Channel.CancelConfiguration();
        }

        public CancelConfigurationResult CancelConfiguration2(CancelConfigParameters parameters) {
            return Channel.CancelConfiguration2(parameters);
        }

        public SaveConfigurationResult SaveConfiguration() {
            return Channel.SaveConfiguration();
        }

        public SaveConfigurationResult SaveConfiguration2(SaveConfigParameters parameters) {
            return Channel.SaveConfiguration2(parameters);
        }

        public FixConfigurationResult FixConfiguration() {
            return Channel.FixConfiguration();
        }

        public FixConfigurationResult FixConfiguration2(FixConfigParameters parameters) {
            return Channel.FixConfiguration2(parameters);
        }

        /// <summary>
        /// The rule type is a flags enum, so combined values are passed through as one integer.
        /// </summary>
        public ExecuteDeferredRulesConfigurationResult ExecuteDeferredRules(ConfigDeferredRuleType ruleType) {
            return Channel.ExecuteDeferredRules(ruleType);
        }

        public ExecuteDeferredRulesConfigurationResult ExecuteDeferredRules2(ExecuteDeferredRulesConfigParameters parameters) {
            return Channel.ExecuteDeferredRules2(parameters);
        }

        /// <summary>
        /// Returns nothing; it only sends a call over the session channel.
        /// </summary>
        public void KeepAlive() {
            Channel.KeepAlive();
        }

        public GetMessagesResult GetMessages(GetMessagesParameters parameters) {
            return Channel.GetMessages(parameters);
        }

        public GetConfigurationResult GetConfiguration(GetConfigParameters parameters) {
            return Channel.GetConfiguration(parameters);
        }

        public UndoResult Undo(UndoParameters parameters) {
            return Channel.Undo(parameters);
        }

        public ExecuteQueryResult ExecuteQuery(ExecuteQueryParameters parameters) {
            return Channel.ExecuteQuery(parameters);
        }

        /// <summary>
        /// Applies only when the endpoint's binding is a WSHttpBinding. Any other binding, such as
        /// one a caller gave to Create, is left as it is.
        /// </summary>
        internal void setMaxRetryCount() {
            if (Endpoint?.Binding is WSHttpBinding) {
                // CustomBinding copies the binding's element stack, so the retry count can be
                // changed on the reliable session element, which WSHttpBinding does not expose as
                // a setting.
                CustomBinding customBinding = new CustomBinding(Endpoint.Binding);
                // Stops at the first reliable session element. If reliable sessions are off there
                // is none, and the loop changes nothing.
                foreach (BindingElement element in customBinding.Elements) {
                    ReliableSessionBindingElement reliableSession = element as ReliableSessionBindingElement;
                    if (reliableSession != null) {
                        // MaxRetryCount is set to 11 on the reliable session element.
                        reliableSession.MaxRetryCount = 11;
                        break;
                    }
                }
                // The endpoint's binding is replaced by the CustomBinding even when no reliable
                // session element was found, so later code sees a CustomBinding rather than a
                // WSHttpBinding.
                Endpoint.Binding = customBinding;
            }
        }
    }

    public enum AutoUpdateConfigurationType : int {
        None = 0,
        All = 1,
    }

    /// <summary>
    /// Flags enum with one non-zero value, so OnSave is the only rule type that can be set.
    /// </summary>
    [Flags]
    public enum ConfigDeferredRuleType : int {
        None = 0,
        OnSave = 1,
    }

    /// <summary>
    /// None and Default share the value 0, so they cannot be told apart when read back.
    /// </summary>
    [Flags]
    public enum ConfigFlags : int {
        None = 0,
        Default = 0,
    }

    public enum ConfigSettingId : int {
        DraftMode = 0,
        LockOnSave = 1,
    }

    /// <summary>
    /// Failure codes with None as 0, so a default-initialized value reports no failure.
    /// </summary>
    public enum ConfigurationFailureCode : int {
        None = 0,
        SiteUnderMaintenance = 1,
        CompatEngineNotInitialized = 2,
        ServiceDisabled = 3,
        InvalidArgument = 4,
        InvalidOperation = 5,
    }

    public enum ConfigurationResultCode : int {
        Success = 0,
        Failure = 1,
    }

    public enum ContextPropertyBehavior : int {
        Default = 0,
        SkipOnConflict = 1,
    }

    /// <summary>
    /// Each higher level contains the lower ones: 6 is 2|4 and 14 is 2|4|8, so RulesChanges also
    /// sets RulesExecuted and RulesMessages.
    /// </summary>
    [Flags]
    public enum DiagnosticOutput : int {
        None = 0,
        RulesExecuted = 2,
        RulesMessages = 6,
        RulesChanges = 14,
    }

    public enum FixConfigBehavior : int {
        Exclusive = 0,
        Inclusive = 1,
    }

    /// <summary>
    /// Session-required contract that adds one save operation to IWebConfig and IDisposable; its
    /// flags and result types come from an integration data-contract namespace.
    /// </summary>
    [ServiceContract(Namespace = "http://services.renlerio.com/2012/12/webconfigurator", SessionMode = SessionMode.Required)]
    public interface IMSAxWebConfig : IWebConfig, IDisposable {

        [OperationContract]
        IEnumerable<Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts.ExpAxProcessedRecordResult> SaveAxConfiguration(Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts.SaveProcessFlags processFlags);
    }

    /// <summary>
    /// Session-required contract adding three work-order operations: two take a ConfigHeader and
    /// one looks up job status by a job id string.
    /// </summary>
    [ServiceContract(Namespace = "http://services.renlerio.com/2012/12/webconfigurator", SessionMode = SessionMode.Required)]
    public interface INetSuiteWebConfig : IWebConfig, IDisposable {

        [OperationContract]
        IEnumerable<Renlerio.MPC.Common.Integration.NetSuite.Service.DataContracts.ExpNetSuiteResult> CreateWorkOrdersForSalesOrder(ConfigHeader header);

        [OperationContract]
        IEnumerable<Renlerio.MPC.Common.Integration.NetSuite.Service.DataContracts.ExpNetSuiteResult> CreateWorkOrdersForSalesOrderJob(ConfigHeader header);

        [OperationContract]
        IEnumerable<Renlerio.MPC.Common.Integration.NetSuite.Service.DataContracts.ExpNetSuiteResult> GetWorkOrdersJobStatus(string jobId);
    }

    /// <summary>
    /// Shape shared by update parameters: the changes, the inbound context properties, and a flag
    /// for individualizing the changes.
    /// </summary>
    public interface IUpdateConfig {

        ConfigChange[] Changes { get; set; }

        ConfigContextProperty[] ContextProperties { get; set; }

        bool IndividualizeChanges { get; set; }
    }

    /// <summary>
    /// The main session contract. SessionMode.Required means the binding must support sessions,
    /// which the WSHttpBinding default does through its reliable session.
    /// </summary>
    [ServiceContract(Namespace = "http://services.renlerio.com/2012/12/webconfigurator", SessionMode = SessionMode.Required)]
    public interface IWebConfig : IDisposable {

        /// <summary>
        /// The header defaults to null, and the proxy's AuthenticateClient always passes null.
        /// </summary>
        [OperationContract]
        void AuthenticateClient(ClientConnectInfo connectInfo, ConfigHeader header = null);

        /// <summary>
        /// Operations marked with this fault contract can send back an IntegratorUserAccessFault as
        /// a typed fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        ConfigurationMetadata GetMetadata(ConfigHeader header);

        [OperationContract]
        ConfigurationStateGraphBase GetStateGraph(ConfigStateGraphParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        CreateConfigurationResult CreateConfigurationFromModel(NewModelConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        CreateConfigurationResult CreateConfigurationFromXml(NewXmlConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        CreateConfigurationResult CreateConfigurationFromCopy(NewCopyConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        ReplaceConfigurationResult ReplaceConfigurationXml(ReplaceXmlConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        DeleteConfigurationResult DeleteConfiguration(DeleteConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        LoadConfigurationResult LoadConfiguration(LoadConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        UpdateConfigurationResult UpdateConfiguration(UpdateConfigParameters parameters);

        /// <summary>
        /// CancelConfiguration, KeepAlive, GetMessages and the other operations without a
        /// FaultContract declare no typed fault.
        /// </summary>
        [OperationContract]
        CancelConfigurationResult CancelConfiguration();

        [OperationContract]
        CancelConfigurationResult CancelConfiguration2(CancelConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        SaveConfigurationResult SaveConfiguration();

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        SaveConfigurationResult SaveConfiguration2(SaveConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        FixConfigurationResult FixConfiguration();

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        FixConfigurationResult FixConfiguration2(FixConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        ExecuteDeferredRulesConfigurationResult ExecuteDeferredRules(ConfigDeferredRuleType ruleType);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        ExecuteDeferredRulesConfigurationResult ExecuteDeferredRules2(ExecuteDeferredRulesConfigParameters parameters);

        [OperationContract]
        void KeepAlive();

        [OperationContract]
        GetMessagesResult GetMessages(GetMessagesParameters parameters);

        [OperationContract]
        GetConfigurationResult GetConfiguration(GetConfigParameters parameters);

        [OperationContract]
        UndoResult Undo(UndoParameters parameters);

        [OperationContract]
        ExecuteQueryResult ExecuteQuery(ExecuteQueryParameters parameters);
    }

    /// <summary>
    /// Stateless contract in its own namespace. SessionMode.Allowed lets it run over
    /// BasicHttpBinding, which has no session.
    /// </summary>
    [ServiceContract(Namespace = "http://services.renlerio.com/2016/5/webconfiguratorstatelessoperations", SessionMode = SessionMode.Allowed)]
    public interface IWebConfigStatelessOperations {

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        ConfigurationMetadata GetMetadata(ClientConnectInfo connectInfo, ConfigHeader header);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        CreateConfigurationResult CreateConfigurationFromModel(ClientConnectInfo connectInfo, NewModelConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        CreateConfigurationResult CreateConfigurationFromXml(ClientConnectInfo connectInfo, NewXmlConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        ReplaceConfigurationResult ReplaceConfigurationXml(ClientConnectInfo connectInfo, ReplaceXmlConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        DeleteConfigurationResult DeleteConfiguration(ClientConnectInfo connectInfo, DeleteConfigParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        UpdateConfigurationResult UpdateConfiguration(ClientConnectInfo connectInfo, UpdateConfigParameters parameters, int lineItemId);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        ReplaceSeriesModelResult ReplaceSeriesModel(ClientConnectInfo connectInfo, ReplaceSeriesModelParameters parameters);

        [OperationContract]
        [FaultContract(typeof(IntegratorUserAccessFault))]
        CreateConfigurationResult CreateConfigurationFromCopy(ClientConnectInfo connectInfo, NewCopyConfigParameters parameters);
    }

    /// <summary>
    /// Turns the connection info and config header of a call into an integrator connection object.
    /// </summary>
    public interface IWebIntegratorConnectFactory {

        Renlerio.MPC.Common.Integration.IWebIntegratorConnect ConnectParametersFrom(ClientConnectInfo connectInfo, ConfigHeader configHeader);
    }

    public enum ObjectChangeType : int {
        Add = 0,
        Remove = 1,
    }

    public enum ResultFormat : int {
        Unspecified = 0,
        Json = 1,
    }

    [Flags]
    public enum StateGraphSpec : int {
        None = 0,
        IncludeSysProps = 1,
        /// <summary>
        /// IncludeContextProps and IncludeInboundProps share the value 2, so the obsolete name sets
        /// the same bit; the false argument makes its use a compiler warning, not an error.
        /// </summary>
        [Obsolete("Use IncludeInboundProps instead; the term 'Context Property' is obsolete.  This flag will be removed in a future version.", false)]
        IncludeContextProps = 2,
        IncludeInboundProps = 2,
        IncludeRules = 4,
        IncludeCategories = 8,
        IncludeCategories_PropDefns = 16,
        IncludeCategories_Options = 32,
        IncludeCategories_Selections = 64,
        IncludeChildConfigs = 128,
        /// <summary>
        /// 216 is 128|64|16|8: child configs, selections, property definitions and categories,
        /// without options.
        /// </summary>
        IncludeConfig = 216,
        /// <summary>
        /// 248 is IncludeConfig (216) plus IncludeCategories_Options (32).
        /// </summary>
        IncludeFullConfig = 248,
        /// <summary>
        /// 219 is IncludeConfig (216) plus IncludeSysProps (1) and IncludeInboundProps (2), without
        /// rules or options.
        /// </summary>
        Default = 219,
        /// <summary>
        /// 255 sets all eight bits from 1 through 128.
        /// </summary>
        All = 255,
    }

    public enum StateGraphType : int {
        Minimal = 0,
        Standard = 1,
    }

    public enum TrackedChangeTarget : int {
        Option = 0,
        Category = 1,
        Property = 2,
    }

    public enum TrackedChangeType : int {
        Add = 0,
        Remove = 1,
        Update = 2,
    }
}
