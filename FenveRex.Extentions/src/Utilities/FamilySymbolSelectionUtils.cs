/*
 * Shows the category browser dialog in four configurations so the user can choose a family symbol.
 * The four configurations are limited to one built-in category, to one category with openings type
 * naming, to a given set of families, or to the categories of the current selection minus excluded
 * ones. Every method follows the same steps. It hides the keep-old-dimensions check box and the
 * edit-family-set button, shows the Close and OK buttons, initializes the form, and shows it
 * modally. It then resolves the chosen element id in the active document. Each method returns null
 * on cancel, on no selection, or when the chosen element is not a FamilySymbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Forms;
using FenveRex.Extentions.Common.Openings;

namespace FenveRex.Extentions.Utilities
{
    public class FamilySymbolSelectionUtils
    {
        /// <summary>
        /// Virker ikke hvis Transaction er i gang !!!!
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="category"></param>
        /// <param name="formCaption"></param>
        /// <returns></returns>
        public static FamilySymbol PromptUserToSelectFamilySymbol(UIApplication uiApp, BuiltInCategory category, string formCaption)
        {
            // The returned value stays null unless the dialog ends with OK and an id is selected.
            FamilySymbol result = null;
            CategoryBrowserForm CBW = new CategoryBrowserForm(null);
            CBW.ShowKeepOldDimensionsCheckBox(false);
            CBW.buttonEditFamilySetVisible(false);
            CBW.buttonCloseVisible(true);
            CBW.buttonOkVisible(true);
            // Turns the built-in category into the document's Category, whose id limits the
            // browser to that category.
            Category cat = uiApp.ActiveUIDocument.Document.Settings.Categories.get_Item(category);
            CBW.InitializeForTypeChange(uiApp, cat.Id, null);
            CBW.Text = formCaption;


            // The dialog is modal, so this call blocks until the user closes it.
            if (CBW.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (CBW.SelectedElementId != null)
                {
                    Element e = CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, CBW.SelectedElementId);

                    // The as cast returns null when the selected element is not a family symbol.
                    return e as FamilySymbol;
                }
            }

            return result;
        }

        /// <summary>
        /// Works like PromptUserToSelectFamilySymbol, but also shows the type-name configuration
        /// button and uses OpeningsTypeNamingController for naming.
        /// </summary>
        public static FamilySymbol PromptUserToSelectFamilySymbolOpening(UIApplication uiApp, BuiltInCategory category, string formCaption,CategoryBrowserController cbc)
        {
            FamilySymbol result = null;
            CategoryBrowserForm CBW = new CategoryBrowserForm(null);
            CBW.ShowKeepOldDimensionsCheckBox(false);
            CBW.buttonEditFamilySetVisible(false);
            CBW.buttonCloseVisible(true);
            CBW.buttonOkVisible(true);
            CBW.buttonTypeNameConfigurationVisible(true);

            CBW.TypeNamingController = new OpeningsTypeNamingController();

            Category cat = uiApp.ActiveUIDocument.Document.Settings.Categories.get_Item(category);

            CBW.InitializeForTypeChange(uiApp, cat.Id, null);
            CBW.Text = formCaption;

            // The caller's controller is attached after InitializeForTypeChange has run.
            CBW.SetCBC(cbc);

            if (CBW.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (CBW.SelectedElementId != null)
                {
                    Element e = CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, CBW.SelectedElementId);

                    return e as FamilySymbol;
                }
            }

            return result;
        }

        /// <summary>
        /// Limits the browser to the families whose ids are in familyIdHash instead of to a
        /// category.
        /// </summary>
        public static FamilySymbol PromptToSelectFamilySymbol(UIApplication uiApp, string formCaption, HashSet<ElementId> familyIdHash)
        {
            FamilySymbol result = null;
            CategoryBrowserForm CBW = new CategoryBrowserForm(null);
            CBW.ShowKeepOldDimensionsCheckBox(false);
            CBW.buttonEditFamilySetVisible(false);
            CBW.buttonCloseVisible(true);
            CBW.buttonOkVisible(true);
            CBW.InitializeForSpecifiedFamilies(uiApp, familyIdHash, null);
            CBW.Text = formCaption;


            if (CBW.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (CBW.SelectedElementId != null)
                {
                    Element e = CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, CBW.SelectedElementId);

                    return e as FamilySymbol;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the category list from the categories of the elements currently selected in the
        /// active document, removes every excluded id, and lets FillCategories turn the result into
        /// category element ids for the form.
        /// </summary>
        public static FamilySymbol PromptToSelectFamilySybolFromAllCategories(UIApplication uiApp, string formCaption, List<int> excludeCategories = null)
        {
            FamilySymbol result = null;
            CategoryBrowserForm CBW = new CategoryBrowserForm(null);
            CBW.ShowKeepOldDimensionsCheckBox(false);
            CBW.buttonEditFamilySetVisible(false);
            CBW.buttonCloseVisible(true);
            CBW.buttonOkVisible(true);

            HashSet<ElementId> categoryElementIds = new HashSet<ElementId>();


            HashSet<BuiltInCategory> incCategories = new HashSet<BuiltInCategory>();

            // With nothing selected, incCategories stays empty when it reaches FillCategories.
            if ((uiApp != null) && (uiApp.ActiveUIDocument.Selection.Elements.Size > 0)) // ADDED TO SUPPORT LIST BUILDING WITH PROTOTYPES SELECTED 
            {
                // ADD CATEGORYS AS SUPPLIED BY SELECTED ELEMENTS
                foreach (Element element in uiApp.ActiveUIDocument.Selection.Elements)
                {
                    // Elements without a category are skipped, so they add nothing to the list.
                    if ((element != null) && (element.Category != null) && (element.Category.Id != null))
                    {
                        try
                        {
                            BuiltInCategory bic = (BuiltInCategory)element.Category.Id.IntegerValue;

                            if (!(incCategories.Contains(bic)))
                            {
                                incCategories.Add(bic);
                            } 
                        }
                        catch{}                  
                    }
                }
            }

            // Exclusions are applied after the selection pass, so a category that is both selected
            // and excluded is left out. The exclude list is also passed on to FillCategories.
            if (excludeCategories != null)
            {
                foreach (int exId in excludeCategories)
                {
                    try
                    {
                        incCategories.Remove((BuiltInCategory)exId);
                    }
                    catch{}
                }
            }

            // categoryElementIds is passed by ref and starts empty; FillCategories fills it before
            // it is handed to Initialize.
            CategoryBrowserForm.FillCategories(uiApp.ActiveUIDocument.Document, ref  categoryElementIds, incCategories, excludeCategories);

            CBW.Initialize(uiApp, categoryElementIds);

            
            CBW.Text = formCaption;


            if (CBW.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (CBW.SelectedElementId != null)
                {
                    Element e = CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, CBW.SelectedElementId);

                    return e as FamilySymbol;
                }
            }

            return result;
        }



    }

}
