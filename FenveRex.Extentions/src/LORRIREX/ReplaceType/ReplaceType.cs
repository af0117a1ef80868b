/*
 * Replaces the family type of selected family instances. ReplaceTypeForSelection takes the current
 * selection, or prompts for one family instance when nothing is selected. It cancels if any
 * selected element is not a family instance or cannot take a type. ReplaceElements shows a
 * progress window while InitalizeReplaceElementForm sets up a CategoryBrowserForm according to the
 * first instance's category, and then shows the form modally. For windows and doors, the form's OK
 * button is wired to a CategoryBrowserController callback, so that controller performs the
 * replacement. For any other category, ReplaceElements applies the chosen type itself with
 * ChangeTypeId once the dialog returns OK. The returned bool tells ReplaceElements which of these
 * two paths applies.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Forms;
using FenveRex.Extentions.Utilities;
using Tallenex.Gui.Forms;
using Tallenex.Mui;

using NordeMex.ElementUtils;
using static NordeMex.ElementUtils.SelectionFilter;
using FamilyInstanceFilter = NordeMex.ElementUtils.SelectionFilter.FamilyInstanceFilter;

namespace FenveRex.Extentions.LORRIREX.ReplaceType
{

    /// <summary>
    /// Replaces the type of selected windows, doors and other family instances.
    /// </summary>
    public class ReplaceType
    {
        /// <summary>
        /// Used both to include families having this parameter, when the selection is all
        /// skylights, and to exclude them, for other windows; its value is used as given.
        /// </summary>
        private const BuiltInParameter SkylightFilterParameter = (BuiltInParameter)(-1012843);

        /// <summary>
        /// Analyse type of family instances to reuse existing form for windows and doors. 
        /// If non selected ask user to selected one.
        /// </summary>
        /// <param name="uiApp"></param>
        /// <returns></returns>
        public static Result ReplaceTypeForSelection(UIApplication uiApp)
        {
            List<FamilyInstance> famInstances = new List<FamilyInstance>();

            // Check for preselection.
            foreach (Element elem in uiApp.ActiveUIDocument.Selection.Elements)
            {
                // A single element that is not a family instance cancels the whole command, even
                // if the rest of the selection is valid.
                if (elem is FamilyInstance)
                {
                    FamilyInstance currentFamInstance = elem as FamilyInstance;
                    // Likewise, one instance that cannot have a type assigned cancels everything,
                    // so the list is either the full preselection or the method has already
                    // returned.
                    if (currentFamInstance.CanHaveTypeAssigned())
                    {
                        famInstances.Add(currentFamInstance);
                    }
                    else
                    {
                        MessageBoxUtilities.ShowMessage("messageFamilyInstanceCantHaveTypeAssigned", MessageBoxIcon.Exclamation);

                        return Result.Cancelled;
                    }
                }
                else
                {
                    MessageBoxUtilities.ShowMessage("messageSelectOnlyFamilyInstances", MessageBoxIcon.Exclamation);

                    return Result.Cancelled;
                }
            }

            // Reached with an empty list only when nothing was preselected.
            if (famInstances.Count == 0)
            {
                // If selection is empty ask for one.
                Element element = uiApp.ActiveUIDocument.PromptUserToSelectInModel(Autodesk.Revit.UI.Selection.ObjectType.Element, new FamilyInstanceFilter(), Localization.GetString("messageSelectFamilyInstance"), true);
                // A null pick leaves the list empty, so the method falls through to Cancelled.
                if (element != null)
                {
                    famInstances.Add(element as FamilyInstance);
                }
            }

            // If selection of family instance is not empty
            if (famInstances.Count > 0)
            {
                return ReplaceElements(famInstances, uiApp);
            }

            return Result.Cancelled;
        }

        /// <summary>
        /// Shows the category browser and changes the type of the family instances
        /// when no window or door specific replacement is used.
        /// </summary>
        /// <param name="famInstances"></param>
        /// <param name="uiApp"></param>
        /// <returns></returns>
        private static Result ReplaceElements(List<FamilyInstance> famInstances, UIApplication uiApp)
        {
            // WAIT FORM #
            Progress.Show(ConfigAppDomain.GetComponentDisplayName(), true);
            // The progress window covers form initialization only and is hidden before the modal
            // dialog opens.
            Progress.SetComment(Localization.GetString("globalCaptionProceedingData"));

            // Form
            CategoryBrowserForm catBrowserForm = new CategoryBrowserForm(null);
            // Besides configuring the form, the flag decides below whether ReplaceElements changes
            // types itself.
            bool isCatFamInstance = InitalizeReplaceElementForm(famInstances, uiApp, catBrowserForm);

            // If category not fund, fall back on default text, Type selection.
            if (!isCatFamInstance)
                catBrowserForm.Text = Localization.GetString("menuItemReplaceElements");

            // close progress bar after initialization
            if (Progress.IsShown)
                Progress.Hide();

            // Any result other than OK returns Cancelled without touching the instances.
            if (catBrowserForm.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // For windows and doors the change happens in the controller's OK callback, so
                    // this loop runs only for other categories, and only when a type was chosen.
                    if (catBrowserForm.SelectedElementId != null && !isCatFamInstance)
                    {
                        // WAIT FORM #
                        Progress.Show(Localization.GetString("globalCaptionProceedingData"), true);

                        foreach (FamilyInstance famInstance in famInstances)
                        {
                            //Note: For door with two leaves and width not multiple of 50,
                            //      We catch error while changing the type.
                            if (famInstance.IsValidType(catBrowserForm.SelectedElementId))
                            {
                                famInstance.ChangeTypeId(catBrowserForm.SelectedElementId);
                            }
                            else
                            {
                                MessageBoxUtilities.ShowMessage("messageFamilyInstanceCantHaveTypeAssigned", MessageBoxIcon.Exclamation);
                                return Result.Cancelled;
                            }
                        }
                        if (Progress.IsShown)
                            Progress.Hide();
                    }
                }
                catch { }

                // Any exception from the changes is caught, and OK still yields Succeeded.
                return Result.Succeeded;
            }

            return Result.Cancelled;
        }
        /// <summary>
        /// Only the first instance's category is inspected, so a mixed selection is configured as
        /// the first instance's category.
        /// </summary>
        private static bool InitalizeReplaceElementForm(List<FamilyInstance> famInstances, UIApplication uiApp, CategoryBrowserForm catBrowserForm)
        {
            bool isCatFamInstance = false;

            if (famInstances[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows) // Windows.
            {
                isCatFamInstance = true;

                // Prepare Callbacks, Preselection at begining.
                List<int> selectedIds = famInstances.GetElementIds();
                ElementId categoryId = new ElementId(BuiltInCategory.OST_Windows);

                // The same new Form instance is handed to both the controller and the browser
                // form.
                Form fh = new Form();

                // Example: two selected skylights take the skylight callback and a browser listing
                // only families having the filter parameter; one skylight plus one ordinary window
                // takes the window branch, which excludes those families.
                if (SelectionUtils.isAllSelectedSkylights(selectedIds, uiApp))
                {
                    CategoryBrowserController cbController = new CategoryBrowserController();
                    cbController.Initialize(uiApp, categoryId, selectedIds, fh);

                    // Callbacks are registered on the form before it is initialized with the same
                    // controller.
                    catBrowserForm.buttonOkCallBack(cbController.replaceWithSkylightCall);
                    catBrowserForm.cbKeepOldDimensionsCallBack(cbController.cbKeepOldDimensionsCheckedChanged);

                    catBrowserForm.Initialize(uiApp, categoryId, selectedIds, fh, cbController);
                    int ifuncId = 4;
                        catBrowserForm.IncludeOnlyCategoryFamilyHavingBuiltinParameter(categoryId, SkylightFilterParameter, StorageType.Integer, ifuncId);
                }
                else
                {
                    CategoryBrowserController cbController = new CategoryBrowserController();
                    cbController.Initialize(uiApp, categoryId, selectedIds, fh);

                    catBrowserForm.buttonOkCallBack(cbController.replaceWithWindowCall);
                    catBrowserForm.cbKeepOldDimensionsCallBack(cbController.cbKeepOldDimensionsCheckedChanged);

                    catBrowserForm.Initialize(uiApp, categoryId, selectedIds, fh, cbController);
                    // The type-name configuration button is shown for ordinary windows but not in
                    // the skylight branch.
                    catBrowserForm.buttonTypeNameConfigurationVisible(true);
                    int ifuncId = 4;
                        catBrowserForm.ExcludeCategoryFamilyHavingBuiltinParameter(categoryId, SkylightFilterParameter, StorageType.Integer, ifuncId);
                }
                // Both window branches share this caption.
                catBrowserForm.SetFormCaption(Localization.GetString("menuItemReplaceWindow"));
            }
            else if (famInstances[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors) // Doors.
            {
                isCatFamInstance = true;

                List<int> selectedIds = famInstances.GetElementIds();

                Form fh = new Form();
                CategoryBrowserController cbController = new CategoryBrowserController();
                // Doors pass the first instance's own category id, where windows build a fixed
                // window category id.
                cbController.Initialize(uiApp, famInstances[0].Category.Id, selectedIds, fh);

                catBrowserForm.buttonOkCallBack(cbController.replaceWithDoorCall);
                catBrowserForm.cbKeepOldDimensionsCallBack(cbController.cbKeepOldDimensionsCheckedChanged);

                catBrowserForm.Initialize(uiApp, famInstances[0].Category.Id, selectedIds, fh, cbController);
                // Only the door branch shows the keep-old-dimensions checkbox, although both
                // window branches also register its callback.
                catBrowserForm.ShowKeepOldDimensionsCheckBox(true);
                catBrowserForm.buttonTypeNameConfigurationVisible(true);
                catBrowserForm.SetFormCaption(Localization.GetString("menuItemReplaceDoor"));
            }
            else
            {
                // No controller is created here, so ReplaceElements performs the type change after
                // OK.
                isCatFamInstance = false;
                catBrowserForm.ShowKeepOldDimensionsCheckBox(false);
                catBrowserForm.buttonEditFamilySetVisible(false);
                catBrowserForm.buttonCloseVisible(true);
                catBrowserForm.buttonOkVisible(true);
                // Initialized for a plain type change, with the OK and Close buttons shown and the
                // family-set editing button hidden.
                catBrowserForm.InitializeForTypeChange(uiApp, famInstances[0].Category.Id, null);
            }

            return isCatFamInstance;
        }
    }
}
