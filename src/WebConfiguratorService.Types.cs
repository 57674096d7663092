/*
 * Data contracts for per-operation options and for saying where a property value comes from: a
 * static category, an option's selection index, or a record id. The KnownType list on the abstract
 * base lets the serializer accept these three subtypes wherever the base is declared.
 */
using System;
using Renlerio.MPC.Common;
using System.Runtime.Serialization;
using Renlerio.Core.Utility;
using System.ServiceModel.Activation;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    [DataContract]
    public sealed class OperationBehaviors
    {
        [DataMember]
        public Boolean AutoSaveConfiguration { get; set; }

        [DataMember]
        public ConfigStateGraphParameters StateGraphParameters { get; set; }
    }

    [DataContract]
    [KnownType(typeof(StaticPropertySpecifier))]
    [KnownType(typeof(SelectionIndexSpecifier))]
    [KnownType(typeof(RecordIdSpecifier))]
    public abstract class PropertyOriginSpecifierBase
    {
        protected PropertyOriginSpecifierBase() { }
    }

    [DataContract]
    public class StaticPropertySpecifier : PropertyOriginSpecifierBase
    {
        /// <summary>
        /// IsRequired true makes deserialization fail when this member is absent from the message.
        /// </summary>
        [DataMember(IsRequired = true)]
        public String CategoryId { get; set; }
    }

    [DataContract]
    public class SelectionIndexSpecifier : PropertyOriginSpecifierBase
    {
        [DataMember(IsRequired = false)]
        public String CategoryId { get; set; }

        /// <summary>
        /// Required, unlike CategoryId and SelectionIndex, so a message without an option id is
        /// rejected.
        /// </summary>
        [DataMember(IsRequired = true)]
        public String OptionId { get; set; }

        /// <summary>
        /// Not required, and as a non-nullable int it reads as 0 when missing.
        /// </summary>
        [DataMember(IsRequired = false)]
        public Int32 SelectionIndex { get; set; }
    }

    [DataContract]
    public class RecordIdSpecifier : PropertyOriginSpecifierBase
    {
        /// <summary>
        /// Required, so a specifier without a record id fails to deserialize.
        /// </summary>
        [DataMember(IsRequired = true)]
        public String RecordId { get; set; }
    }
}
