/*
 * Request types for running SQL against the configuration database with named parameters.
 * QueryParameter is the base type. SqlQueryParameter carries an explicit value, while the
 * ParamValue subtypes carry only a name and no value of their own. ConfigDbExecuteQueryParameters
 * adds the SQL text, an optional timeout and credentials, and the parameter list, and inherits the
 * result format from ExecuteQueryParameters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Renlerio.MPC.Common;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    [DataContract]
    [KnownType(typeof(ParamValuePublishSetId))]
    [KnownType(typeof(ParamValueSeriesId))]
    [KnownType(typeof(ParamValueModelId))]
    [KnownType(typeof(ParamValueModelVariantId))]
    [KnownType(typeof(SqlQueryParameter))]
    public class QueryParameter
    {
        public QueryParameter() { }

        public QueryParameter(String name) { this.Name = name; }

        [DataMember]
        public String Name { get; set; }
    }

    [DataContract]
    public class SqlQueryParameter : QueryParameter
    {
        public SqlQueryParameter() { }

        public SqlQueryParameter(String name) : base(name) { }

        public SqlQueryParameter(String name, object value) : base(name)
        {
            this.Value = value;
        }

        /// <summary>
        /// Declared as object, so the value's runtime type decides what the serializer writes.
        /// </summary>
        [DataMember]
        public object Value { get; set; }
    }

    [DataContract]
    public class ParamValuePublishSetId : QueryParameter
    {
        public ParamValuePublishSetId() { }

        public ParamValuePublishSetId(String name) : base(name) { }
    }

    [DataContract]
    public class ParamValueSeriesId : QueryParameter
    {
        public ParamValueSeriesId() { }

        public ParamValueSeriesId(String name) : base(name) { }
    }

    [DataContract]
    public class ParamValueModelId : QueryParameter
    {
        public ParamValueModelId() { }

        public ParamValueModelId(String name) : base(name) { }
    }

    [DataContract]
    public class ParamValueModelVariantId : QueryParameter
    {
        public ParamValueModelVariantId() { }

        public ParamValueModelVariantId(String name) : base(name) { }
    }

    [DataContract]
    public class ConfigDbExecuteQueryParameters : ExecuteQueryParameters
    {
        /// <summary>
        /// Sets JSON results, leaving Sql null and Parameters as an empty list.
        /// </summary>
        public ConfigDbExecuteQueryParameters() : base(ResultFormat.Json) { }

        public ConfigDbExecuteQueryParameters(String sql, ResultFormat resultFormat = ResultFormat.Json) : base(resultFormat)
        {
            this.Sql = sql;
        }

        [DataMember]
        public String Sql { get; set; }

        /// <summary>
        /// EmitDefaultValue false leaves a 0 timeout and a null user name or password out of the
        /// message, so the receiver sees them as absent.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Int32 CommandTimeout { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public String UserName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public String Password { get; set; }

        /// <summary>
        /// The initializer gives constructed instances an empty list. DataContractSerializer
        /// creates instances without running initializers, so on the receiving side the value comes
        /// only from the message.
        /// </summary>
        [DataMember]
        public List<QueryParameter> Parameters { get; set; } = new List<QueryParameter>();
    }
}
