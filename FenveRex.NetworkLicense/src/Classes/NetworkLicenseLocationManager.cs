/*
 * Finds, stores and validates the folder that holds the shared network license file. The location
 * is read first from a small XML file in application data and, if that is empty, from the
 * "LicenceLocation" install argument. Storing a location writes that XML file and points the saved
 * user license at a product-named .lic file inside the folder. The check methods test the
 * resulting path for an existing folder, an existing file, network availability and, in the string
 * overload, a file lock. They return a localized message for the first check that fails.
 */
using System;
using System.Linq;
using System.Text;
using Tallenex.Products;
using FenveRex.NetworkLicense.Classes.Util;
using Mui = Tallenex.Mui;

namespace FenveRex.NetworkLicense.Classes
{
    public class NetworkLicenseLocationManager
    {

       
        public NetworkLicenseLocationManager()
        {
          


        }

        /// <summary>
        /// Shared by the readers and the static setter, so whatever SetNetworkLicenceLocation
        /// writes is what GetNetworkLicenceLocation reads back.
        /// </summary>
        const string xmlFileNameLicenceLocation = "LicenceLocation.xml";


        /// <summary>
        /// Settings user LicenseLocation  <see cref="string"/> is  path to network license location
        /// </summary>
        public string GetNetworkLicenceLocation()
        {
            string licenseLocation = "";
            try
            {
                // A read failure is swallowed and leaves the empty string, which sends control to
                // the install-argument fallback below.
                licenseLocation=
                    ExtentionFunctions.ApplicationData.DeserializeXml(typeof(string), xmlFileNameLicenceLocation) as string;
            }
            catch (Exception exx)
            {

            }

            try
            {
                if (string.IsNullOrWhiteSpace(licenseLocation))
                {
                    var args = new InstallArgsParser(CurrentPackage.InstalledPackage);
                    // Any confirms that a matching parameter exists, so the following Find cannot
                    // return null before .Value is read; when several match, Find takes the first.
                    if (args.Parameters != null)
                        if (args.Parameters.Any(x => x != null && x.Key != null && x.Key == "LicenceLocation"))
                            licenseLocation = args.Parameters.Find(x => x != null && x.Key == "LicenceLocation").Value;
                }
            }
            catch
            {

            }
            return licenseLocation;
        }
        /// <summary>
        /// Performs the same lookup as GetNetworkLicenceLocation. A value taken from the install
        /// arguments is also persisted through SetNetworkLicenceLocation, so later reads find it in
        /// the XML file. A value already in the XML file is returned without being rewritten.
        /// </summary>
        public string SetDefaultNetworkLicenceLocation()
        {
            string licenseLocation = "";
            try
            {
                licenseLocation =
                    ExtentionFunctions.ApplicationData.DeserializeXml(typeof(string), xmlFileNameLicenceLocation) as string;
            }
            catch (Exception exx)
            {

            }
            try
            {
                if (string.IsNullOrWhiteSpace(licenseLocation))
                {
                    var args = new InstallArgsParser(CurrentPackage.InstalledPackage);
                    if (args.Parameters != null)
                        if (args.Parameters.Any(x => x != null && x.Key != null && x.Key == "LicenceLocation"))
                        {
                            licenseLocation = args.Parameters.Find(x => x != null && x.Key == "LicenceLocation").Value;
                            SetNetworkLicenceLocation(licenseLocation);
                        }
                }
            }
            catch
            {

            }
            return licenseLocation;
        }
        public string SetDefaultNetworkLicenceLocationNEW()
        {
            string licenseLocation = "";
            bool usingDistributor = false;
            try
            {
                // A null URI throws on OriginalString and is caught, leaving usingDistributor
                // false.
                var dUrl = SoftwarePotentialTools.Hellper.GetDistributorURI();
                if (!string.IsNullOrWhiteSpace(dUrl.OriginalString))
                {
                Uri uri;
                var result=Uri.TryCreate(dUrl.OriginalString, UriKind.Absolute,out uri);

                // Only an absolute http URI with an explicit non-default port counts as a
                // configured distributor: an http URI on port 8080 gives true, while an https URI
                // or an http URI on port 80 gives false.
                usingDistributor = result && uri.Scheme == Uri.UriSchemeHttp && !uri.IsDefaultPort;
                }

            }
            catch { }
            try
            {
                // Without such a distributor, the install argument is used as the distributor base
                // URI for Sp.Agent.
                if (! usingDistributor)
                {
                    var args = new InstallArgsParser(CurrentPackage.InstalledPackage);
                    if (args.Parameters != null)
                        if (args.Parameters.Any(x => x != null && x.Key != null && x.Key == "LicenceLocation"))
                        {
                            licenseLocation = args.Parameters.Find(x => x != null && x.Key == "LicenceLocation").Value;
                            // A value that is not an absolute URI throws here and is caught.
                            // licenseLocation was already assigned, so it is still returned, with
                            // the agent configuration left unchanged.
                            var uri = new Uri(licenseLocation);
                            Sp.Agent.SpAgent.Configuration.DistributorBaseUri = uri;
                        }
                }
            }
            catch
            {

            }
            return licenseLocation;
        }


        /// <summary>
        /// Settings value for  user LicenseLocation  <see cref="string"/> is  path to network license location
        /// </summary>
        public string SetNetworkLicenceLocation(string networkLicenceLocation)
        {


            string licenseLocation = "";

            try
            {
                // When no user license can be opened a default one is created, so a missing
                // license does not stop the location from being saved.
                var userLicense = NetworkLicenseManager.OpenUserLicense();

                if (userLicense == null) userLicense = SerializableObjects.UserLicence.CreateDefaultUserLicense();
                SetNetworkLicenceLocation(userLicense, networkLicenceLocation);
            }
            catch
            {

            }
      
            return licenseLocation;
        }

        /// <summary>
        /// Builds the license file name from the package definition name with spaces removed and
        /// .lic appended once, so "My Product" becomes MyProduct.lic inside networkLicenceLocation.
        /// </summary>
        public static void SetNetworkLicenceLocation(SerializableObjects.UserLicence userLicense, string networkLicenceLocation)
        {
            var prodName = CurrentPackage.Package.Definition.Name;
            prodName = prodName.Replace(" ", "").Trim();
            if (!prodName.EndsWith(".lic"))
                prodName += ".lic";



            userLicense.LicensePath = System.IO.Path.Combine(networkLicenceLocation, prodName);


            try
            {
                // The XML file stores the bare folder, not the file path. A failure here is
                // ignored, and the user license is still saved below.
                ExtentionFunctions.ApplicationData.SerializeXml(networkLicenceLocation, xmlFileNameLicenceLocation);
            }
            catch (Exception exx)
            {


            }


            NetworkLicenseManager.SaveUserLicense(userLicense);
        }
        /// <summary>
        /// Returns true only when both the folder and the file exist; a null userLicense gives
        /// false with an empty message.
        /// </summary>
        public static bool CheckLicensePath(SerializableObjects.UserLicence userLicense, out string message)
        {
            message = "";
            if (userLicense != null)
            {
                var lf = System.IO.Path.GetFileName(userLicense.LicensePath);
                var ll = System.IO.Path.GetDirectoryName(userLicense.LicensePath);

                if (System.IO.Directory.Exists(ll))
                {
                    if (System.IO.File.Exists(userLicense.LicensePath))
                    {
                        return true;
                    }
                    else
                    {
                        message = string.Format(Mui.Localization.GetString("messageCantFindLicenceFile"), lf, ll);
                        message += "\n" + Mui.Localization.GetString("messageMakeSureValidLicenseFileExist");

                        return false;
                    }
                }
                else
                {
                    // A missing folder is reported as no network when the network is down, and
                    // otherwise as a missing location; this overload never checks the network when
                    // the folder exists.
                    if (!Util.NewtorkUtilities.IsNetworkAvailable())
                    {
                        message = Mui.Localization.GetString("messageNoNetwork");

                        return false;
                    }


                    message = string.Format(Mui.Localization.GetString("messageCantFindLocation"), ll);
                    message += "\n" + Mui.Localization.GetString("messageMakeSureValidLicenseFileExist");

                    return false;

                }



            }
            return false;
        }
        /// <summary>
        /// Unlike the overload taking a license, a null or empty path returns true with an empty
        /// message. An existing file must also pass a network check and a lock check before true is
        /// returned.
        /// </summary>
        public static bool CheckLicensePath(string  licensePath, out string message)
        {
            message = "";
            if (!string.IsNullOrEmpty(licensePath))
            {
                var lf = System.IO.Path.GetFileName(licensePath);
                var ll = System.IO.Path.GetDirectoryName(licensePath);

                if (System.IO.Directory.Exists(ll))
                {
                    if (System.IO.File.Exists(licensePath))
                    {
                        // The network is tested before the lock, so with no network the lock
                        // message is never produced.
                        if (!Util.NewtorkUtilities.IsNetworkAvailable())
                        {
                            message = Mui.Localization.GetString("messageNoNetwork");

                            return false;
                        }

                        // A license file that is currently locked fails with a message naming just
                        // the file.
                        if (NetworkLicenseManager.IsFileLocked(licensePath))
                        {

                            message = string.Format(Mui.Localization.GetString("messageLicenceFileIsBeingUsed"), System.IO.Path.GetFileName(licensePath));

                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        message = string.Format(Mui.Localization.GetString("messageCantFindLicenceFile"), lf, ll);
                        message += "\n" + Mui.Localization.GetString("messageMakeSureValidLicenseFileExist");

                        return false;
                    }
                }
                else
                {
                    if (!Util.NewtorkUtilities.IsNetworkAvailable())
                    {
                        message = Mui.Localization.GetString("messageNoNetwork");

                        return false;
                    }


                    message = string.Format(Mui.Localization.GetString("messageCantFindLocation"), ll);
                    message += "\n" + Mui.Localization.GetString("messageMakeSureValidLicenseFileExist");

                    return false;

                }



            }
            return true;
        }

    }
}
