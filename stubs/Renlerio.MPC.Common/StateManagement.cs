// Stand-in for the platform's Renlerio.MPC.Common.StateManagement: the engine state of each WCF session.
using System.Collections.Generic;
using System.ServiceModel;

namespace Renlerio.MPC.Common.StateManagement
{
    public class CompatEngineGraph
    {
        public CompatEngine CompatEngine { get; set; }

        public bool IsConfigurationInProgress { get { return CompatEngine != null; } }
    }

    public class UserState
    {
        private static readonly Dictionary<string, UserState> states = new Dictionary<string, UserState>();

        public CompatEngineGraph CompatEngineGraph { get; private set; } = new CompatEngineGraph();

        /// <summary>The state of the current WCF session (one shared state outside a session); made when missing if create.</summary>
        public static UserState Get(bool create)
        {
            string sessionId = OperationContext.Current?.SessionId ?? string.Empty;
            lock (states)
            {
                UserState state;
                if (!states.TryGetValue(sessionId, out state) && create)
                    states.Add(sessionId, state = new UserState());
                return state;
            }
        }
    }
}
