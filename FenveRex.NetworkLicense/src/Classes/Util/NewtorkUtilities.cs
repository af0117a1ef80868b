using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace FenveRex.NetworkLicense.Classes.Util
{
    /// <summary>
    /// Network helpers for the network license
    /// </summary>
    public class NewtorkUtilities
    {
        /// <summary>
        /// True when a network connection is available
        /// </summary>
        public static bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// MAC addresses of this machine's network interfaces (loopback aside) that are in the given state
        /// </summary>
        public static List<string> GetAllLocalMACs(OperationalStatus status)
        {
            var macs = new List<string>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback || ni.OperationalStatus != status)
                    continue;
                string mac = ni.GetPhysicalAddress().ToString();
                if (!string.IsNullOrEmpty(mac))
                    macs.Add(mac);
            }
            return macs;
        }
    }
}
