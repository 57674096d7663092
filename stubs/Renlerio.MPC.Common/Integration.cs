// Stand-in for the platform's integration contracts (the connector interface, MSAx and NetSuite results).
using System;
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.Integration
{
    public interface IWebIntegratorConnect
    {
    }
}

namespace Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts
{
    [Flags]
    public enum SaveProcessFlags
    {
        None = 0,
    }

    [DataContract]
    public class ExpAxProcessedRecordResult
    {
        [DataMember]
        public int LineItemId { get; set; }

        [DataMember]
        public bool Success { get; set; }
    }
}

namespace Renlerio.MPC.Common.Integration.NetSuite.Service.DataContracts
{
    [DataContract]
    public class ExpNetSuiteResult
    {
        [DataMember]
        public string JobId { get; set; }

        [DataMember]
        public int LineItemId { get; set; }

        [DataMember]
        public string WorkOrderId { get; set; }

        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
