/*
 * Carries a configuration header, its XML, the line item ids it produced and a read-only flag, all
 * set once in the constructor. A null id array becomes empty, so IsConfigured never meets null and
 * is true only when at least one id exists.
 */
using System.Runtime.Serialization;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    [DataContract]
    public sealed class ConfigurationMetadata
    {
        public ConfigurationMetadata(ConfigHeader header, string configurationXml, int[] lineItemIds, bool isReadOnly)
        {
            this.Header = header;
            this.ConfigurationXml = configurationXml;
            this.LineItemIds = lineItemIds ?? new int[0];
            this.IsReadOnly = isReadOnly;
        }

        [DataMember(Order = 0)]
        public ConfigHeader Header { get; private set; }

        [DataMember(Order = 1)]
        public int[] LineItemIds { get; private set; }

        [DataMember(Order = 2)]
        public string ConfigurationXml { get; private set; }

        /// <summary>
        /// With no Order given, the data contract serializer writes this member before the ordered
        /// ones.
        /// </summary>
        [DataMember]
        public bool IsReadOnly { get; private set; }

        public bool IsConfigured { get { return this.LineItemIds.Length > 0; } }
    }
}
