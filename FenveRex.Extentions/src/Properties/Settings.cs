using System.Configuration;

namespace FenveRex.Extentions.Properties
{
    /// <summary>
    /// The add-in's saved settings (user scope).
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The add-in's assembly file; its library folders sit beside it.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string applicationFileLocation
        {
            get { return (string)this["applicationFileLocation"]; }
            set { this["applicationFileLocation"] = value; }
        }
    }
}
