/*
 * Carries the options for building a configuration state graph. The spec can arrive as an enum
 * member or as text, and UsedSpec picks between them, with the text taking precedence.
 * Constructing in code sets Spec and GraphType to standard values. The DataContract serializers do
 * not run constructors, so deserialized instances hold only what the payload supplies.
 */
using System;
using System.Runtime.Serialization;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    [DataContract]
    public sealed class ConfigStateGraphParameters : ParametersBase
    {
        public ConfigStateGraphParameters()
            : this(StateGraphSpec.Default)
        {
        }

        public ConfigStateGraphParameters(StateGraphSpec spec)
        {
            Spec = spec;
            GraphType = StateGraphType.Standard;
        }

        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "spec")]
        public StateGraphSpec Spec { get; set; }

		[DataMember(Name = "specText")]
		public string SpecText { get; set; }
		/// <summary>
		/// Not a DataMember, so it is never serialized. It parses SpecText case-insensitively, so
		/// "default" yields StateGraphSpec.Default. It returns Spec when SpecText is null or empty
		/// and throws ArgumentException when the text does not parse.
		/// </summary>
		public StateGraphSpec UsedSpec
		{
			get
			{
				if(!string.IsNullOrEmpty(SpecText))
				{
					StateGraphSpec spec;
					if(Enum.TryParse(SpecText, true, out spec) == false)
					{
						throw new ArgumentException("The value '" + SpecText + "' is not a valid StateGraphSpec option.");
					}
					return spec;
				}

				return Spec;
			}

		}


		[DataMember(Name = "defaultPagingInfo", EmitDefaultValue = false)]
        public StateGraphPagingInfo DefaultPagingInfo { get; set; }

        [DataMember(Name = "useExistingSession")]
        public bool UseExistingSession { get; set; }

        [DataMember(Name = "graphType")]
        public StateGraphType GraphType { get; set; }
    }
}
