// Stand-in for SoftwarePotentialTools.Hellper, the licence server client helpers (not shipped).
using System;
using Sp.Agent;

namespace SoftwarePotentialTools
{
    public static class Hellper
    {
        /// <summary>The licence server (distributor) address that is set, or null.</summary>
        public static Uri GetDistributorURI()
        {
            return SpAgent.Configuration.DistributorBaseUri;
        }
    }
}
