/*
 * Client proxy for the IMSAxWebConfig contract. Create takes an optional certificate and uses it
 * to choose the endpoint identity and client credentials. It uses the given binding, or else a
 * default binding chosen from the scheme and from whether a certificate is in use. It then sets
 * the retry count and returns the client.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MPC.Common.Integration.MSAx.Service;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    public class MSAxWebConfigSvcClient : WebConfigSvcClientBase<IMSAxWebConfig>
    {
        public MSAxWebConfigSvcClient()
        {
        }
        public MSAxWebConfigSvcClient(string endpointConfigurationName) : base(endpointConfigurationName)
        {
        }
        public MSAxWebConfigSvcClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
        }
        public MSAxWebConfigSvcClient(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
        }
        public MSAxWebConfigSvcClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Passes the flags to the channel and returns the service's result sequence as received.
        /// </summary>
        public IEnumerable<ExpAxProcessedRecordResult> SaveAxConfiguration(SaveProcessFlags processFlags)
        {
            return this.Channel.SaveAxConfiguration(processFlags);
        }

        public static MSAxWebConfigSvcClient Create(Uri serviceUri, X509Certificate2 serviceCertificate = null, Binding binding = null, bool validateCertificate = true)
        {
            bool isHttps = (serviceUri.Scheme == Uri.UriSchemeHttps);

            EndpointAddress endpoint;
            bool isX509;
            // Any certificate turns on certificate mode, validated or not. validateCertificate
            // only decides whether the endpoint carries that certificate as its expected identity.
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

            // The default binding depends on both the scheme and certificate mode, and a passed
            // binding overrides both.
            var svcClient = new MSAxWebConfigSvcClient(binding ?? GetDefaultServiceBinding(isHttps, isX509), endpoint);
            svcClient.Endpoint.Contract = ContractDescription.GetContract(typeof(IMSAxWebConfig));

            if (isX509)
            {
                // In certificate mode, the same certificate is also presented as the client
                // credential.
                svcClient.ClientCredentials.ClientCertificate.Certificate = serviceCertificate;
                svcClient.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;
            }

            // setMaxRetryCount runs on every client that Create returns, after the endpoint and
            // credentials are set.
            svcClient.setMaxRetryCount();

            return svcClient;
        }
    }
}
