/*
 * Client proxy for the INetSuiteWebConfig contract. Three methods pass work order requests, by
 * header or by job id, straight to the channel and return its results. Create builds the client
 * from a URI and an optional certificate. The certificate decides the endpoint identity, the
 * client credential and, together with the scheme, the default binding. Create then sets the retry
 * count.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using Renlerio.MPC.Common.Integration.NetSuite.Service.DataContracts;
using System.Security.Cryptography.X509Certificates;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    public class NetSuiteWebConfigSvcClient : WebConfigSvcClientBase<INetSuiteWebConfig>
    {
        public NetSuiteWebConfigSvcClient()
        {
        }
        public NetSuiteWebConfigSvcClient(string endpointConfigurationName) : base(endpointConfigurationName)
        {
        }
        public NetSuiteWebConfigSvcClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
        }
        public NetSuiteWebConfigSvcClient(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
        }
        public NetSuiteWebConfigSvcClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Forwards the header unchanged and returns the channel's result sequence as received.
        /// </summary>
        public IEnumerable<ExpNetSuiteResult> CreateWorkOrdersForSalesOrder(ConfigHeader header)
        {
            return this.Channel.CreateWorkOrdersForSalesOrder(header);
        }

        /// <summary>
        /// Same header input as the direct call, sent to the channel's job-based operation.
        /// </summary>
        public IEnumerable<ExpNetSuiteResult> CreateWorkOrdersForSalesOrderJob(ConfigHeader header)
        {
            return this.Channel.CreateWorkOrdersForSalesOrderJob(header);
        }
        /// <summary>
        /// The job id is passed through as given, with no check on its value.
        /// </summary>
        public IEnumerable<ExpNetSuiteResult> GetWorkOrdersJobStatus(string jobId)
        {
            return this.Channel.GetWorkOrdersJobStatus(jobId);
        }
        public static NetSuiteWebConfigSvcClient Create(Uri serviceUri, X509Certificate2 serviceCertificate = null, Binding binding = null, bool validateCertificate = true)
        {
            bool isHttps = (serviceUri.Scheme == Uri.UriSchemeHttps);

            EndpointAddress endpoint;
            bool isX509;
            // Any certificate turns on certificate mode. validateCertificate only decides whether
            // the endpoint carries that certificate as its expected identity.
            if (serviceCertificate != null)
            {
                if (validateCertificate)
                {
                    var identity = EndpointIdentity.CreateX509CertificateIdentity(serviceCertificate);
                    endpoint = new EndpointAddress(serviceUri, identity);
                }
                else
                    endpoint = new EndpointAddress(serviceUri);
                isX509 = true;
            }
            else
            {
                endpoint = new EndpointAddress(serviceUri);
                isX509 = false;
            }

            // The default binding is chosen from both the scheme and certificate mode. A binding
            // passed by the caller replaces it entirely.
            var svcClient = new NetSuiteWebConfigSvcClient(binding ?? GetDefaultServiceBinding(isHttps, isX509), endpoint);
            svcClient.Endpoint.Contract = ContractDescription.GetContract(typeof(INetSuiteWebConfig));

            if (isX509)
            {
                // In certificate mode, the given certificate is also presented as the client
                // credential.
                svcClient.ClientCredentials.ClientCertificate.Certificate = serviceCertificate;
                svcClient.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;
            }

            // Every client returned by Create gets its retry count set after the endpoint and
            // credentials are configured.
            svcClient.setMaxRetryCount();

            return svcClient;
        }
    }
}
