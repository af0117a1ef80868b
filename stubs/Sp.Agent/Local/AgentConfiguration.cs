// Stand-in for the local configuration of Sp.Agent, the licence server client (not shipped).
using System;

namespace Sp.Agent.Local
{
    public class AgentConfiguration
    {
        /// <summary>The address of the licence server (distributor); none until one is set.</summary>
        public Uri DistributorBaseUri { get; set; }
    }
}
