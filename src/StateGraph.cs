/*
 * Defines the wire shape of a configuration state graph: a root graph with system values, context
 * pairs, rule states, categories and a hierarchy of nested configurations. Categories hold props,
 * prop definitions, selections and options, and a selection can embed a whole child graph, so the
 * structure nests to any depth. Most element kinds come as a base class, a Min subclass with no
 * members of its own and a full subclass with extra fields. KnownType on each base lets base-typed
 * arrays and fields carry either subclass through serialization. Members marked EmitDefaultValue =
 * false are left out when null, zero or false, and readers then see the default.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    [DataContract]
    public class DiagnosticData
    {
        /// <summary>
        /// Typed as the full rule class rather than the base, so each entry can carry flags,
        /// messages and tracked changes; the array is omitted when null.
        /// </summary>
        [DataMember(Name = "rulesExecuted", EmitDefaultValue = false)]
        public StateGraphRule[] RulesExecuted;
    }

    /// <summary>
    /// Root graph type whose fields are typed as base classes. The KnownType list names the two
    /// graph subclasses that may stand in for it, which also lets a selection's ChildConfig hold
    /// either form.
    /// </summary>
    [DataContract]
    [KnownType(typeof(MinConfigurationStateGraph))]
    [KnownType(typeof(ConfigurationStateGraph))]
    public class ConfigurationStateGraphBase
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string Id;

        [DataMember(Name = "parentId", EmitDefaultValue = false)]
        public string ParentId;

        /// <summary>
        /// This is a string here, not the StateGraphType enum used on the request parameters, and
        /// without EmitDefaultValue = false a null value is still written.
        /// </summary>
        [DataMember(Name = "graphType")]
        public string GraphType;

        [DataMember(Name = "sys", EmitDefaultValue = false)]
        public StateGraphSys Sys;

        /// <summary>
        /// Context entries are an array of string id/value pairs, omitted when null.
        /// </summary>
        [DataMember(Name = "context", EmitDefaultValue = false)]
        public StateGraphContextProperty[] ContextProperties;

        /// <summary>
        /// The element type is the rule base, so one array can mix minimal and full rules;
        /// Categories follows the same pattern.
        /// </summary>
        [DataMember(Name = "rules", EmitDefaultValue = false)]
        public StateGraphRuleBase[] Rules;

        [DataMember(Name = "categories", EmitDefaultValue = false)]
        public StateGraphCategoryBase[] Categories;

        /// <summary>
        /// Tree of this configuration and its nested configurations, held apart from the
        /// ChildConfig graphs embedded in selections.
        /// </summary>
        [DataMember(Name = "hierarchy", EmitDefaultValue = false)]
        public StateGraphHierarchy ConfigHierarchy;
    }

    /// <summary>
    /// Adds no members; the runtime type alone marks the graph as the minimal form, and the
    /// serializer records that type so a reader can restore it.
    /// </summary>
    [DataContract]
    public sealed class MinConfigurationStateGraph : ConfigurationStateGraphBase
    {

    }

    [DataContract]
    public sealed class ConfigurationStateGraph : ConfigurationStateGraphBase
    {
    }

    /// <summary>
    /// Flat block of header, user, model, publish-set, date and status values for the
    /// configuration. No member sets EmitDefaultValue to false, so every field is written,
    /// including nulls and zero numbers.
    /// </summary>
    [DataContract]
    public sealed class StateGraphSys
    {
        [DataMember(Name = "hostSystem")]
        public string HostSystem;

        [DataMember(Name = "headerId")]
        public string HeaderId;

        [DataMember(Name = "headerType")]
        public string HeaderType;

        [DataMember(Name = "autoConfigHeaderType")]
        public string AutoConfigHeaderType;

        [DataMember(Name = "userId")]
        public string UserId;

        [DataMember(Name = "userCulture")]
        public string UserCulture;

        [DataMember(Name = "userLanguage")]
        public string UserLanguage;

        [DataMember(Name = "portalUserId")]
        public string PortalUserId;

        [DataMember(Name = "portalCompanyId")]
        public string PortalCompanyId;

        [DataMember(Name = "orgName")]
        public string OrgName;

        [DataMember(Name = "seriesId")]
        public string SeriesId;

        [DataMember(Name = "seriesDesc")]
        public string SeriesDesc;

        [DataMember(Name = "modelId")]
        public string ModelId;

        [DataMember(Name = "modelDesc")]
        public string ModelDesc;

        [DataMember(Name = "nomenclature")]
        public string Nomenclature;

        [DataMember(Name = "publishSetName")]
        public string PublishSetName;

        /// <summary>
        /// Value types such as this Guid, the ints, the decimal and the DateTimes cannot be null,
        /// so an unset field is sent as its type's default rather than left out.
        /// </summary>
        [DataMember(Name = "publishSetGuid")]
        public Guid PublishSetGuid;

        [DataMember(Name = "publishSetId")]
        public int PublishSetId;

        [DataMember(Name = "totalPrice")]
        public decimal TotalPrice;

        [DataMember(Name = "configNo")]
        public int ConfigNo;

        [DataMember(Name = "newConfigNo")]
        public int NewConfigNo;

        [DataMember(Name = "nestedConfigNo")]
        public string NestedConfigNo;

        /// <summary>
        /// A DateTime field that is never assigned is written as DateTime.MinValue.
        /// </summary>
        [DataMember(Name = "configCreatedOn")]
        public DateTime ConfigCreatedOn;

        [DataMember(Name = "configModifiedOn")]
        public DateTime ConfigModifiedOn;

        [DataMember(Name = "configUpdatedOn")]
        public DateTime ConfigUpdatedOn;

        [DataMember(Name = "configEffectiveOn")]
        public DateTime ConfigEffectiveOn;

        [DataMember(Name = "configRevision")]
        public int ConfigRevision;

        [DataMember(Name = "documentRevision")]
        public int DocumentRevision;

        [DataMember(Name = "hasErrors")]
        public bool HasErrors;

        [DataMember(Name = "renlerioUrl")]
        public string RenlerioUrl;

        [DataMember(Name = "hostSystemUrl")]
        public string HostSystemUrl;

        [DataMember(Name = "configPriceListId")]
        public int ConfigPriceListId;

        [DataMember(Name = "isDraft")]
        public bool IsDraft;

        [DataMember(Name = "isChildConfig")]
        public bool IsChildConfig;

        [DataMember(Name = "isUserInteractive")]
        public bool IsUserInteractive;

        [DataMember(Name = "environmentName")]
        public string EnvironmentName;

        [DataMember(Name = "parentCategoryId")]
        public string ParentCategoryId;

        [DataMember(Name = "parentOptionId")]
        public string ParentOptionId;

        [DataMember(Name = "modelVariantId")]
        public string ModelVariantId;

        [DataMember(Name = "modelVariantDesc")]
        public string ModelVariantDesc;

        [DataMember(Name = "isBaseModel")]
        public bool IsBaseModel;

        /// <summary>
        /// EmitDefaultValue = true is the attribute's default, so this field and Currency behave
        /// like the other members.
        /// </summary>
        [DataMember(Name = "configDepth", EmitDefaultValue = true)]
        public int ConfigDepth;

        [DataMember(Name = "currency", EmitDefaultValue = true)]
        public string Currency;

        [DataMember(Name = "lockState")]
        public int LockState;
    }

    [DataContract]
    [DebuggerDisplay("{Id}: {Value}")]
    public sealed class StateGraphContextProperty
    {
        [DataMember(Name = "id")]
        public string Id;

        [DataMember(Name = "value")]
        public string Value;
    }

    [DataContract]
    [DebuggerDisplay("{Id} ({Type}): {State}")]
    [KnownType(typeof(MinStateGraphRule))]
    [KnownType(typeof(StateGraphRule))]
    public class StateGraphRuleBase
    {
        [DataMember(Name = "id")]
        public string Id;

        [DataMember(Name = "type")]
        public string Type;

        /// <summary>
        /// State is a non-nullable bool and is always written, so both false and true appear on the
        /// wire.
        /// </summary>
        [DataMember(Name = "state")]
        public bool State;
    }

    [DataContract]
    [DebuggerDisplay("{Id} ({Type}): {State}")]
    public sealed class MinStateGraphRule : StateGraphRuleBase
    {

    }

    /// <summary>
    /// Full rule form. Every extra field is optional on the wire, so a full rule with a false flag
    /// and null text and changes serializes the same fields as a minimal rule.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("Id:{Id}, Type:{Type}, IsRuleFlag:{IsRuleFlag}, State: {State}")]
    public class StateGraphRule : StateGraphRuleBase
    {
        [DataMember(Name = "isRuleFlag", EmitDefaultValue = false)]
        public bool IsRuleFlag;

        [DataMember(Name = "behavior", EmitDefaultValue = false)]
        public string Behavior;

        [DataMember(Name = "message", EmitDefaultValue = false)]
        public string Message;

        /// <summary>
        /// Changes attached to this rule, one StateGraphConfigChange each; the array is omitted
        /// when null, but an empty array is still written.
        /// </summary>
        [DataMember(Name = "trackedChanges", EmitDefaultValue = false)]
        public StateGraphConfigChange[] TrackedChanges;
    }

    /// <summary>
    /// Definition of a property, with its data type, label, ordering number and source; all six
    /// base fields are written even when null or zero.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{Id}")]
    [KnownType(typeof(MinStateGraphPropDefn))]
    [KnownType(typeof(StateGraphPropDefn))]
    public class StateGraphPropDefnBase
    {
        [DataMember(Name = "id")]
        public string Id;

        [DataMember(Name = "clientId")]
        public string ClientId;

        [DataMember(Name = "dataType")]
        public string DataType;

        [DataMember(Name = "label")]
        public string Label;

        [DataMember(Name = "seqNo")]
        public int SeqNo;

        [DataMember(Name = "source")]
        public string Source;
    }

    [DataContract]
    [DebuggerDisplay("{Id}")]
    public sealed class MinStateGraphPropDefn : StateGraphPropDefnBase
    {
    }

    [DataContract]
    [DebuggerDisplay("{Id}")]
    public sealed class StateGraphPropDefn : StateGraphPropDefnBase
    {
        /// <summary>
        /// Every flag here is omitted when false, so a reader must treat a missing flag as false.
        /// </summary>
        [DataMember(Name = "isRequired", EmitDefaultValue = false)]
        public bool IsRequired;

        [DataMember(Name = "isHidden", EmitDefaultValue = false)]
        public bool IsHidden;

        [DataMember(Name = "isEditable", EmitDefaultValue = false)]
        public bool IsEditable;

        [DataMember(Name = "isNullable", EmitDefaultValue = false)]
        public bool IsNullable;

        [DataMember(Name = "isStatic", EmitDefaultValue = false)]
        public bool IsStatic;
    }

    [DataContract]
    [DebuggerDisplay("{Id} ({ClientId}) - {Value}")]
    [KnownType(typeof(MinStateGraphProp))]
    [KnownType(typeof(StateGraphProp))]
    public class StateGraphPropBase
    {
        [DataMember(Name = "id")]
        public string Id;

        [DataMember(Name = "clientId")]
        public string ClientId;

        [DataMember(Name = "propClientId")]
        public string PropClientId;

        /// <summary>
        /// Declared as object, so the runtime value must be a type the serializer can resolve, such
        /// as a string or number; FormattedValue carries a display string alongside it.
        /// </summary>
        [DataMember(Name = "value")]
        public object Value;

        [DataMember(Name = "formattedValue")]
        public string FormattedValue;

        /// <summary>
        /// Min and Max are omitted when 0, so a payload cannot tell a bound of zero apart from no
        /// bound.
        /// </summary>
        [DataMember(Name = "min", EmitDefaultValue = false)]
        public double Min;

        [DataMember(Name = "max", EmitDefaultValue = false)]
        public double Max;
    }

    [DataContract]
    [DebuggerDisplay("{Id} ({ClientId}) - {Value}")]
    public sealed class MinStateGraphProp : StateGraphPropBase
    {
    }

    [DataContract]
    [DebuggerDisplay("{Id} ({ClientId}) - {Value}")]
    public sealed class StateGraphProp : StateGraphPropBase
    {
        /// <summary>
        /// Optional value list for a full prop; a null list is not sent at all.
        /// </summary>
        [DataMember(Name = "list", EmitDefaultValue = false)]
        public StateGraphList List;

        [DataMember(Name = "isErrorValue", EmitDefaultValue = false)]
        public bool IsErrorValue;

        [DataMember(Name = "isHidden", EmitDefaultValue = false)]
        public bool IsHidden;

        [DataMember(Name = "isReadOnly", EmitDefaultValue = false)]
        public bool IsReadOnly;

        [DataMember(Name = "isOverridable", EmitDefaultValue = false)]
        public bool IsOverridable;
    }

    /// <summary>
    /// RowCount is stored separately from Values, so it holds whatever the producer set and is not
    /// derived from the array length.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{Id}")]
    public sealed class StateGraphList
    {
        [DataMember(Name = "id")]
        public string Id;

        [DataMember(Name = "type")]
        public string Type;

        [DataMember(Name = "rowCount")]
        public int RowCount;

        [DataMember(Name = "values")]
        public string[] Values;
    }

    /// <summary>
    /// Category node. Props is always written, as null if unset, while PropDefns, Selections and
    /// Options are left out when null.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{Id} ({ClientId}) - {Desc}")]
    [KnownType(typeof(MinStateGraphCategory))]
    [KnownType(typeof(StateGraphCategory))]
    public class StateGraphCategoryBase
    {
        [DataMember(Name = "id")]
        public string Id;

        [DataMember(Name = "clientId")]
        public string ClientId;

        [DataMember(Name = "desc")]
        public string Desc;

        [DataMember(Name = "seqNo")]
        public int SeqNo;

        [DataMember(Name = "runtimeType")]
        public string RuntimeType;

        [DataMember(Name = "props")]
        public StateGraphPropBase[] Props;

        [DataMember(Name = "propDefns", EmitDefaultValue = false)]
        public StateGraphPropDefnBase[] PropDefns;

        [DataMember(Name = "selections", EmitDefaultValue = false)]
        public StateGraphSelectionBase[] Selections;

        [DataMember(Name = "options", EmitDefaultValue = false)]
        public StateGraphOptionBase[] Options;
    }

    [DataContract]
    [DebuggerDisplay("{Id} ({ClientId}) - {Desc}")]
    public sealed class MinStateGraphCategory : StateGraphCategoryBase
    {
    }

    /// <summary>
    /// The full category adds hierarchy and selection state. SuperCatId links to another category
    /// by id rather than by reference, and all of these fields are written even when they hold
    /// defaults.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{Id} ({ClientId}) - {Desc}")]
    public sealed class StateGraphCategory : StateGraphCategoryBase
    {
        [DataMember(Name = "superCatId")]
        public string SuperCatId;

        [DataMember(Name = "selMode")]
        public string SelMode;

        /// <summary>
        /// SelCount is an independent int and is not computed from the Selections array.
        /// </summary>
        [DataMember(Name = "selCount")]
        public int SelCount;

        [DataMember(Name = "displayState")]
        public string DisplayState;

        [DataMember(Name = "isExcluded")]
        public bool IsExcluded;

        [DataMember(Name = "isRequired")]
        public bool IsRequired;

        [DataMember(Name = "isError")]
        public bool IsError;

        [DataMember(Name = "isMetaCategory")]
        public bool IsMetaCategory;
    }

    /// <summary>
    /// ChildConfig holds a whole nested graph of either known graph type, so selections make the
    /// structure recursive. ChildConfig, ChildConfigEngineId and IsConfigurable are omitted when
    /// null or false.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{Id}")]
    [KnownType(typeof(MinStateGraphSelection))]
    [KnownType(typeof(StateGraphSelection))]
    public class StateGraphSelectionBase
    {
        [DataMember(Name = "id")]
        public string Id;

        [DataMember(Name = "clientId")]
        public string ClientId;

        [DataMember(Name = "recordId", EmitDefaultValue = false)]
        public string RecordId;

        [DataMember(Name = "desc", EmitDefaultValue = false)]
        public string Desc;

        [DataMember(Name = "seqNo")]
        public int SeqNo;

        [DataMember(Name = "props")]
        public StateGraphPropBase[] Props;

        [DataMember(Name = "isConfigurable", EmitDefaultValue = false)]
        public bool IsConfigurable;

        [DataMember(Name = "childConfigEngineId", EmitDefaultValue = false)]
        public string ChildConfigEngineId;

        [DataMember(Name = "childConfig", EmitDefaultValue = false)]
        public ConfigurationStateGraphBase ChildConfig;
    }

    [DataContract]
    [DebuggerDisplay("{Id}")]
    public sealed class MinStateGraphSelection : StateGraphSelectionBase
    {
    }

    [DataContract]
    [DebuggerDisplay("{Id}")]
    public sealed class StateGraphSelection : StateGraphSelectionBase
    {
        /// <summary>
        /// InstanceId is always written, 0 included, unlike the optional description fields that
        /// follow.
        /// </summary>
        [DataMember(Name = "instanceId")]
        public int InstanceId;

        [DataMember(Name = "longDesc", EmitDefaultValue = false)]
        public string LongDesc;

        [DataMember(Name = "subCatId", EmitDefaultValue = false)]
        public string SubCatId;

        [DataMember(Name = "displayState")]
        public string DisplayState;

        [DataMember(Name = "isStandard", EmitDefaultValue = false)]
        public bool IsStandard;

        [DataMember(Name = "isExcluded")]
        public bool IsExcluded;

        [DataMember(Name = "isRequired")]
        public bool IsRequired;

        [DataMember(Name = "isError")]
        public bool IsError;
    }

    [DataContract]
    [DebuggerDisplay("{Id}")]
    [KnownType(typeof(MinStateGraphOption))]
    [KnownType(typeof(StateGraphOption))]
    public class StateGraphOptionBase
    {
        [DataMember(Name = "id")]
        public string Id;

        [DataMember(Name = "clientId")]
        public string ClientId;

        [DataMember(Name = "desc", EmitDefaultValue = false)]
        public string Desc;
    }

    [DataContract]
    [DebuggerDisplay("{Id}")]
    public sealed class MinStateGraphOption : StateGraphOptionBase
    {
    }

    /// <summary>
    /// The full option adds state flags that are all always written, so IsAllowed appears even when
    /// false, unlike the flags on props that are omitted when false.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{Id}")]
    public sealed class StateGraphOption : StateGraphOptionBase
    {
        [DataMember(Name = "longDesc", EmitDefaultValue = false)]
        public string LongDesc;

        [DataMember(Name = "subCatId", EmitDefaultValue = false)]
        public string SubCatId;

        [DataMember(Name = "isExcluded")]
        public bool IsExcluded;

        [DataMember(Name = "isRequired")]
        public bool IsRequired;

        [DataMember(Name = "isError")]
        public bool IsError;

        [DataMember(Name = "isAllowed")]
        public bool IsAllowed;
    }
    /// <summary>
    /// Root of the configuration tree: RootId plus a single top node whose ChildConfigs recurse to
    /// any depth.
    /// </summary>
    [DataContract]
    public sealed class StateGraphHierarchy
    {
        [DataMember(Name = "rootId")]
        public string RootId;

        [DataMember(Name = "config")]
        public StateGraphHierarchyNode Config;
    }
    [DataContract]
    public sealed class StateGraphHierarchyNode
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string Id;

        [DataMember(Name = "parentId", EmitDefaultValue = false)]
        public string ParentId;

        /// <summary>
        /// Exists is always written, while the id and link fields are omitted when null.
        /// </summary>
        [DataMember(Name = "exists")]
        public bool Exists;

        [DataMember(Name = "seriesId", EmitDefaultValue = false)]
        public string SeriesId;

        [DataMember(Name = "modelId", EmitDefaultValue = false)]
        public string ModelId;

        [DataMember(Name = "parentSelectionId", EmitDefaultValue = false)]
        public string ParentSelectionId;

        /// <summary>
        /// Nested nodes; a node whose array is null sends no childConfigs member.
        /// </summary>
        [DataMember(Name = "childConfigs", EmitDefaultValue = false)]
        public StateGraphHierarchyNode[] ChildConfigs;
    }

    /// <summary>
    /// Change record for a category, option or prop. The two enum fields are always written, even
    /// at their default member, while the string fields are omitted when null.
    /// </summary>
    [DataContract]
    [DebuggerDisplay("Category: {CatId}, Option: {OptId}, ChangeType: {ChangeType} ")]
    public sealed class StateGraphConfigChange
    {
        [DataMember(Name = "catId", EmitDefaultValue = false)]
        public string CatId;

        [DataMember(Name = "catClientId", EmitDefaultValue = false)]
        public string CatClientId;

        [DataMember(Name = "optId", EmitDefaultValue = false)]
        public string OptId;

        [DataMember(Name = "optClientId", EmitDefaultValue = false)]
        public string OptClientId;

        [DataMember(Name = "changeType", EmitDefaultValue = true)]
        public TrackedChangeType ChangeType;

        [DataMember(Name = "changeTarget", EmitDefaultValue = true)]
        public TrackedChangeTarget ChangeTarget;

        [DataMember(Name = "propId", EmitDefaultValue = false)]
        public string PropId;

        [DataMember(Name = "value", EmitDefaultValue = false)]
        public string Value;
    }
}
