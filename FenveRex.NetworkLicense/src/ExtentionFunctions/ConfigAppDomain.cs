using System;
using Tallenex.Gui.Forms;
using FenveRex.NetworkLicense.Commands;

namespace FenveRex.NetworkLicense.ExtentionFunctions
{
    public class ConfigAppDomain
    {
        public static void InitAppDomain(string LocalizationLanguage
            , string ApplicationData_Product
            , string ApplicationData_SubProduct
            , string HelpURL)
        {
            try
            {
                SetValue("PelreLiaRevitBidExtentionsUF.LocalizationLanguage", LocalizationLanguage);
                SetValue("PelreLiaRevitBidExtentionsUF.HelpURL", HelpURL);
                SetValue("ApplicationData_ProductUF", ApplicationData_Product);
                SetValue("ApplicationData_SubProductUF", ApplicationData_SubProduct);
                Progress.HideCancelButton();
                SetValue("PelreLiaRevitBidExtentionsUF.ActiveFunction", "");
            }
            catch (Exception)
            {
            }
        }
        public static void InitAppDomain(string LocalizationLanguage
            , string ApplicationData_Product
            , string ApplicationData_SubProduct
            , string HelpURL
            , string ComponentDisplayName)
        {
            InitAppDomain(LocalizationLanguage
                , ApplicationData_Product
                , ApplicationData_SubProduct
                , HelpURL);
            SetValue("PelreLiaRevitBidExtentionsUF.ComponentDisplayName", ComponentDisplayName);
        }
        public static void SetComponentName(string componentName)
        {
            SetValue("PelreLiaRevitBidExtentionsUF.ComponentName", componentName);
        }
        /// <summary>
        /// The component name that SetComponentName stored; empty before any was set.
        /// </summary>
        public static string GetComponentName()
        {
            return GetValue("PelreLiaRevitBidExtentionsUF.ComponentName", string.Empty);
        }
        /// <summary>
        /// The component display name that InitAppDomain stored; empty before any was set.
        /// </summary>
        public static string GetComponentDisplayName()
        {
            return GetValue("PelreLiaRevitBidExtentionsUF.ComponentDisplayName", string.Empty);
        }
        /// <summary>
        /// The component library: the folder that holds the families the add-in loads (metric and
        /// imperial ones, or a Metric and an Imperial subfolder). The value stored under
        /// "PelreLiaRevitBidExtentionsUF.ComponentLibaryPath", else the Library folder beside the add-in.
        /// </summary>
        public static string GetComponentLibaryPathToMetricOrImperial()
        {
            string addInFolder = System.IO.Path.GetDirectoryName(new Uri(typeof(ConfigAppDomain).Assembly.CodeBase).LocalPath);
            return GetValue("PelreLiaRevitBidExtentionsUF.ComponentLibaryPath", System.IO.Path.Combine(addInFolder, "Library"));
        }
        /// <summary>
        /// Opens the help address that InitAppDomain stored; does nothing when there is none.
        /// </summary>
        public static void ShowHelp()
        {
            string helpURL = GetValue("PelreLiaRevitBidExtentionsUF.HelpURL", string.Empty);
            if (string.IsNullOrEmpty(helpURL))
                return;
            try
            {
                System.Diagnostics.Process.Start(helpURL);
            }
            catch (Exception)
            {
            }
        }
        public static void SetValue(string code, string value)
        {
            try
            {
                AppDomain.CurrentDomain.SetData(code, value);
            }
            catch { }
        }
        public static string GetValue(string code, string defaulValue)
        {
            try
            {
                object value = AppDomain.CurrentDomain.GetData(code);
                if (value != null)
                    return value.ToString();
                else
                    return defaulValue;
            }
            catch { }
            return defaulValue;
        }
    }
}
