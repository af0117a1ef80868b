// Stand-in for the licence server (distributor) commands of Sp.Agent (not shipped).
// The licence server can't be had: the stand-in always refuses.
using System;

namespace Sp.Agent.Distributor
{
    public class DistributorCommands
    {
        /// <summary>Whether the licence server at the address answers: this stand-in always refuses.</summary>
        public bool CanConnect(Uri distributorBaseUri)
        {
            return false;
        }
    }
}
