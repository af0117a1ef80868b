/*
 * Checks the licence rules that need no forms: when a user licence counts as expired, when a
 * checked-out licence has been held past its release time, and that licence files written with the
 * machine password read back only with it. As the calls show, IsExpired takes the current time,
 * the last run time and the version date, in that order.
 */
using System;
using System.IO;
using FenveRex.NetworkLicense.Classes;
using FenveRex.NetworkLicense.ExtentionFunctions;
using FenveRex.NetworkLicense.SerializableObjects;
using Xunit;

namespace Tests.NetworkLicense
{
    [Collection("006 licence")]
    public class LicenceRulesTests : LicenceHost
    {
        [Fact]
        public void IsExpiredDecidesAsItsRulesSay()
        {
            DateTime now = DateTime.Now;
            // This is the passing case: the last run was an hour ago and the version date is
            // thirty days ahead.
            Assert.False(NetworkLicenseExpirationManager.IsExpired(now, now.AddHours(-1), now.AddDays(30)));
            // version date past
            Assert.True(NetworkLicenseExpirationManager.IsExpired(now, now.AddHours(-1), now.AddDays(-1)));
            // last run more than a day ahead: the clock was turned back
            Assert.True(NetworkLicenseExpirationManager.IsExpired(now, now.AddDays(2), now.AddDays(30)));
            // more than a day since the last run
            Assert.True(NetworkLicenseExpirationManager.IsExpired(now, now.AddDays(-2), now.AddDays(30)));
            // time in the future
            Assert.True(NetworkLicenseExpirationManager.IsExpired(now.AddHours(1), now, now.AddDays(30)));
        }

        [Fact]
        public void MaxCheckoutTimePassesOnlyAfterTheReleaseTime()
        {
            // With a one-hour release time, 61 minutes since checkout has passed it and 59 has
            // not; the one-minute margin on each side keeps the test clear of the exact boundary.
            Assert.True(NetworkLicenseExpirationManager.IsMaxLicenseCheckoutTimePassed(DateTime.Now.AddMinutes(-61), TimeSpan.FromHours(1)));
            Assert.False(NetworkLicenseExpirationManager.IsMaxLicenseCheckoutTimePassed(DateTime.Now.AddMinutes(-59), TimeSpan.FromHours(1)));
        }

        [Fact]
        public void LicenceFilesOpenOnlyWithTheMachineBoundPassword()
        {
            var licence = new UserLicence { LicensePath = LicenceFile, ReleaseTimeMinutes = 42 };
            string pass = NetworkLicenseManager.GetMachinePassword();
            // The licence is written to Test.lic with the machine password, then read back with
            // the same password and the machine name.
            ApplicationData.SerializeLicence(licence, "Test.lic", pass);

            var back = (UserLicence)ApplicationData.DeserializeLicenseXml(typeof(UserLicence), "Test.lic", pass, Environment.MachineName);
            Assert.Equal(LicenceFile, back.LicensePath);
            Assert.Equal(42, back.ReleaseTimeMinutes);
            // The file's text does not hold the licence path in plain form.
            Assert.DoesNotContain(LicenceFile, File.ReadAllText(ApplicationData.GetFileName("Test.lic", false)));

            // Reading the same file with another password throws, and any exception type is
            // accepted.
            Assert.ThrowsAny<Exception>(() => ApplicationData.DeserializeLicenceFromPath(typeof(UserLicence),
                ApplicationData.GetFileName("Test.lic", false), "wrong password"));
        }
    }
}
