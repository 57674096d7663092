/*
 * Base request for running a query that carries the wanted result format, defaulting to JSON.
 * KnownType lets the serializer accept the ConfigDbExecuteQueryParameters subtype wherever this
 * type is declared.
 */
using System.Runtime.Serialization;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    [DataContract]
    [KnownType(typeof(ConfigDbExecuteQueryParameters))]
    public class ExecuteQueryParameters : ParametersBase
    {
        public ExecuteQueryParameters() : this(ResultFormat.Json)
        {
        }
        public ExecuteQueryParameters(ResultFormat resultFormat = ResultFormat.Json)
        {
            this.ResultFormat = resultFormat;
        }

        [DataMember]
        public ResultFormat ResultFormat { get; set; }
    }
}
