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
