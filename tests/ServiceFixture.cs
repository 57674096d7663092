using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading.Tasks;
using Renlerio.Services.WebConfigurator.Contracts;
using WebConfiguratorStandIn;
using Xunit;

namespace Renlerio.Services.WebConfigurator.Contracts.Tests
{
    /// <summary>The configurator service stand-in, opened on a free local port.</summary>
    public sealed class ServiceFixture : IDisposable
    {
        private readonly ServiceHost host;
        private readonly string baseAddress;

        public ServiceFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            baseAddress = "net.tcp://localhost:" + port + "/WebConfigurator/";
            host = WebConfiguratorService.Open(baseAddress);
        }

        public Uri Endpoint(string name)
        {
            return new Uri(baseAddress + name);
        }

        /// <summary>
        /// A client made and opened. Mono's TCP listener now and then loses a connection that comes while it
        /// handles another, and its client waits for ever: such a client is aborted and made again.
        /// </summary>
        public static T Opened<T>(Func<T> create) where T : ICommunicationObject
        {
            while (true)
            {
                T client = create();
                Task opening = Task.Run(() => client.Open());
                if (opening.Wait(TimeSpan.FromSeconds(5)))
                    return client;
                client.Abort();
            }
        }

        public WebConfigSvcClient Client()
        {
            return Opened(() => WebConfigSvcClient.Create(Endpoint("WebConfig"), null, new NetTcpBinding(SecurityMode.None)));
        }

        public WebConfigSvcClient SignedIn()
        {
            WebConfigSvcClient client = Client();
            client.AuthenticateClient(new ClientConnectInfo { AuthUserName = "tester" });
            return client;
        }

        public static ConfigHeader NewHeader()
        {
            return new ConfigHeader("Quote", Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            host.Close();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
