/*
 * Drives the network-licence commands through their forms and checks what they refuse, which
 * messages they show and what they keep on disk. Each test runs a command by name with Run, fills
 * its form with Find and Click inside the callback, then reads the messages and the saved licence
 * settings. SetLocation is the common first step that points the commands at the shared licence
 * folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using FenveRex.NetworkLicense.Classes;
using FenveRex.NetworkLicense.ExtentionFunctions;
using Xunit;

namespace Tests.NetworkLicense
{
    /// <summary>
    /// Sharing this xUnit collection with the licence rules tests keeps the two classes from
    /// running in parallel, since they use the same licence files and settings.
    /// </summary>
    [Collection("006 licence")]
    public class LicenceCommandsTests : LicenceHost
    {
        private void SetLocation(string folder)
        {
            // Types the folder into the location form and confirms it, leaving any messages for
            // the caller to check.
            Run("LicenseFileLocation", f => { Find<TextBox>(f, "textBoxLocation").Text = folder; Click(f, "buttonOK"); });
        }

        [Fact]
        public void LicenceServerCommandsRefuseAndSayWhy()
        {
            // With no licence server set, checkout is cancelled with a single message pointing to
            // the server command.
            Assert.Equal(Result.Cancelled, Run("CheckOutLicence"));
            Assert.Equal(new[] { "messageRunSetNetworkLicenseServer" }, Messages);

            string status = null;
            // The address is a local one where no server listens; after OK the status label
            // reports the failed connection, and Cancel closes the form.
            Run("SetNetworkLicenceServer", f =>
            {
                Find<TextBox>(f, "textBoxAddress").Text = "http://localhost:8080/";
                Click(f, "buttonOK");
                status = Find<Label>(f, "labelStatus").Text;
                Click(f, "buttonCancel");
            });
            Assert.Equal("The licence server does not answer.", status);
            // After the failed connection check, checkout still refuses with the same message.
            Run("CheckOutLicence");
            Assert.Equal(new[] { "messageRunSetNetworkLicenseServer" }, Messages);
        }

        [Fact]
        public void TheLicenceServerAddressIsKeptInTheUsersSettingsForTheNextRun()
        {
            Run("SetNetworkLicenceServer", f =>
            {
                Find<TextBox>(f, "textBoxAddress").Text = "http://localhost:8080/";
                Click(f, "buttonOK");
                Click(f, "buttonCancel");
            });
            // Opens the server form again only to read the address it shows, then cancels.
            Func<string> shown = () =>
            {
                string address = null;
                Run("SetNetworkLicenceServer", f => { address = Find<TextBox>(f, "textBoxAddress").Text; Click(f, "buttonCancel"); });
                return address;
            };
            // Another user's settings hold no address; this user's next run has it.
            string mine = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // Restoring the variable before the second read matters, because the saved address is
            // only found under the original folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(mine, "other")).FullName);
            string other = shown();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", mine);

            Assert.Equal(string.Empty, other);
            Assert.Equal("http://localhost:8080/", shown());
        }

        [Fact]
        public void LicenceLocationIsSavedReadBackAndJudged()
        {
            SetLocation(Share);
            Assert.Contains("messageCantFindLicenceFile", Assert.Single(Messages));
            // The location is stored in LicenceLocation.xml and read back by the location manager;
            // the user licence also points at the licence file inside that share.
            Assert.Equal(Share, ApplicationData.DeserializeXml(typeof(string), "LicenceLocation.xml"));
            Assert.Equal(Share, new NetworkLicenseLocationManager().GetNetworkLicenceLocation());
            Assert.Equal(LicenceFile, NetworkLicenseManager.OpenUserLicense().LicensePath);

            // An empty licence file in the share is enough for the location to be accepted without
            // a message.
            File.WriteAllText(LicenceFile, "");
            SetLocation(Share);
            Assert.Empty(Messages);

            // A folder that does not exist gives the location message instead of the licence-file
            // one.
            SetLocation(Path.Combine(Share, "missing"));
            Assert.Contains("messageCantFindLocation", Assert.Single(Messages));
        }

        [Fact]
        public void ReleaseTimeIsSet()
        {
            Run("LicenseReleaseTime", f =>
            {
                // One hour and thirty minutes are saved as 60 + 30 = 90 minutes.
                Find<NumericUpDown>(f, "numericHours").Value = 1;
                Find<NumericUpDown>(f, "numericMinutes").Value = 30;
                Click(f, "buttonOK");
            });
            Assert.Equal(90, NetworkLicenseManager.OpenUserLicense().ReleaseTimeMinutes);

            // No release time at all is refused and nothing is kept.
            Run("LicenseReleaseTime", f =>
            {
                // Zero hours and zero minutes make zero minutes; OK shows the too-short message,
                // and Cancel is then used to close the form.
                Find<NumericUpDown>(f, "numericHours").Value = 0;
                Find<NumericUpDown>(f, "numericMinutes").Value = 0;
                Click(f, "buttonOK");
                Click(f, "buttonCancel");
            });
            Assert.Equal(new[] { "messageReleaseTimeTooShort" }, Messages);
            Assert.Equal(90, NetworkLicenseManager.OpenUserLicense().ReleaseTimeMinutes);
        }

        [Fact]
        public void GetLicenseRefusesAndSaysWhy()
        {
            // Without a licence location, GetLicense is cancelled before anything else is checked.
            Assert.Equal(Result.Cancelled, Run("GetLicense"));
            Assert.Equal(new[] { "messageLicenceLocationNotSet" }, Messages);

            SetLocation(Share);
            Run("GetLicense");
            Assert.Contains("messageCantFindLicenceFile", Assert.Single(Messages));

            // A licence file alone gives no licence: an expired user licence (last run two days ago) is refused
            // before the licence server is asked (the version's date, its assembly's, has passed as well).
            File.WriteAllText(LicenceFile, "");
            var user = NetworkLicenseManager.OpenUserLicense();
            user.LastRunTime = DateTime.Now.AddDays(-2);
            NetworkLicenseManager.SaveUserLicense(user);
            Run("GetLicense");
            Assert.Equal(new[] { "messageLicenceExpired" }, Messages);
            // After the refusal the licence file is not left locked.
            Assert.False(NetworkLicenseManager.IsFileLocked(LicenceFile));
        }

        [Fact]
        public void ReleaseLicenseWithNoneHeldSaysSo()
        {
            // With no licence checked out, release is cancelled and says there is nothing to
            // release.
            Assert.Equal(Result.Cancelled, Run("ReleaseLicense"));
            Assert.Equal(new[] { "messageNoLicenceToRelease" }, Messages);
        }

        [Fact]
        public void CheckForFreeLicenseReportsTheLicenceFile()
        {
            SetLocation(Share);
            Run("CheckForFreeLicense");
            Assert.Contains("messageCantFindLicenceFile", Assert.Single(Messages));

            File.WriteAllText(LicenceFile, "");
            Run("CheckForFreeLicense");
            // With an empty licence file present, the command reports the count of free licences.
            Assert.Equal(new[] { "messageFreeLicenceCount" }, Messages);

            // Another user holds the licence file.
            using (new FileStream(LicenceFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Run("CheckForFreeLicense");
            // FileShare.None kept the command from opening the file while the stream was held, so
            // it reported the file as in use.
            Assert.Equal(new[] { "messageLicenceFileIsBeingUsed" }, Messages);
        }
    }
}
