// Stand-in for Sp.Agent.SpAgent, the licence server (distributor) client (not shipped).
// The licence server can't be had: this stand-in never reaches one and always refuses.
using Sp.Agent.Distributor;
using Sp.Agent.Local;

namespace Sp.Agent
{
    public static class SpAgent
    {
        private static readonly DistributorCommands distributors = new DistributorCommands();
        private static readonly AgentConfiguration configuration = new AgentConfiguration();

        /// <summary>Talks to the licence server (distributor).</summary>
        public static DistributorCommands Distributors
        {
            get { return distributors; }
        }

        /// <summary>Where the licence server is.</summary>
        public static AgentConfiguration Configuration
        {
            get { return configuration; }
        }
    }
}
