/*
 * Defines small serializable payloads: two fault types that each carry only a message, a header
 * naming a configuration by type and id, and a deprecated result holding a success flag and line
 * item id.
 */
using System;
using System.Runtime.Serialization;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    [DataContract]
    public class IntegratorUserAccessFault
    {
        public IntegratorUserAccessFault(string message)
        {
            Message = message;
        }

        [DataMember]
        public string Message { get; set; }
    }

    [DataContract]
    public class BadPriceListFault
    {
        public BadPriceListFault(string message)
        {
            Message = message;
        }

        [DataMember]
        public string Message { get; set; }
    }

    [DataContract]
    public sealed class ConfigHeader
    {
        /// <summary>
        /// The parameterless constructor leaves Type and Id null for callers that fill the
        /// properties afterwards.
        /// </summary>
        public ConfigHeader()
        {
            
        }
        public ConfigHeader(string type, string id)
        {
            Type = type;
            Id = id;
        }

        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public string Id { get; set; }
    }

    [Obsolete("This type has been deprecated and will be removed in a future version; use ConfigurationResult instead.")]
    [DataContract]
    public class ConfigResult
    {
        public ConfigResult(bool success, int lineItemId)
        {
            Success = success;
            LineItemId = lineItemId;
        }

        /// <summary>
        /// The setters are private, so values are fixed once constructed in code; the DataContract
        /// serializers can still assign them when reading a payload.
        /// </summary>
        [DataMember]
        public bool Success { get; private set; }
        [DataMember]
        public int LineItemId { get; private set; }
    }
}
