using System;

namespace FenveRex.NetworkLicense.SerializableObjects
{
    /// <summary>
    /// The user's side of the network license, kept in the application data folder
    /// (encrypted with the machine-bound password, see <see cref="Classes.NetworkLicenseManager"/>)
    /// </summary>
    public class UserLicence
    {
        /// <summary>
        /// Full path of the license file on the shared folder
        /// </summary>
        public string LicensePath = string.Empty;

        /// <summary>
        /// Idle time in minutes after which a checked out license is released
        /// </summary>
        public int ReleaseTimeMinutes = 60;

        /// <summary>
        /// Last time the license was checked out or released on this machine
        /// </summary>
        public DateTime LastRunTime = DateTime.MinValue;

        /// <summary>
        /// A new user license, pointing at (and saved with) the license location the package was installed with, if any
        /// </summary>
        public static UserLicence CreateDefaultUserLicense()
        {
            var userLicense = new UserLicence();
            string location = new Classes.NetworkLicenseLocationManager().GetNetworkLicenceLocation();
            if (!string.IsNullOrWhiteSpace(location))
                Classes.NetworkLicenseLocationManager.SetNetworkLicenceLocation(userLicense, location);
            return userLicense;
        }
    }
}
