namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// Part 006's GlobalErrorHandler (FenveRex.NetworkLicense.ExtentionFunctions), named here as
    /// this part's files call it; its static members are reached through this name.
    /// </summary>
    public class GlobalErrorHandler : FenveRex.NetworkLicense.ExtentionFunctions.GlobalErrorHandler
    {
        /// <summary>
        /// Whether the document's project information can be written (the radiators' records are
        /// kept there): it exists and is editable; where not and showMessage, the user is told.
        /// </summary>
        public static bool IsProjectInformationAccesibile(Autodesk.Revit.DB.Document document, bool showMessage)
        {
            bool accessible = document != null && document.ProjectInformation != null && document.IsModifiable;
            if (!accessible && showMessage)
                MessageBoxUtilities.ShowMessage("messageProjectInformationNotAccessible");
            return accessible;
        }
    }
}
