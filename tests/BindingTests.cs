/*
 * These xUnit tests check how the client factories choose WCF bindings, credentials and endpoint
 * identity. The security-mode tests call the static default-binding getters with each flag
 * combination and compare the resulting security settings. The Create tests run one shared body
 * over three client types: SessionClients supplies a delegate per client, and Parts reduces each
 * client to its endpoint and credentials. The test certificate is read from a file beside the test
 * assembly, so that file must ship with the tests.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Renlerio.Services.WebConfigurator.Contracts;
using Xunit;

namespace Renlerio.Services.WebConfigurator.Contracts.Tests
{
    public class BindingTests
    {
        private static readonly Uri HttpsUri = new Uri("https://configurator.test/WebConfig.svc");

        /// <summary>
        /// Builds a new instance on each call, so Assert.Same compares against the one object
        /// passed to every factory call within a test.
        /// </summary>
        private static X509Certificate2 Certificate()
        {
            return new X509Certificate2(AppDomain.CurrentDomain.BaseDirectory + "/service.cer");
        }

        /// <summary>
        /// The four rows cover every flag combination: SSL alone gives Transport with no message
        /// credential, a message certificate alone gives Message security, and both together give
        /// TransportWithMessageCredential.
        /// </summary>
        [Theory]
        [InlineData(true, true, SecurityMode.TransportWithMessageCredential, MessageCredentialType.Certificate)]
        [InlineData(true, false, SecurityMode.Transport, MessageCredentialType.None)]
        [InlineData(false, true, SecurityMode.Message, MessageCredentialType.Certificate)]
        [InlineData(false, false, SecurityMode.None, MessageCredentialType.None)]
        public void SessionBindingSecurityFollowsSchemeAndCertificate(bool useSsl, bool useMessageCertificate, SecurityMode mode, MessageCredentialType credentialType)
        {
            WSHttpBinding binding = WebConfigSvcClient.GetDefaultServiceBinding(useSsl, useMessageCertificate);

            Assert.Equal(mode, binding.Security.Mode);
            Assert.Equal(credentialType, binding.Security.Message.ClientCredentialType);
            // Reliable sessions are expected in every row, whatever the flags.
            Assert.True(binding.ReliableSession.Enabled);
        }

        [Theory]
        [InlineData(true, BasicHttpSecurityMode.Transport)]
        [InlineData(false, BasicHttpSecurityMode.None)]
        public void StatelessBindingUsesTransportSecurityOnlyForHttps(bool useSsl, BasicHttpSecurityMode mode)
        {
            Assert.Equal(mode, WebConfigOperationSvcClient.GetDefaultServiceBinding(useSsl).Security.Mode);
        }

        /// <summary>
        /// Passes null as the binding argument, so each factory chooses its own binding, unlike
        /// CreateKeepsAGivenNonWsBinding.
        /// </summary>
        public static TheoryData<Func<X509Certificate2, bool, Tuple<ServiceEndpoint, ClientCredentials>>> SessionClients()
        {
            return new TheoryData<Func<X509Certificate2, bool, Tuple<ServiceEndpoint, ClientCredentials>>>
            {
                (certificate, validate) => Parts(WebConfigSvcClient.Create(HttpsUri, certificate, null, validate)),
                (certificate, validate) => Parts(MSAxWebConfigSvcClient.Create(HttpsUri, certificate, null, validate)),
                (certificate, validate) => Parts(NetSuiteWebConfigSvcClient.Create(HttpsUri, certificate, null, validate)),
            };
        }

        /// <summary>
        /// Being generic over the contract type lets clients of different contracts yield the same
        /// tuple type.
        /// </summary>
        private static Tuple<ServiceEndpoint, ClientCredentials> Parts<T>(ClientBase<T> client) where T : class
        {
            return Tuple.Create(client.Endpoint, client.ClientCredentials);
        }

        [Theory]
        [MemberData(nameof(SessionClients))]
        public void CreateSetsCertificateAndIdentityOnlyWhenAsked(Func<X509Certificate2, bool, Tuple<ServiceEndpoint, ClientCredentials>> create)
        {
            X509Certificate2 certificate = Certificate();

            Tuple<ServiceEndpoint, ClientCredentials> validated = create(certificate, true);
            Assert.Same(certificate, validated.Item2.ClientCertificate.Certificate);
            // With validation requested, the endpoint gains an X509 certificate identity and a
            // CustomBinding.
            Assert.IsType<X509CertificateEndpointIdentity>(validated.Item1.Address.Identity);
            Assert.IsType<CustomBinding>(validated.Item1.Binding);

            // Without validation the certificate is still attached, but no identity is set.
            Tuple<ServiceEndpoint, ClientCredentials> unvalidated = create(certificate, false);
            Assert.Same(certificate, unvalidated.Item2.ClientCertificate.Certificate);
            Assert.Null(unvalidated.Item1.Address.Identity);

            // A null certificate yields neither a client certificate nor an identity, even though
            // validation is requested.
            Tuple<ServiceEndpoint, ClientCredentials> plain = create(null, true);
            Assert.Null(plain.Item2.ClientCertificate.Certificate);
            Assert.Null(plain.Item1.Address.Identity);
        }

        [Fact]
        public void CreateKeepsAGivenNonWsBinding()
        {
            // A net.tcp binding checks that Create keeps a binding it is given rather than
            // replacing it.
            var binding = new NetTcpBinding(SecurityMode.None);

            WebConfigSvcClient client = WebConfigSvcClient.Create(new Uri("net.tcp://localhost/WebConfig"), null, binding);

            Assert.Same(binding, client.Endpoint.Binding);
            Assert.Equal(typeof(IWebConfig), client.Endpoint.Contract.ContractType);
        }
    }
}
