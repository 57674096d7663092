/*
 * Client proxy for the stateless operations contract. The constructors only forward to the base
 * class. Create builds a client from a URI: it uses the given binding, or else a default binding
 * chosen by whether the scheme is https, and then sets the endpoint contract.
 */
using System;
using System.ServiceModel.Description;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    public class WebConfigOperationSvcClient : WebConfigOperationSvcClientBase<IWebConfigStatelessOperations>
    {
        public WebConfigOperationSvcClient()
        {
        }
        public WebConfigOperationSvcClient(string endpointConfigurationName) : base(endpointConfigurationName)
        {
        }
        public WebConfigOperationSvcClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
        }
        public WebConfigOperationSvcClient(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
        }
        public WebConfigOperationSvcClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }


        public static WebConfigOperationSvcClient Create(Uri serviceUri, Binding binding = null)
        {
            // The scheme only matters for the default binding, so a binding passed by the caller
            // is used as is.
            bool isHttps = (serviceUri.Scheme == Uri.UriSchemeHttps);

            var endpoint = new EndpointAddress(serviceUri);
            var svcClient = new WebConfigOperationSvcClient(binding ?? GetDefaultServiceBinding(isHttps), endpoint);
            // Setting the contract description from the interface ties the endpoint to this
            // operations contract whatever binding was supplied.
            svcClient.Endpoint.Contract = ContractDescription.GetContract(typeof(IWebConfigStatelessOperations));

            return svcClient;
        }
    }
}
