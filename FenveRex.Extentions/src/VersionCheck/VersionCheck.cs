/*
 * Builds the caption for the update command and decides whether a newer build of a package exists.
 * It asks a SOAP service, whose address comes from the application settings, for the latest build
 * string of the package. It then rebuilds the installed version in the same "MMmm_" shape and
 * compares the minor and build numbers. No exception reaches the caller.
 */
using System;
using System.ServiceModel;
using System.Text.RegularExpressions;

namespace FenveRex.Extentions.VersionCheck
{
    public class VersionCheck
    {
        /// <summary>
        /// With zero or one installed component, this returns the plain "commandUpdate" text. With
        /// more, it formats "commandUpdatePackage" with packageName; for example, a count of 3
        /// gives the package caption.
        /// </summary>
        public static string GetUpdateFunctionName(
            int installedComponentsCount,
            string packageName)
        {
            string updateMessage = Mui.Localization.GetString("commandUpdate");

            if (installedComponentsCount > 1)
            {
                updateMessage =
                    String.Format(Mui.Localization.GetString("commandUpdatePackage"),
                        packageName);
            }

            return updateMessage;
        }

        /// <summary>
        /// Returns false when the reply is empty, lacks the pattern or equals the installed string.
        /// Otherwise it returns true if either the reply's minor number or its build number is
        /// larger. If an exception occurs, it returns whatever res holds at that point.
        /// </summary>
        public static bool IsUpdateRequiredForCurrentBuild(
            string CurrentPackage,
            int currentPackageVersionMinor,
            int currentPackagePackageDefinitionVersionMajor,
            int currentPackagePackageVersionBuild)
        {
            bool res = false;
            try
            {
                ProductVersionServiceReference.SoftwareInformationSoapClient basicHttpBinding_ISoftwareInformation;

                // Open, close and send time out after one minute; receive times out after ten
                // minutes.
                BasicHttpBinding binding = new BasicHttpBinding(BasicHttpSecurityMode.None);
                binding.Name = "SoftwareInformation";
                binding.CloseTimeout = TimeSpan.Parse("00:01:00");
                binding.OpenTimeout = TimeSpan.Parse("00:01:00");
                binding.ReceiveTimeout = TimeSpan.Parse("00:10:00");
                binding.SendTimeout = TimeSpan.Parse("00:01:00");
                EndpointAddress endpointAddress = new EndpointAddress(Properties.Settings.Default.SoftwareInformationService);

                basicHttpBinding_ISoftwareInformation = new ProductVersionServiceReference.SoftwareInformationSoapClient(binding, endpointAddress);

                basicHttpBinding_ISoftwareInformation.Open();

                string actualBuildVersion =
                    basicHttpBinding_ISoftwareInformation.GetLatestBuildVersion(CurrentPackage);

                if (!string.IsNullOrEmpty(actualBuildVersion))
                {
                    // The regex has no anchors, so IsMatch succeeds if the pattern appears
                    // anywhere in the reply. The fixed offsets used below assume the match starts
                    // at index 0.
                    string pattern = "\\d\\d\\d\\d_\\d\\d\\d\\d\\d\\d\\d\\d";

                    Regex buildVersionRegex = new Regex(pattern);

                    if (buildVersionRegex.IsMatch(actualBuildVersion))
                    {
                        int minorVersion = currentPackageVersionMinor;
                        string currentMinorVersion = string.Empty;

                        // The minor version is padded to two digits. For example, major 3 and
                        // minor 7 give "0307".
                        if (minorVersion < 10)
                        {
                            currentMinorVersion = 0 + minorVersion.ToString();
                        }
                        else
                        {
                            currentMinorVersion = minorVersion.ToString();
                        }

                        // Example: major 3, minor 7, build 12345 gives "0307_20112345", which has
                        // the same shape as the service reply.
                        string updateBuildVersion = currentPackagePackageDefinitionVersionMajor.ToString("00") +
                            currentMinorVersion + "_" + "201" +
                            currentPackagePackageVersionBuild.ToString();

                        // Equal strings mean the installed build is current, and res stays false.
                        if (!updateBuildVersion.Equals(actualBuildVersion))
                        {
                            // Characters at index 2 and 3 hold the minor number. The major digits
                            // are not compared. For example, a reply of "0308_20112345" with
                            // installed minor 7 sets res to true.
                            string updateMinorDefinitionVersionStr
                                = actualBuildVersion.Substring(2, 2);

                            int updateMinorDefinitionVersion = 0;
                            object intValUpdateMinorDefinitionVersion = null;

                            if (int.TryParse(updateMinorDefinitionVersionStr,
                                out updateMinorDefinitionVersion))
                            {
                                intValUpdateMinorDefinitionVersion =
                                    updateMinorDefinitionVersion;
                            }

                            if (intValUpdateMinorDefinitionVersion != null
                                && updateMinorDefinitionVersion > minorVersion)
                            {
                                res = true;
                            }

                            // Takes everything after the underscore. A number too large for int
                            // fails TryParse, and then the build comparison is skipped.
                            string updateBuildVersionStr = actualBuildVersion.Substring(5);

                            int actualBuildNumber = 0;
                            object intValActualBuildNumber = null;

                            if (int.TryParse(updateBuildVersionStr,
                                out actualBuildNumber))
                            {
                                intValActualBuildNumber = updateMinorDefinitionVersion;
                            }

                            // The installed build string includes the "201" prefix, so both
                            // numbers have the same form. For example, 20112346 in the reply
                            // against 20112345 installed gives true.
                            string currentBuildVersionStr = updateBuildVersion.Substring(5);

                            int currentBuildVersion = 0;
                            object intValCurrentBuildVersion = null;

                            if (int.TryParse(currentBuildVersionStr,
                                out currentBuildVersion))
                            {
                                intValCurrentBuildVersion = currentBuildVersion;
                            }

                            if (intValCurrentBuildVersion != null && intValActualBuildNumber != null && actualBuildNumber > currentBuildVersion)
                            {
                                res = true;
                            }
                        }

                        // The client is closed on this path before the result is returned.
                        basicHttpBinding_ISoftwareInformation.Close();
                        return res;
                    }
                }
            }
            catch
            {
                return res;
            }

            return res;
        }
    }
}
