/*
 * Runs one license-management command, chosen by the action string, inside Revit. The commands
 * are: configure the network license server, check a license out, set the license file location,
 * set the release time, get a license, release a license, or count free licenses. Start first
 * prepares the UI language and the app domain settings, sets Result to Failed, and stops early if
 * global errors exist. It then reads the license type from the package parameters and resets the
 * network license timer for network licenses. Each handled action sets Result to Cancelled, and
 * any exception is shown in an error message box.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Net.NetworkInformation;

using Tallenex.Mui;

using Tallenex.Products;
using Tallenex.Products.Licence;

using FenveRex.NetworkLicense.ExtentionFunctions;
using FenveRex.NetworkLicense.Classes;

using Sp.Agent;
using Sp.Agent.Local;
using Sp.Agent.Distributor;

using RevNL = FenveRex.NetworkLicense;

namespace FenveRex.NetworkLicense.Core
{
    /// <summary>
    /// The caller sets uiApp, elements and action before calling Start. Afterwards it reads the
    /// outcome only from the public Result field, because Start returns void and never assigns
    /// message.
    /// </summary>
    class Core
    {
        #region Vars
        /// <summary>
        /// Revit API Result
        /// </summary>
        public Result Result;

        /// <summary>
        /// Revit API UIApplication
        /// </summary>
        public UIApplication uiApp = null;
        private Document _doc = null;
        private UIDocument _uidoc = null;

        /// <summary>
        /// This variable is used for passin the result message value
        /// </summary>
        public string message;

        /// <summary>
        /// This variable is used for passin the selected element
        /// </summary>
        public ElementSet elements;

        /// <summary>
        /// This variable is used for passin the actioncallback function  
        /// </summary>
        public string action;
        /// <summary>
        /// This variable is used for passin the actioncallback function parameter  
        /// </summary>
        public string actionParam;
        #endregion Vars

        #region Core
        /// <summary>
        /// The Core method. 
        /// Runs the command selected by the current action.
        /// </summary>
        public void Start()
        {
            #region Setup the Language in the Mui & GUi
            // The order matters here. The culture is reset first, the package language is applied
            // next, and the English decimal number format is set last, so number formatting stays
            // English whatever language the package uses.
            Tallenex.Mui.Utils.Culture.ResetCurrentCultureToOriginal();
            Tallenex.Mui.Localization.Language = CurrentPackage.InstalledPackage.Language;
            Tallenex.Mui.Utils.Culture.SetEnglishDecimalNumberFormat();
            #endregion Setup the Language in the Mui & GUi

            #region init AppDomain parameters
            // This receives Localization.Language, which was set just above, so it must stay after
            // the language setup or the app domain would get the previous language.
            ConfigAppDomain.InitAppDomain(
                Localization.Language, //LocalizationLanguage
                RevNL.Properties.Resources.ApplicationData_Product,// ApplicationData_Product
                    RevNL.Properties.Resources.ApplicationData_SubProduct,// ApplicationData_SubProduct
                RevNL.Commands.EHelpWeb.GetHelpURL(),
                    CurrentComponent.Component.DisplayName
                );
            ConfigAppDomain.SetComponentName(CurrentComponent.Component.DisplayName);
            #endregion init AppDomain parameters

            #region Global Variables Setup
            // Set the defult result to Failed
            Result = Result.Failed;
            #endregion Global Variables Setup

            #region Output Global Error Checking
            // Result was already set to Failed, so when global errors cause this early return the
            // caller sees Failed and no action runs.
            if (GlobalErrorHandler.HaveGlobalErrors())
                return;
            #endregion Output Global Error Checking

            #region Setup the global debuging mode
            Tallenex.Mui.Localization.DebugMode = false;
            #endregion Setup the global debuging mode
            // Single is the fallback. If reading or parsing the LicenseType parameter throws, the
            // empty catch keeps Single, and the network timer is then never reset.
            LicenseTypeManager.LicenseType lt = LicenseTypeManager.LicenseType.Single;
            try
            {
                lt = LicenseTypeManager.GetLicenseType(CurrentPackage.Package.Parameters.GetValue("LicenseType"));
            }
            catch
            {

            }
            // For network licenses the timer is reset on every call to Start, before the action is
            // examined, even when the action matches no case.
            if (lt == LicenseTypeManager.LicenseType.Network)
            {
                Classes.NetworkLicenseManager_Runner.NetworkLicenseManager.ResetTimer();
            }


            #region Main function. Command with paramterer
            try
            {
                // Action names must match exactly, including case. An action that matches no case,
                // or a null action, runs nothing and leaves Result as Failed.
                switch (this.action)
                {
                    #region SetNetworkLicenceServer
                    case ("SetNetworkLicenceServer"):
                        #region Main code
                        SoftwarePotentialTools.Forms.ConfigurationDialog configurationForm =
                            new SoftwarePotentialTools.Forms.ConfigurationDialog();
                        configurationForm.ShowDialog();
                        // The dialog's result is ignored, and Cancelled is reported whatever the
                        // user chose.
                        Result = Result.Cancelled;
                        #endregion Main code
                        break;
                    #endregion SetNetworkLicenceServer
                    #region cCheckOutLicence
                    case ("cCheckOutLicence"):
                        #region Main code
                        bool b = false;
                        try
                        {
                            // Any exception from the reachability test counts as "cannot connect".
                            // In that case the user gets a localized message instead of the
                            // checkout dialog.
                            b = Sp.Agent.SpAgent.Distributors.CanConnect(Sp.Agent.SpAgent.Configuration.DistributorBaseUri);
                        }
                        catch
                        {
                            b = false;
                        }
                        if (b)
                        {
                            SoftwarePotentialTools.Forms.CheckoutDialog checkOutForm =
                                new SoftwarePotentialTools.Forms.CheckoutDialog();
                            checkOutForm.ShowDialog();
                        }
                        else
                        {
                            MessageBox.Show(Localization.GetString("messageRunSetNetworkLicenseServer"),
                                CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        Result = Result.Cancelled;
                        #endregion Main code
                        break;
                    #endregion cCheckOutLicence
                    #region CommandLicenseFileLocation
                    case ("CommandLicenseFileLocation"):
                        #region Main code
                        RevNL.Forms.LicenseLocationForm f = new FenveRex.NetworkLicense.Forms.LicenseLocationForm();
                        f.ShowDialog();
                        Result = Result.Cancelled;
                        #endregion Main code
                        break;
                    #endregion CommandLicenseFileLocation
                    #region CommandLicenseReleaseTime
                    case ("CommandLicenseReleaseTime"):
                        #region Main code
                        FenveRex.NetworkLicense.Forms.FormTimeSpanSet formTimeSpanSet = new FenveRex.NetworkLicense.Forms.FormTimeSpanSet();
                        // The timer is reset only when the dialog returns OK and lt, the license
                        // type read before the switch, is Network. Cancelling the dialog changes
                        // nothing here.
                        if (formTimeSpanSet.ShowDialog() == DialogResult.OK)
                        {
                            if (lt == LicenseTypeManager.LicenseType.Network)
                            {
                                Classes.NetworkLicenseManager_Runner.NetworkLicenseManager.ResetTimer();
                            }
                        }


                        Result = Result.Cancelled;
                        #endregion Main code
                        break;
                    #endregion CommandLicenseReleaseTime                    
                    #region CommandGetLicense
                    case ("CommandGetLicense"):
                        #region Main code
                        FenveRex.NetworkLicense.Classes.NetworkLicenseManager_Runner.NetworkLicenseManager.GetLicense(CurrentPackage.Package, CurrentComponent.Component);


                        Result = Result.Cancelled;
                        #endregion Main code
                        break;
                    #endregion CommandGetLicense
                    #region CommandReleaseLicense
                    case ("CommandReleaseLicense"):
                        #region Main code
                        FenveRex.NetworkLicense.Classes.NetworkLicenseManager_Runner.NetworkLicenseManager.ReleaseLicense(false, CurrentPackage.Package, CurrentComponent.Component, true, true);


                        Result = Result.Cancelled;
                        #endregion Main code
                        break;
                    #endregion CommandReleaseLicense
                    #region  CommandCheckForFreeLicense
                    case ("CommandCheckForFreeLicense"):
                        #region Main code
                        string freeCount = string.Empty;
                        // freeCount starts empty and is filled through the out parameter. If it
                        // comes back null or empty, no message box appears and the command ends
                        // silently.
                        FenveRex.NetworkLicense.Classes.NetworkLicenseManager_Runner.NetworkLicenseManager.CheckLicense(CurrentPackage.Package, CurrentComponent.Component, out freeCount);

                        if (!string.IsNullOrEmpty(freeCount))
                        {
                            MessageBox.Show(freeCount, CurrentComponent.Component.DisplayName,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        Result = Result.Cancelled;
                        #endregion Main code
                        break;
                        #endregion CommandCheckForFreeLicense
                }
            }
            catch (Exception ex)
            {
                // The full exception text is appended directly after the localized message. Result
                // keeps Failed unless the action had already set another value before throwing.
                MessageBox.Show(
                    Localization.GetString("messageUnexpectedError") + ex.ToString(),
                    CurrentComponent.Component.DisplayName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            #endregion Main function. Command with paramterer

            #region Return the Revit API Result
            // Start ends here. The caller learns the outcome only from Result: Failed on early
            // exit, unmatched actions or most exceptions, and Cancelled after any handled command.
            return;
            #endregion Return the Revit API Result
        }

        #endregion Core
    }
}
