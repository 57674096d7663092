using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Renlerio.Common;

namespace Renlerio.Services.WebConfigurator.Contracts
{
	/// <summary>
	/// Defines a name/value setting pair tht identifies a particular setting and value for the current configuration session.
	/// </summary>
	[DataContract]
	[DebuggerDisplay("{DebugDisplay}")]
	public class ConfigurationSetting
	{
		public ConfigurationSetting()
		{
		}

		/// <summary>
		/// Id and Value have private setters, so this constructor or the serializer are the only
		/// ways to set them.
		/// </summary>
		public ConfigurationSetting(ConfigSettingId id, object value)
		{
			this.Id = id;
			this.Value = value;
		}

		/// <summary>
		/// The unique Id of this setting [short-hand id]
		/// </summary>
		[DataMember]
		public ConfigSettingId Id { get; private set; }

		/// <summary>
		/// The current value of the setting.
		/// </summary>
		[DataMember]
		public object Value { get; private set; }

		/// <summary>
		/// Used only by the debugger display, for example "(CostLevel) 2".
		/// </summary>
		internal string DebugDisplay
		{
			get
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append("(");
				sb.Append(this.Id);
				sb.Append(") ");
				// A null value is shown as "NULL" instead of failing on ToString.
				sb.Append(this.Value == null ? "NULL" : this.Value.ToString());

				return sb.ToString();
			}
		}
	}

	/// <summary>A configuration error message.</summary>
	[DataContract]
	public class ConfigurationResultMessage
	{
		/// <summary> The end-user message associated with the failure. </summary>
		[DataMember]
		public string Message { get; set; }
	}

	/// <summary> Generic configuration result object.  All configurator calls return one of these objects that derive from this one. </summary>
	[DataContract]
	[KnownType(typeof(ReplaceSeriesModelResult))]
	[KnownType(typeof(ReplaceConfigurationResult))]
	[KnownType(typeof(CreateConfigurationResult))]
	[KnownType(typeof(DeleteConfigurationResult))]
	[KnownType(typeof(LoadConfigurationResult))]
	[KnownType(typeof(UpdateConfigurationResult))]
	[KnownType(typeof(CancelConfigurationResult))]
	[KnownType(typeof(SaveConfigurationResult))]
	[KnownType(typeof(FixConfigurationResult))]
	[KnownType(typeof(ExecuteDeferredRulesConfigurationResult))]
	[KnownType(typeof(GetMessagesResult))]
    public class ConfigurationResult
	{
		/// <summary> The Secure Configuration header </summary>
		[DataMember]
		public ConfigHeader Header { get; set; }

		/// <summary> Indicates the success or failure of the operation </summary>
		[DataMember]
		public ConfigurationResultCode ResultCode { get; set; }

		/// <summary> If applicable, the message returned from the operation </summary>
		[DataMember]
		public ConfigurationResultMessage[] ResultMessages { get; set; }

		/// <summary>
		/// Additional failure code information when the ResultCode is Failure
		/// </summary>
		[DataMember]
		public ConfigurationFailureCode FailureCode { get; set; }

		/// <summary>
		/// This is the line item the operation acted on.
		/// </summary>
		[DataMember]
		public int LineItemId { get; set; }

		/// <summary>
		/// Not written when null, so results without a configuration stay smaller.
		/// </summary>
		[DataMember(EmitDefaultValue=false)]
		public Configuration Configuration { get; set; }

		/// <summary>
		/// Complete state graph
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public ConfigurationStateGraphBase StateGraph { get; set; }

		/// <summary>
		/// If requested via the OperationBehaviors, this holds data to aid data on the
		/// results.
		/// </summary>
		[DataMember(EmitDefaultValue=false)]
		public DiagnosticData DiagnosticData { get; set; }

		/// <summary>
		/// Not written when null; it carries identifiers for the session.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public SessionContext SessionContext { get; set; }

	}

	/// <summary> Contains the results of a CreateConfiguration method call. </summary>
	[DataContract]
	public class CreateConfigurationResult : ConfigurationResult
	{
	}

	/// <summary> Contains the results of a ReplaceConfiguration method call. </summary>
	[DataContract]
	public class ReplaceConfigurationResult : ConfigurationResult
	{
	}

	/// <summary> Contains the results of a UpdateConfiguration method call. </summary>
	[DataContract]
	public class UpdateConfigurationResult : ConfigurationResult
	{
	}

	/// <summary> Contains the results of a DeleteConfiguration method call. </summary>
	[DataContract]
	public class DeleteConfigurationResult : ConfigurationResult
	{
	}

	/// <summary> Contains the results of the LoadConfiguration method call. </summary>
	[DataContract]
	public class LoadConfigurationResult : ConfigurationResult
	{
		/// <summary>
		/// The user's allowable access level to the order/configuration items if exposed by the service.
		/// </summary>
		[DataMember]
		public Renlerio.Common.Security.AccessLevel AccessLevel { get; set; }

		/// <summary>
		/// Additional information around the AccessLevel for the order.
		/// </summary>
		[DataMember]
		public string AccessLevelReason { get; set; }
    }

	/// <summary> Contains the results of a CancelConfiguration method call. </summary>
	[DataContract]
	public class CancelConfigurationResult : ConfigurationResult
	{
	}

	/// <summary> Contains the results of the SaveConfiguration method call. </summary>
	[DataContract]
	public class SaveConfigurationResult : ConfigurationResult
	{
	}

	/// <summary> Contains the results of a FixConfiguration method call. </summary>
	[DataContract]
	public class FixConfigurationResult : ConfigurationResult
	{
	}

	/// <summary> Contains the results of an execution of ExecuteDeferredRulesConfiguration method call. </summary>
	[DataContract]
	public class ExecuteDeferredRulesConfigurationResult : ConfigurationResult
	{
	}

	/// <summary> Contains the results of the GetMessages method call. </summary>
	[DataContract]
	public class GetMessagesResult : ConfigurationResult
	{
		/// <summary> The list of the configuration messages. </summary>
		[DataMember]
		public List<ConfigurationMessage> Messages { get; set; }
	}

	/// <summary> Contains the results of the ReplaceSeriesModel method call. </summary>
	[DataContract]
	public class ReplaceSeriesModelResult : ConfigurationResult
	{
	}

	/// <summary> Contains the results of the GetConfiguration method call. </summary>
	[DataContract]
	public class GetConfigurationResult : ConfigurationResult
	{
	}

	/// <summary> Contains the results of the Undo method call. </summary>
	[DataContract]
	public class UndoResult : ConfigurationResult
	{
	}

	/// <summary>
	/// Common elements to all results of executing a query
	/// </summary>
	[DataContract]
	[KnownType(typeof(ExecuteQueryResultJson))]
	public class ExecuteQueryResult
	{
		/// <summary> Indicates the success or failure of the operation </summary>
		[DataMember]
		public ConfigurationResultCode ResultCode { get; set; }

		/// <summary>
		/// Additional failure code information when the ResultCode is Failure
		/// </summary>
		[DataMember]
		public ConfigurationFailureCode FailureCode { get; set; }

		/// <summary>
		/// Unlike ConfigurationResult, this is always emitted, even when null.
		/// </summary>
		[DataMember]
		public SessionContext SessionContext { get; set; }
	}

	/// <summary>
	/// A literal Json result rather than specified type
	/// </summary>
	[DataContract]
	public class ExecuteQueryResultJson : ExecuteQueryResult
	{
		/// <summary>
		/// This query string is a Json representation of the result of the query.  Client needs to deserialize
		/// </summary>
		[DataMember]
		public string JsonResult { get; set; }
	}


	/// <summary>
	/// Carries the identifiers of the active configuration session back to the caller.
	/// </summary>
	[DataContract]
	public class SessionContext
	{
		/// <summary>
		/// Zero values are left out of the message, so a receiver reads a missing id as 0.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public int LineItemId { get; set; }

		/// <summary>
		/// The same rule applies: 0 is not written.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public int PublishSetId { get; set; }

		/// <summary>
		/// Null ids are left out of the message, so a missing id is read as null.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public string SeriesId { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public string ModelId { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public string ModelVariantId { get; set; }
	}
}
