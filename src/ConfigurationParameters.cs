using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using Renlerio.Common;
using Renlerio.Core.Utility;
using Selection=Renlerio.MPC.Common.Selection;
using Selections=Renlerio.MPC.Common.Selections;

namespace Renlerio.Services.WebConfigurator.Contracts
{
	/// <summary>
	/// Contains data that identifies a context property (e.g., UILanguage).
	/// </summary>
	[DataContract]
	public sealed class ConfigContextProperty
	{
		/// <summary>
		/// A parameterless constructor is kept for serializers and client proxies.
		/// </summary>
		public ConfigContextProperty()
		{
		}
		/// <summary>
		/// Behavior defaults to ContextPropertyBehavior.Default, so callers only pass it when they
		/// need non-default handling.
		/// </summary>
		public ConfigContextProperty(string name, string value, ContextPropertyBehavior behavior = ContextPropertyBehavior.Default)
		{
			this.Name = name;
			this.Value = value;
			this.Behavior = behavior;
		}

		/// <summary>
		/// Gets or sets the name of the context property.
		/// </summary>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the property value.
		/// </summary>
		[DataMember]
		public string Value { get; set; }

		/// <summary>
		/// Gets or sets property specific behavior.
		/// </summary>
		[DataMember]
		public ContextPropertyBehavior Behavior { get; set; }
	}

	/// <summary>
	/// A configuration parameter object that is used to request the execution of deferred rules on the configuration.
	/// </summary>
	[DataContract]
	public class ExecuteDeferredRulesConfigParameters : ParametersBase
	{
		/// <summary>
		/// Without an explicit value, RuleType takes the enum default, the member whose value is 0.
		/// </summary>
		public ExecuteDeferredRulesConfigParameters() {}

		/// <summary>
		/// This selects which category of deferred rules is executed.
		/// </summary>
		[DataMember]
		public ConfigDeferredRuleType RuleType { get; set; }
	}

	/// <summary> Common parameters for fixing one or more categories in the configuration. </summary>
	[DataContract]
	public class FixConfigParameters : ParametersBase
	{
		/// <summary>
		/// Creates a new ConfigParameter object that can be supplied to execute the FixConfiguration function.
		/// </summary>
		public FixConfigParameters()
		{
		}

		/// <summary>
		/// Creates a new ConfigParameter object that can be supplied to execute the FixConfiguration function.
		/// </summary>
		/// <param name="catIds">The categories to fix.</param>
		/// <param name="behavior">For ExpressConfig v12.3, this parameter is no longer honored by the configuration engine.  It was used
		/// to provide behaviors allowing a user to choose the fix behavior.  Support has been dropped, so the parameter is defaulted
		/// to Exclusive.</param>
		public FixConfigParameters(List<string> catIds, FixConfigBehavior behavior = FixConfigBehavior.Exclusive)
		{
			// Whatever value is supplied is kept and serialized, even though the summary says the
			// engine no longer reads it.
			Behavior = behavior;
			// The list reference is stored as given; a null list is not replaced with an empty
			// one.
			CategoryIds = catIds;
		}

		/// <summary>
		/// For ExpressConfig v12.3, this parameter is no longer honored by the configuration engine.  It was used
		/// to provide behaviors allowing a user to choose the fix behavior, but version 12.3 supports is the only behavior support.
		/// </summary>
		[DataMember]
		public FixConfigBehavior Behavior { get; set; }

		/// <summary> Category List </summary>
		[DataMember]
		public List<string> CategoryIds { get; set; }
	}

	/// <summary> Common parameters for IRenleRioConfigurator.NewCopy(). </summary>
	[DataContract]
	public class NewCopyConfigParameters : ConfigParameters
	{
		public NewCopyConfigParameters()
		{
		}

		/// <summary>
		/// The new configuration is described by the header, and the one being copied by the source
		/// header.
		/// </summary>
		public NewCopyConfigParameters(ConfigHeader header, ConfigHeader sourceHeader, int lineItemId)
		{
			this.Header = header;
			this.SourceHeader = sourceHeader;
			// The copy is written under the line item id given here.
			this.LineItemId = lineItemId;
		}

		[DataMember]
		public ConfigHeader SourceHeader { get; set; }

		/// <summary>
		/// This is the line item id used for the new copy.
		/// </summary>
		[DataMember]
		public int LineItemId { get; set; }

		/// <summary> 
		/// Indicates whether the configuration should be auto updated upon request. [DEFAULT=AutoUpdateConfigurationType.None] 
		/// Note that this would be transparent to the caller and may occur e.g., as needed when creating a new configuration.
		/// </summary>
		[DataMember]
		public AutoUpdateConfigurationType AutoUpdateConfiguration { get; set; }

		/// <summary>
		/// A collection of context properties to set at the time of loading the configuration.
		/// </summary>
		[DataMember]
		public ConfigContextProperty[] ContextProperties { get; set; }

		/// <summary>
		/// UI Language (En-US, en-GB, fr-CA, etc)
		/// </summary>
		[DataMember]
		public string UILanguage { get; set; }

		/// <summary>
		/// Formatting Culture (requires UILanguage)
		/// </summary>
		[DataMember]
		public string FormattingCulture { get; set; }
	}

	/// <summary>
	/// A configuration parameter object that is used to apply the changes identified by the undo stack to the configuration.
	/// </summary>
	[DataContract]
	public class UndoParameters : ParametersBase
	{
		public UndoParameters() {}
	}

	/// <summary>
	/// A configuration parameter object that is used to retrieve the configuration.
	/// </summary>
	[DataContract]
	public class GetConfigParameters : ConfigParameters
	{
		public GetConfigParameters()
		{}
	}

	/// <summary> Common parameters for IRenleRioConfigurator.Save(). </summary>
	[DataContract]
	public class SaveConfigParameters : ParametersBase
	{
		public SaveConfigParameters()
		{
		}
	}

	/// <summary>
	/// Common parameters for IRenleRioConfigurator function calls that operate on loaded configurations.  This class rolls up the basic
	/// parameters of calls operating on loaded configurations.
	/// </summary>
	[DataContract]
	[KnownType(typeof(CancelConfigParameters))]
	[KnownType(typeof(ConfigStateGraphParameters))]
	[KnownType(typeof(ExecuteDeferredRulesConfigParameters))]
	[KnownType(typeof(FixConfigParameters))]
	[KnownType(typeof(SaveConfigParameters))]
	[KnownType(typeof(UndoParameters))]
	[KnownType(typeof(ExecuteQueryParameters))]
    public class ParametersBase
    {
        /// <summary>
        /// Determines whether the web service will include the full configuration XML with any function call that modifies or
        /// returns a configuration.  If this flag is supplied, the DataXml property of the UniversalConfiguration object
        /// will be NULL.
        /// </summary>
        [DataMember]
		public bool OmitConfigurationXmlFromResult { get; set; }

		/// <summary>
		/// A collection of operational behaviors that can be used to control how a given function call behaves.
		/// </summary>
		[DataMember]
		public OperationBehaviors OperationBehaviors { get; set; }

		/// <summary>
		/// Contains the DiagnosticOutput data for this operation (requires Operation Behavior flag set)
		/// </summary>
		[DataMember]
		public DiagnosticOutput DiagnosticOutput { get; set; }
    }

	/// <summary>
	/// Common parameters for IRenleRioConfigurator function calls that operate on persisted configurations.  This class rolls up the basic
	/// parameters of calls operating on persisted configurations.
	/// </summary>
	[DataContract]
	[KnownType(typeof(DeleteConfigParameters))]
    [KnownType(typeof(GetConfigParameters))]
    [KnownType(typeof(GetMessagesParameters))]
    [KnownType(typeof(LoadConfigParameters))]
    [KnownType(typeof(NewModelConfigParameters))]
    [KnownType(typeof(NewXmlConfigParameters))]
    [KnownType(typeof(NewCopyConfigParameters))]
    [KnownType(typeof(ReplaceXmlConfigParameters))]
    [KnownType(typeof(UpdateConfigParameters))]
	public class ConfigParameters : ParametersBase
	{
		public ConfigParameters()
		{
		}

		/// <summary> The Secure Configuration header (Required for all functions) </summary>
		public ConfigParameters(ConfigHeader header)
		{
            // The base parameterless constructor leaves Header null.
            this.Header = header;
		}

		/// <summary> The Secure Configuration header (Required for all functions) </summary>
		[DataMember]
		public ConfigHeader Header { get; set; }
	}

	/// <summary> Common parameters for IRenleRioConfigurator.Delete(). </summary>
	[DataContract]
	public class DeleteConfigParameters : ConfigParameters
	{
		public DeleteConfigParameters()
		{
		}

        /// <summary>
        /// The line item to delete is identified together with the header.
        /// </summary>
        public DeleteConfigParameters(ConfigHeader header, int lineItemId) : base(header)
        {
            LineItemId = lineItemId;
		}

		[DataMember]
		public int LineItemId { get; set; }

		/// <summary>
		/// A collection of context properties to set at the time of contextproperty application
		/// </summary>
		[DataMember]
		public ConfigContextProperty[] ContextProperties { get; set; }

		/// <summary>
		/// UI Language (En-US, en-GB, fr-CA, etc)
		/// </summary>
		[DataMember]
		public string UILanguage { get; set; }

		/// <summary>
		/// Formatting Culture (requires UILanguage)
		/// </summary>
		[DataMember]
		public string FormattingCulture { get; set; }
	}

	/// <summary>
	/// A configuration parameter object that is used to cancel the loading of a configuration.  
	/// </summary>
	[DataContract]
	public class CancelConfigParameters : ParametersBase
	{
		public CancelConfigParameters()
		{
		}
	}

	/// <summary> Common parameters for IRenleRioConfigurator.Load(). </summary>
	[DataContract]
	public class LoadConfigParameters : ConfigParameters
	{
		/// <summary>
		/// Setting this explicitly documents the default; None is not assumed to be the enum's zero
		/// value.
		/// </summary>
		public LoadConfigParameters()
		{
			AutoUpdateConfiguration=AutoUpdateConfigurationType.None;
		}

		/// <summary>
		/// Both constructors must set AutoUpdateConfiguration to the same value so that Load
		/// behaves the same whichever one is used.
		/// </summary>
		public LoadConfigParameters(ConfigHeader header, int lineItemId) : base(header)
		{
			LineItemId = lineItemId;
			AutoUpdateConfiguration = AutoUpdateConfigurationType.None;
		}

		[DataMember]
		public int LineItemId { get; set; }

		/// <summary> 
		/// Indicates whether the configuration should be auto updated upon request. [DEFAULT=AutoUpdateConfigurationType.None] 
		/// Note that this would be transparent to the caller and may occur e.g., as needed when creating a new configuration.
		/// </summary>
		[DataMember]
		public AutoUpdateConfigurationType AutoUpdateConfiguration { get; set; }

		/// <summary>
		/// A collection of context properties to set at the time of loading the configuration.
		/// </summary>
		[DataMember]
		public ConfigContextProperty[] ContextProperties { get; set; }

		/// <summary>
		/// UI Language (En-US, en-GB, fr-CA, etc)
		/// </summary>
		[DataMember]
		public string UILanguage { get; set; }

		/// <summary>
		/// Formatting Culture (requires UILanguage)
		/// </summary>
		[DataMember]
		public string FormattingCulture { get; set; }

	}

	/// <summary> Common parameters for IRenleRioConfigurator.NewModel(). </summary>
	[DataContract]
	public class NewModelConfigParameters : ConfigParameters, IUpdateConfig
	{
		public NewModelConfigParameters()
		{
			// OperationBehaviors is created here so it is never null when the object is built in
			// code; a deserialized message may still carry null.
			OperationBehaviors = new OperationBehaviors();
		}

		/// <summary>
		/// LineItemId is nullable, so null means a new line item and a value means one being
		/// replaced.
		/// </summary>
		public NewModelConfigParameters(ConfigHeader header, string seriesId, string modelId, int? lineItemId = null) : base(header)
		{
			OperationBehaviors = new OperationBehaviors();
			SeriesId = seriesId;
			ModelId = modelId;
			LineItemId = lineItemId;
		}

		/// <summary>
		/// Chains to the shorter constructor, so OperationBehaviors and the ids are set before the
		/// variant.
		/// </summary>
		public NewModelConfigParameters(ConfigHeader header, string seriesId, string modelId, string modelVariantId, int? lineItemId = null) : this(header, seriesId, modelId, lineItemId)
		{
			ModelVariantId = modelVariantId;
		}

		[DataMember]
		public string SeriesId { get; set; }

		[DataMember]
		public string ModelId { get; set; }

		[DataMember]
		public string ModelVariantId { get; set; }

		/// <summary>
		/// A collection of context properties to set at the time of creating a new model.
		/// </summary>
		[DataMember]
		public ConfigContextProperty[] ContextProperties { get; set; }

		/// <summary>
		/// UI Language (En-US, en-GB, fr-CA, etc)
		/// </summary>
		[DataMember]
		public string UILanguage { get; set; }

		/// <summary>
		/// Formatting Culture (requires UILanguage)
		/// </summary>
		[DataMember]
		public string FormattingCulture { get; set; }

		/// <summary>
		/// The LineItemId can be set when replacing a model line item on an order
		/// Users should not call this method directly, but should use ReplaceSeriesModel/Order.
		/// </summary>
		[DataMember]
		public int? LineItemId { get; set; }

		/// <summary>
		/// Optional changes applied while the model is created; a null array is left out of the
		/// message.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public ConfigChange[] Changes { get; set; }

		/// <summary>
		/// When this is false it is not written to the message, so the receiver falls back to its
		/// default.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public bool IndividualizeChanges { get; set; }
	}

	/// <summary> Common parameters for IRenleRioConfigurator.ReplaceSeriesModel(). </summary>
	[DataContract]
	public class ReplaceSeriesModelParameters : ConfigParameters
	{
		public ReplaceSeriesModelParameters()
		{
			OperationBehaviors = new OperationBehaviors();
		}

		/// <summary>
		/// Only this constructor turns both flags on. A deserialized message or the parameterless
		/// constructor leaves them false, because DefaultValue(true) does not set the property.
		/// </summary>
		public ReplaceSeriesModelParameters(ConfigHeader header, int lineItemId, string seriesId, string modelId) : base(header)
		{
			OperationBehaviors = new OperationBehaviors();
			LineItemId = lineItemId;
			SeriesId = seriesId;
			ModelId = modelId;

			ValidateIdentifiers = true;
			AutoDraftMode = true;
		}

		[DataMember]
		public int LineItemId { get; set; }

		/// <summary>
		/// DefaultValue is metadata only and does not affect the value the serializer produces.
		/// </summary>
		[DataMember]
		[DefaultValue(true)]
		public bool ValidateIdentifiers { get; set; }

		[DataMember]
		[DefaultValue(true)]
		public bool AutoDraftMode { get; set; }

		[DataMember]
		public string SeriesId { get; set; }

		[DataMember]
		public string ModelId { get; set; }
	}

	/// <summary> Common parameters for IRenleRioConfigurator.ReplaceXml(). </summary>
	[DataContract]
	public class ReplaceXmlConfigParameters : NewXmlConfigParameters
	{
		public ReplaceXmlConfigParameters()
		{
			// Re-set here even though the base constructor already did it, so the default stays
			// All whatever the base constructor does.
			AutoUpdateConfiguration = AutoUpdateConfigurationType.All;
			OperationBehaviors = new OperationBehaviors();
		}

		/// <summary>
		/// The base constructor already stores lineItemId; the int converts to a non-null int?.
		/// </summary>
		public ReplaceXmlConfigParameters(ConfigHeader header, string lineItemXml, int lineItemId) : base(header, lineItemXml, lineItemId)
		{
			LineItemId = lineItemId;
			OperationBehaviors = new OperationBehaviors();
		}
	}

	/// <summary> Common parameters for IRenleRioConfigurator.NewXml(). </summary>
	[DataContract]
	[KnownType(typeof(ReplaceXmlConfigParameters))]
	public class NewXmlConfigParameters : ConfigParameters, IUpdateConfig
	{
		public NewXmlConfigParameters()
		{
			// Unlike Load, where the default is None, creating from XML defaults to updating
			// everything.
			AutoUpdateConfiguration = AutoUpdateConfigurationType.All;
			OperationBehaviors = new OperationBehaviors();
		}

		public NewXmlConfigParameters(ConfigHeader header, string lineItemXml, int? lineItemId = null) : base(header)
		{
			LineItemXml = lineItemXml;

            // A null value means no existing line item is bound.
            LineItemId = lineItemId;

			AutoUpdateConfiguration = AutoUpdateConfigurationType.All;
			OperationBehaviors = new OperationBehaviors();
		}

		[DataMember]
		public string LineItemXml { get; set; }

		/// <summary> 
		/// Indicates whether the configuration should be auto updated upon request. [DEFAULT=AutoUpdateConfigurationType.All] 
		/// Note that this would be transparent to the caller and may occur e.g., as needed when creating a new configuration.
		/// </summary>
		[DataMember]
		public AutoUpdateConfigurationType AutoUpdateConfiguration { get; set; }

		/// <summary>
		/// A collection of context properties to set at the time of loading the configuration.
		/// </summary>
		[DataMember]
		public ConfigContextProperty[] ContextProperties { get; set; }

		/// <summary>
		/// UI Language (En-US, en-GB, fr-CA, etc)
		/// </summary>
		[DataMember]
		public string UILanguage { get; set; }

		/// <summary>
		/// Formatting Culture (requires UILanguage)
		/// </summary>
		[DataMember]
		public string FormattingCulture { get; set; }

		[DataMember]
		public int? LineItemId { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public ConfigChange[] Changes { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public bool IndividualizeChanges { get; set; }
	}

	/// <summary> Common parameters for IRenleRioConfigurator.GetMessages(). </summary>
	[DataContract]
	public class GetMessagesParameters : ConfigParameters
	{
		public GetMessagesParameters()
		{
		}

		public GetMessagesParameters(string catId, bool onlyErrorMessages)
		{
			// A null or empty id becomes a null list, which means no category filter.
			CategoryIds = (string.IsNullOrEmpty(catId) ? null : new List<string>(catId.ToEnumerable()));
			this.OnlyErrorMessages = onlyErrorMessages;
		}

		public GetMessagesParameters(string[] catIds, bool onlyErrorMessages)
		{
			// An empty array is turned into null, so "all categories" has a single wire form.
			CategoryIds = ((catIds == null || catIds.Length == 0) ? null : new List<string>(catIds));
			this.OnlyErrorMessages = onlyErrorMessages;
		}

		/// <summary> If populated, only messages pertaining to the specified category(s) will be returned. </summary>
		[DataMember]
		public List<string> CategoryIds { get; set; }

		[DataMember]
		public bool OnlyErrorMessages { get; set; }
	}

	/// <summary> Common parameters for IRenleRioConfigurator.UpdateConfig(). </summary>
	[DataContract]
	public class UpdateConfigParameters : ConfigParameters, IUpdateConfig
	{
		/// <summary>
		/// The defaults are no changes and individualized changes on.
		/// </summary>
		public UpdateConfigParameters() : this(null, true)
		{
		}

		/// <summary>
		/// A single change is wrapped in a one-element array.
		/// </summary>
		public UpdateConfigParameters(ConfigChange change) : this(new[]{change}, true)
		{
		}

		public UpdateConfigParameters(ConfigChange[] changes) : this(changes, true)
		{
		}

		/// <summary>
		/// This is the only constructor that sets fields; every other overload chains into it.
		/// </summary>
		public UpdateConfigParameters(ConfigChange[] changes, bool individualizeChanges)
		{
			this.Changes = changes;
            this.IndividualizeChanges = individualizeChanges;
			OperationBehaviors = new OperationBehaviors();
		}

		/// <summary> The collection of changes to apply to the configuration. </summary>
		[DataMember]
        public ConfigChange[] Changes { get; set; }

		/// <summary>
		/// A collection of context properties to set at the time of applying the
		/// updates.
		/// </summary>
		[DataMember]
        public ConfigContextProperty[] ContextProperties { get; set; }

        /// <summary>
        /// Setting error to true makes any compile-time use a build error, while the serializer
        /// still reads and writes the old member name for older clients.
        /// </summary>
        [Obsolete("RecalcEach has been deprecated and will be removed in a future version.  Please update usages of this property to IndividualizeChanges.", true)]
		[DataMember]
		public bool RecalcEach
		{
			// This forwards to IndividualizeChanges, so both names always hold the same value.
			get { return this.IndividualizeChanges; }
			set { this.IndividualizeChanges = value; }
		}
		[DataMember]
		public bool IndividualizeChanges { get; set; }
	}
}
