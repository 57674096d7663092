/*
 * Data contracts for the credentials a client sends to connect, and for the connect outcome.
 * ClientConnectInfo holds a user name and password. Each subclass adds the fields its back end
 * needs, such as an organization or company name, tokens, a cart line or a sandbox flag. The
 * KnownType list lets any of the seven subtypes travel wherever the base type is declared.
 * ConnectResult reports only success.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.Security.Cryptography.X509Certificates;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    [DataContract]
    [KnownType(typeof(UnauthenticatedConnectInfo))]
    [KnownType(typeof(MSCrmClientConnectInfo))]
    [KnownType(typeof(MSNavClientConnectInfo))]
    [KnownType(typeof(MSAxClientConnectInfo))]
    [KnownType(typeof(NetSuiteClientConnectInfo))]
    [KnownType(typeof(SalesforceClientConnectInfo))]
    [KnownType(typeof(D365CommerceClientConnectInfo))]
    public class ClientConnectInfo
    {
        [DataMember]
        public string AuthUserName { get; set; }

        [DataMember]
        public string AuthPassword { get; set; }
    }

    /// <summary>
    /// Adds no members. Its serialized type alone sets it apart from the base and the other
    /// subtypes.
    /// </summary>
    [DataContract]
    public class UnauthenticatedConnectInfo : ClientConnectInfo
    {
    }

    [DataContract]
    public class MSCrmClientConnectInfo : ClientConnectInfo
    {
        [DataMember]
        public string CrmOrganizationName { get; set; }

        [DataMember]
        public Guid CrmUserId { get; set; }

        [DataMember]
        public string OAuthToken { get; set; }
    }

    [DataContract]
    public class MSNavClientConnectInfo : ClientConnectInfo
    {
        [DataMember]
        public string NavCompanyName { get; set; }

        [DataMember]
        public string OAuthHeader { get; set; }
    }

    [DataContract]
    public class MSAxClientConnectInfo : ClientConnectInfo
    {
        [DataMember]
        public string AxCompanyName { get; set; }

        [DataMember]
        public string OAuthToken { get; set; }
    }

    /// <summary>
    /// Like UnauthenticatedConnectInfo, it carries only the base user name and password, told apart
    /// by its type.
    /// </summary>
    [DataContract]
    public class NetSuiteClientConnectInfo : ClientConnectInfo
    {
    }

    [DataContract]
    public class SalesforceClientConnectInfo : ClientConnectInfo
    {
        [DataMember]
        public string SecurityToken { get; set; }

        [DataMember]
        public bool IsSandbox { get; set; }
    }

    [DataContract]
    public class D365CommerceClientConnectInfo : ClientConnectInfo
    {
        [DataMember]
        public string AuthToken { get; set; }

        [DataMember]
        public string CartLineId { get; set; }

        /// <summary>
        /// Non-nullable, so it reads as 0 when the member is missing from the message.
        /// </summary>
        [DataMember]
        public long ProductId { get; set; }
    }

    [DataContract]
    public sealed class ConnectResult
    {
        /// <summary>
        /// Success is set at construction. The data contract serializer can still write it through
        /// the private setter when deserializing.
        /// </summary>
        public ConnectResult(bool success)
        {
            this.Success = success;
        }

        [DataMember]
        public bool Success { get; private set; }
    }
}
