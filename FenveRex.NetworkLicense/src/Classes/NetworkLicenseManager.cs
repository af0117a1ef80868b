using System;
using System.IO;
using System.Net.NetworkInformation;
using FenveRex.NetworkLicense.ExtentionFunctions;
using FenveRex.NetworkLicense.SerializableObjects;
using FenveRex.NetworkLicense.Classes.Util;

namespace FenveRex.NetworkLicense.Classes
{
    /// <summary>
    /// Keeps the user license in the application data folder and looks at license files
    /// </summary>
    public class NetworkLicenseManager
    {
        const string xmlFileNameUserLicence = "UserLicence.xml";

        /// <summary>
        /// The saved user license, or null when none is saved
        /// </summary>
        public static UserLicence OpenUserLicense()
        {
            return ApplicationData.DeserializeLicenseXml(typeof(UserLicence), xmlFileNameUserLicence,
                GetMachinePassword(), Environment.MachineName) as UserLicence;
        }

        /// <summary>
        /// Saves the user license, encrypted with the machine-bound password
        /// </summary>
        public static void SaveUserLicense(UserLicence userLicense)
        {
            ApplicationData.SerializeLicence(userLicense, xmlFileNameUserLicence, GetMachinePassword());
        }

        /// <summary>
        /// True when another user or process holds the file open
        /// </summary>
        public static bool IsFileLocked(string path)
        {
            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        /// <summary>
        /// The machine-bound password: the computer name and the first active MAC address
        /// </summary>
        public static string GetMachinePassword()
        {
            string mac = string.Empty;
            try
            {
                var macs = NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Up);
                if (macs.Count > 0)
                    mac = macs[0];
            }
            catch { }
            return Environment.MachineName + mac;
        }
    }
}
