using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using Renlerio.Common;
using Renlerio.MPC.Common;
using Renlerio.Core.Utility;
using Selection = Renlerio.MPC.Common.Selection;

namespace Renlerio.Services.WebConfigurator.Contracts
{
	// ------------------------------------------------------
	// *** IMPORTANT - Read Before Changing Anything ***
	// 
	// If you create any new derivative types for ConfigChange, be sure to
	// add corresponding [KnownType] attributes below. This is not
	// technically necessary, but doing otherwise will result in extremely
	// expensive reflection operations being performed with every single 
	// message being serialized with the given type (database performance 
	// monitor will identify many very expensive object queries being run 
	// but which are being generated via reflection at run-time only).
	// Since the [KnownType] attributes cannot detect derivative types for
	// multiple levels, we need to make sure that we put "leaf" derivative
	// types at this level (since faster KnownType mappings do not seem to
	// work properly at lower levels).
	// 
	// ------------------------------------------------------

	#region ConfigChange derivative classes
	[DataContract]
	[KnownType(typeof(SelectionChange))]
	[KnownType(typeof(SetPropertyChange))]
	[KnownType(typeof(SetPropertyChangeEx))]
	[KnownType(typeof(ResetPropertyChange))]
	[KnownType(typeof(RawSelectionChange))]
	[KnownType(typeof(SetRawPropertyChange))]
	[KnownType(typeof(RecalcChange))]
	[KnownType(typeof(SetSettingChange))]
	[KnownType(typeof(ApplyUpdatesChange))]
	public class ConfigChange { }
	#endregion

	#region RawSelectionChange

	/// <summary>
	/// An Selection change object that identifies selection add/remove operations that requires the use 
	/// of a fully-qualified client Id in order to identify the item.
	/// </summary>
	[DataContract]
	public class RawSelectionChange : ConfigChange
	{
		/// <summary> The id of the selection defined in the cfgSelection table that is to be added or removed. </summary>
		[DataMember(IsRequired=true)]
		public string ClientId { get; set; }

		/// <summary> The type of change to perform </summary>
		[DataMember(IsRequired=true)]
		public ObjectChangeType ChangeType { get; set; }

		#region Change Constructor Helpers
		
		/// <summary> Adds a new configuration selection entry based on the supplied configuration Id. </summary>
		public static RawSelectionChange Add(string clientId)
		{
			// No SelectionIndex is carried here, so the target is fixed entirely by the client id
			// text; a null id is stored as given and left for the server to reject.
			return new RawSelectionChange { ClientId = clientId, ChangeType = ObjectChangeType.Add };
		}

		/// <summary> Removes an existing entry from the specified selection list (root level of the object tree is returned). </summary>
		/// <remarks> Only the first selection is removed. </remarks>
		public static RawSelectionChange Remove(string fullClientId)
		{
			// The id is passed through unchanged, so it must already name one selection; when it
			// does not, the summary's rule that only the first match is removed applies.
			return new RawSelectionChange { ClientId = fullClientId, ChangeType = ObjectChangeType.Remove };
		}
		/// <summary>
		/// The full client id is built from the base id and a zero-based selection index, so
		/// callers never have to format selection ids by hand.
		/// </summary>
		public static RawSelectionChange Remove(string clientId, int selectionIndex)
		{
			// Selection.GetSelectionId builds the id, so its format stays in one place shared with
			// the server.
			return new RawSelectionChange { ClientId = Selection.GetSelectionId(clientId, selectionIndex), ChangeType = ObjectChangeType.Remove };
		}

		#endregion
	}
	#endregion

	#region ApplyUpdatesChange

	/// <summary>
	/// This carries no data; its type alone tells UpdateConfiguration to apply pending updates at
	/// this point in the change list.
	/// </summary>
	[DataContract]
	public class ApplyUpdatesChange : ConfigChange
	{
	}
	#endregion

	#region ResetPropertyChange

	/// <summary>
	/// An object change that identifies the specific attribute, rule, or formula 
	/// that is to be reset to its default state (where applicable).
	/// </summary>
	[DataContract]
	public class ResetPropertyChange : ConfigChange
	{
		/// <summary>
		/// The parent category of the selection. May be null if the selection is in the root of the product.
		/// </summary>
		[DataMember(IsRequired=false)]
		public string CategoryId { get; set; }

		/// <summary> The parent option Id. May not be null. </summary>
		[DataMember(IsRequired=true)]
		public string OptionId { get; set; }

		/// <summary> The attribute, formula, or rule Id. May not be null. </summary>
		[DataMember(IsRequired=true)]
		public string PropertyId { get; set; }
		
		/// <summary> Allows for the update of a specific selection in a multi-selection option. This value is zero-based [DEFAULT=0]. </summary>
		[DataMember(IsRequired=false)]
		public int SelectionIndex { get; set; }

		/// <summary>
		/// Creates a new change object that resets the property of the given selection.
		/// </summary>
		/// <param name="categoryId">The category of the object.</param>
		/// <param name="optionId">The option Id of the object.</param>
		/// <param name="selectionIndex">The selection index (zero-based - independent of display index values)</param>
		/// <param name="propertyId">The property that is to be reset.</param>
		/// <returns>A valid ResetPropertyChange object.</returns>
		public static ResetPropertyChange Create(string categoryId, string optionId, int selectionIndex, string propertyId)
		{
			// Arguments arrive in a different order from the property list here; the selection
			// index is third in the call.
			return new ResetPropertyChange { CategoryId = categoryId, OptionId = optionId, PropertyId = propertyId, SelectionIndex = selectionIndex };
		}

		/// <summary>
		/// Creates a new change object that resets the property of the first selection of the option.
		/// </summary>
		/// <param name="categoryId">The category of the object.</param>
		/// <param name="optionId">The option Id of the object.</param>
		/// <param name="propertyId">The property that is to be reset.</param>
		/// <returns>A valid ResetPropertyChange object.</returns>
		public static ResetPropertyChange Create(string categoryId, string optionId, string propertyId)
		{
			// Index 0 targets the first selection of the option; display numbering does not affect
			// it.
			return Create(categoryId, optionId, 0, propertyId);
		}

		/// <summary>
		/// Creates a new change object that resets the property of the first selection of an option in the root of the product.
		/// </summary>
		/// <param name="optionId">The option Id of the object.</param>
		/// <param name="propertyId">The property that is to be reset.</param>
		/// <returns>A valid ResetPropertyChange object.</returns>
		public static ResetPropertyChange Create(string optionId, string propertyId)
		{
			// A null category means the option sits at the root of the product.
			return Create(null, optionId, 0, propertyId);
		}
	}
	#endregion

	#region SetPropertyChangeEx
	/// <summary>
	/// An object change that identifies the specific attribute, rule, or formula 
	/// that is to be set along with value.
	/// </summary>
	[DataContract]
	public class SetPropertyChangeEx : ConfigChange
	{
		#region INSTANCE PROPERTIES

		/// <summary>
		/// The abstract specifier type does the targeting, so the same change can address a
		/// property in one of three ways: static, by selection index, or by record id. Every
		/// specifier subtype must be resolvable by the serializer, or this member fails to
		/// deserialize.
		/// </summary>
		[DataMember(IsRequired = true)]
		public PropertyOriginSpecifierBase Specifier { get; set; }

		/// <summary> The attribute, formula, or rule Id. May not be null. </summary>
		[DataMember(IsRequired=true)]
		public string PropertyId { get; set; }

		/// <summary>
		/// Declared as object, so the serializer writes the runtime type into the message; any
		/// value type sent here must be known to the data contract serializer at both ends.
		/// </summary>
		[DataMember]
		public object Value { get; set; }

		#endregion

		#region HELPER STATIC UTILITY FUNCTIONS

		/// <summary>
		/// Targets a property that belongs to a category rather than to an option selection, so no
		/// option id or selection index is involved.
		/// </summary>
		public static SetPropertyChangeEx StaticProperty(string categoryId, string propertyId, object value)
		{
			return new SetPropertyChangeEx
			{
				Specifier = new StaticPropertySpecifier
				{
					CategoryId = categoryId
				},
				PropertyId = propertyId,
				Value = value
			};
		}

		/// <summary>
		/// The selection index is zero-based and counts independently of display order, as in
		/// SetPropertyChange.
		/// </summary>
		public static SetPropertyChangeEx BySelectionIndex(string categoryId, string optionId, int selectionIndex, string propertyId, object value)
		{
			return new SetPropertyChangeEx
			{
				Specifier = new SelectionIndexSpecifier
				{
					CategoryId = categoryId,
					OptionId = optionId,
					SelectionIndex = selectionIndex
				},
				PropertyId = propertyId,
				Value = value
			};
		}

		/// <summary>
		/// Addresses the property through a record id alone, with no category or option context.
		/// </summary>
		public static SetPropertyChangeEx ByRecordId(string recordId, string propertyId, object value)
		{
			return new SetPropertyChangeEx
			{
				Specifier = new RecordIdSpecifier
				{
					RecordId = recordId
				},
				PropertyId = propertyId,
				Value = value
			};
		}

		#endregion

	}
	#endregion

	#region SetSettingChange
	/// <summary>
	/// A configuration change object that allows for the manipulation of configuration settings
	/// such as changing the cost level.
	/// </summary>
	[DataContract]
	public class SetSettingChange : ConfigChange
	{
		/// <summary> The setting to change. </summary>
		[DataMember(IsRequired = true)]
		public ConfigSettingId Setting { get; set; }

		/// <summary>
		/// Sets Setting to what this Value should be.
		/// </summary>
		/// <remarks>
		/// If applying the change on the server and the setting is
		/// successfully changed, but the configuration is not recalculated,
		/// the Configuration.Setting value will be changed, but the Value
		/// here will retain what the setting should be.  When saving data to
		/// a database, the sessionConfiguration class uses the
		/// Configuration.Setting value and not the Value listed here.
		/// </remarks>
		[DataMember(IsRequired=true)]
		public object Value { get; set; }
	}
	#endregion

	#region RecalcConfig
	/// <summary>
	/// A configuration change object that is empty, designed to
	/// cause an interim Recalc of the configuration state during an
	/// execution of UpdateConfiguration.
	/// </summary>
	[DataContract]
	public class RecalcChange : ConfigChange
	{
	}
	#endregion

	#region SelectionChange
	/// <summary>
	/// A configuration change object that identifies an option selection that is to be
	/// added or removed from the configuration.
	/// </summary>
	[DataContract]
	public class SelectionChange : ConfigChange
	{
		/// <summary>
		/// The parent category of the selection. May be null if the selection is in the root of the product.
		/// </summary>
		[DataMember(IsRequired=false, EmitDefaultValue=false)]
		public string CategoryId { get; set; }

		/// <summary> The id of the selection that is to be added or removed. </summary>
		[DataMember(IsRequired=true)]
		public string OptionId { get; set; }

		/// <summary> The type of change to perform </summary>
		[DataMember(IsRequired=true)]
		public ObjectChangeType ChangeType { get; set; }

		/// <summary>
		/// The index is zero-based and only read for Remove; Add leaves it at 0.
		/// </summary>
		[DataMember(IsRequired=false)]
		public int SelectionIndex { get; set; }

		#region Change Constructor Helpers
		
		/// <summary> Adds a new configuration selection entry based on the supplied configuration Id. </summary>
		public static SelectionChange Add(string optionId, string categoryId=null)
		{
			// SelectionIndex is not set, so an Add always carries 0.
			return new SelectionChange { CategoryId = categoryId, OptionId = optionId, ChangeType = ObjectChangeType.Add };
		}

		/// <summary> Removes an existing entry from the specified selection list (root level of the object tree is returned). </summary>
		public static SelectionChange Remove(string optionId, int selectionIndex = 0, string categoryId=null)
		{
			// When defaults are used, the first selection of a root-level option is removed (index
			// 0, null category).
			return new SelectionChange { CategoryId = categoryId, OptionId = optionId, ChangeType = ObjectChangeType.Remove, SelectionIndex = selectionIndex };
		}

		#endregion
	}
	#endregion

	#region SetPropertyChange
	/// <summary>
	/// An object change that identifies the specific attribute, rule, or formula 
	/// that is to be set along with value.
	/// </summary>
	[DataContract]
	public class SetPropertyChange : ConfigChange
	{
		/// <summary>
		/// The parent category of the selection. May be null if the selection is in the root of the product.
		/// </summary>
		[DataMember(IsRequired=false)]
		public string CategoryId { get; set; }

		/// <summary> The parent option Id. May not be null. </summary>
		[DataMember(IsRequired=true)]
		public string OptionId { get; set; }

		/// <summary> The attribute, formula, or rule Id. May not be null. </summary>
		[DataMember(IsRequired=true)]
		public string PropertyId { get; set; }

		/// <summary> Allows for the update of a specific selection in a multi-selection option. This value is zero-based [DEFAULT=0]. </summary>
		[DataMember(IsRequired=false)]
		public int SelectionIndex { get; set; }

		/// <summary>
		/// Declared as object, so the concrete runtime type must be serializable by
		/// DataContractSerializer. Null is permitted because IsRequired is not set.
		/// </summary>
		[DataMember]
		public object Value { get; set; }

		/// <summary>
		/// Creates a new change object equivalent to calling SetProperty(categoryId, optionId, selectionIndex, value)
		/// on the Configuration object.
		/// </summary>
		/// <param name="categoryId">The category of the object.</param>
		/// <param name="optionId">The option Id of the object.</param>
		/// <param name="selectionIndex">The selection index (zero-based - independent of display index values)</param>
		/// <param name="propertyId">The property whose value is to be set.</param>
		/// <param name="value">The value in its external form.</param>
		/// <returns>A valid SetPropertyChange object.</returns>
		public static SetPropertyChange Create(string categoryId, string optionId, int selectionIndex, string propertyId, object value)
		{
			// Passing all five values through one helper keeps the shorter overloads consistent.
			return new SetPropertyChange { CategoryId=categoryId, OptionId=optionId, PropertyId=propertyId, SelectionIndex=selectionIndex, Value=value };
		}

		/// <summary>
		/// Creates a new change object equivalent to calling SetProperty(categoryId, optionId, value)
		/// on the Configuration object.
		/// </summary>
		/// <param name="categoryId">The category of the object.</param>
		/// <param name="optionId">The option Id of the object.</param>
		/// <param name="propertyId">The property whose value is to be set.</param>
		/// <param name="value">The value in its external form.</param>
		/// <returns>A valid SetPropertyChange object.</returns>
		public static SetPropertyChange Create(string categoryId, string optionId, string propertyId, object value)
		{
			// A selection index of 0 targets the first selection of the option.
			return Create(categoryId, optionId, 0, propertyId, value);
		}

		/// <summary>
		/// Creates a new change object equivalent to calling SetProperty(optionId, value)
		/// on the Configuration object.
		/// </summary>
		/// <param name="optionId">The option Id of the object.</param>
		/// <param name="propertyId">The property whose value is to be set.</param>
		/// <param name="value">The value in its external form.</param>
		/// <returns>A valid SetPropertyChange object.</returns>
		public static SetPropertyChange Create(string optionId, string propertyId, object value)
		{
			// A null category and index 0 mean the first selection of a root-level option.
			return Create(null, optionId, 0, propertyId, value);
		}
	}
	#endregion

	#region SetRawPropertyChange
	
	/// <summary>
	/// An object change that identifies the specific attribute, rule, or formula 
	/// that is to be set along with value.  This object can only be used with properties
	/// that use a fully qualified client id (such as items within deep tables).
	/// </summary>
	[DataContract]
	public class SetRawPropertyChange : ConfigChange
	{
		/// <summary> The fully-qualified client id string (which comes from the Lib component). </summary>
		[DataMember(IsRequired=true)]
		public string ClientId { get; set; }

		/// <summary>
		/// Declared as object and optional, the same as the other Set changes.
		/// </summary>
		[DataMember]
		public object Value { get; set; }

		/// <summary>
		/// Creates a new ConfigChange object based on the supplied parameters that is equivalent to calling SetRawProperty
		/// on the Configuration object.
		/// </summary>
		/// <param name="clientId">The client Id to lookup the object</param>
		/// <param name="value">The external value to be set.</param>
		/// <returns>A valid ConfigChange object based on the supplied arguments.</returns>
		public static SetRawPropertyChange Create(string clientId, object value)
		{
			// The client id is stored exactly as given, so it must already be fully qualified.
			return new SetRawPropertyChange { ClientId = clientId, Value = value };
		}
	}
	#endregion
}
