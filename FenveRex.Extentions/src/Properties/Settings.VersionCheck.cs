using System.Configuration;

namespace FenveRex.Extentions.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// Address of the software information web service that VersionCheck asks for the latest
        /// build; this machine's stand-in (stubs/VersionService) by default.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8733/WebServices/SoftwareInformation.asmx")]
        public string SoftwareInformationService
        {
            get { return (string)this["SoftwareInformationService"]; }
        }
    }
}
