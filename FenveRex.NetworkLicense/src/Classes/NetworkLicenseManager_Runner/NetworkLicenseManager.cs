using System;
using System.IO;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Products;
using FenveRex.NetworkLicense.SerializableObjects;
using UserLicenseStore = FenveRex.NetworkLicense.Classes.NetworkLicenseManager;

namespace FenveRex.NetworkLicense.Classes.NetworkLicenseManager_Runner
{
    /// <summary>
    /// Checks the network license out of the license file on the shared folder and releases it.
    /// While this machine holds the license, the license file stays open and unshared, so the others
    /// find it in use; the license is released on demand or after the release time without use.
    /// </summary>
    public class NetworkLicenseManager
    {
        private static readonly object sync = new object();
        private static FileStream checkedOutLicense;
        private static System.Timers.Timer releaseTimer;
        private static DateTime lastUse = DateTime.Now;

        /// <summary>
        /// True while this machine holds the license
        /// </summary>
        public static bool HasLicense
        {
            get { lock (sync) return checkedOutLicense != null; }
        }

        /// <summary>
        /// Marks the license as used now and restarts the release timer
        /// </summary>
        public static void ResetTimer()
        {
            UserLicence userLicense = UserLicenseStore.OpenUserLicense() ?? new UserLicence();
            lock (sync)
            {
                lastUse = DateTime.Now;
                if (releaseTimer == null)
                {
                    releaseTimer = new System.Timers.Timer { AutoReset = false };
                    releaseTimer.Elapsed += (s, e) => ReleaseIfIdle(TimeSpan.FromMinutes(releaseTimer.Interval / 60000.0));
                }
                releaseTimer.Stop();
                releaseTimer.Interval = Math.Max(1, userLicense.ReleaseTimeMinutes) * 60000.0;
                releaseTimer.Start();
            }
        }

        private static void ReleaseIfIdle(TimeSpan releaseTime)
        {
            if (NetworkLicenseExpirationManager.IsMaxLicenseCheckoutTimePassed(lastUse, releaseTime))
                ReleaseLicense(true, CurrentPackage.Package, CurrentComponent.Component, false, true);
        }

        /// <summary>
        /// Checks the license out of the license file; says why when it can't
        /// </summary>
        public static bool GetLicense(Package package, Component component)
        {
            if (HasLicense)
            {
                Show(Localization.GetString("messageLicenceAlreadyCheckedOut"), component);
                return true;
            }
            UserLicence userLicense = UserLicenseStore.OpenUserLicense() ?? UserLicence.CreateDefaultUserLicense();
            if (string.IsNullOrWhiteSpace(userLicense.LicensePath))
            {
                Show(Localization.GetString("messageLicenceLocationNotSet"), component);
                return false;
            }
            string message;
            if (!NetworkLicenseLocationManager.CheckLicensePath(userLicense.LicensePath, out message))
            {
                Show(message, component);
                return false;
            }
            // A user license that has expired is not given out again (the rule: NetworkLicenseExpirationManager.IsExpired).
            if (NetworkLicenseExpirationManager.IsExpired(DateTime.Now, userLicense.LastRunTime, VersionDate))
            {
                Show(Localization.GetString("messageLicenceExpired"), component);
                return false;
            }
            // The license that the file holds is only given out once the license server confirms it.
            bool confirmed = false;
            try
            {
                confirmed = Sp.Agent.SpAgent.Distributors.CanConnect(Sp.Agent.SpAgent.Configuration.DistributorBaseUri);
            }
            catch
            {
                confirmed = false;
            }
            if (!confirmed)
            {
                Show(Localization.GetString("messageRunSetNetworkLicenseServer"), component);
                return false;
            }
            lock (sync)
                checkedOutLicense = new FileStream(userLicense.LicensePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            userLicense.LastRunTime = DateTime.Now;
            UserLicenseStore.SaveUserLicense(userLicense);
            ResetTimer();
            Show(string.Format(Localization.GetString("messageLicenceCheckedOut"), Path.GetFileName(userLicense.LicensePath)), component);
            return true;
        }

        /// <summary>
        /// Releases the license this machine holds
        /// </summary>
        /// <param name="byTimer">True when the release time has passed without use</param>
        /// <param name="showMessage">Tell the user the outcome</param>
        /// <param name="saveUserLicense">Keep the release time in the user license</param>
        public static bool ReleaseLicense(bool byTimer, Package package, Component component, bool showMessage, bool saveUserLicense)
        {
            lock (sync)
            {
                if (checkedOutLicense == null)
                {
                    if (showMessage)
                        Show(Localization.GetString("messageNoLicenceToRelease"), component);
                    return false;
                }
                checkedOutLicense.Dispose();
                checkedOutLicense = null;
                if (releaseTimer != null)
                    releaseTimer.Stop();
            }
            if (saveUserLicense)
            {
                UserLicence userLicense = UserLicenseStore.OpenUserLicense() ?? UserLicence.CreateDefaultUserLicense();
                userLicense.LastRunTime = DateTime.Now;
                UserLicenseStore.SaveUserLicense(userLicense);
            }
            if (showMessage)
                Show(Localization.GetString(byTimer ? "messageLicenceReleasedAfterReleaseTime" : "messageLicenceReleased"), component);
            return true;
        }

        /// <summary>
        /// Looks whether the license in the license file is free
        /// </summary>
        /// <param name="freeCount">What was found: the number of free licenses or why there is none</param>
        public static bool CheckLicense(Package package, Component component, out string freeCount)
        {
            if (HasLicense)
            {
                freeCount = Localization.GetString("messageLicenceHeldByThisMachine");
                return true;
            }
            UserLicence userLicense = UserLicenseStore.OpenUserLicense() ?? UserLicence.CreateDefaultUserLicense();
            if (string.IsNullOrWhiteSpace(userLicense.LicensePath))
            {
                freeCount = Localization.GetString("messageLicenceLocationNotSet");
                return false;
            }
            string message;
            if (!NetworkLicenseLocationManager.CheckLicensePath(userLicense.LicensePath, out message))
            {
                freeCount = message;
                return false;
            }
            freeCount = string.Format(Localization.GetString("messageFreeLicenceCount"), 1);
            return true;
        }

        /// <summary>
        /// The date of this version: the date of its assembly
        /// </summary>
        private static DateTime VersionDate
        {
            get { return File.GetLastWriteTime(typeof(NetworkLicenseManager).Assembly.Location); }
        }

        private static void Show(string message, Component component)
        {
            MessageBox.Show(message, component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
