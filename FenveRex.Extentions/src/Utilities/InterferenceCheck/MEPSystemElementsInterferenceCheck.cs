/*
 * Starts a sprinkler-system interference check from Revit. RunInterferenceCheck1 fills the
 * category lists: sprinklers alone, sprinklers with pipes, pipe accessories and fittings, and the
 * connected pipe categories without sprinklers. It then calls RunInterferenceCheck. That method
 * stops early if a form named "InterferenceCheckForm" is already open. Otherwise it builds a
 * sprinkler-only selection filter, a fill manager and an InterferenceCheckUtilities object, and
 * passes the lists to them. Shape and InterferenceController are only read after initialization,
 * so callers set them before the call. Both methods return Result.Succeeded on every path.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using static NordeMex.ElementUtils.SelectionFilter;
using Tallenex.Mui;
using FenveRex.Extentions.Utilities.InterferenceCheck.Controllers;
using FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun;
using FenveRex.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods;
using FenveRex.Extentions.Utilities.InterferenceCheck.Enums;


namespace FenveRex.Extentions.Utilities.InterferenceCheck
{    
    public class MEPSystemElementsInterferenceCheck 
    {
        /// <summary>
        /// Passed on unchanged to the utilities object just before the check runs. If it is never
        /// set, the type's default value is passed.
        /// </summary>
        public SolidProfileShape Shape;
        public InterferenceCheckController InterferenceController;


        private UIApplication _uiApp;
        /// <summary>
        /// These category lists are filled only by RunInterferenceCheck1. RunInterferenceCheck
        /// reads them without null checks, so it depends on that method running first.
        /// </summary>
        private List<int> _categoryIdSprinkler;
        private List<int> _categoryId;
        private List<int> _categoryIdConnected;
        private BuiltInCategory[] _filter;
        
        public MEPSystemElementsInterferenceCheck(UIApplication uiApp)
        {
            _uiApp = uiApp;
        }

        public Result RunInterferenceCheck1() 
        {          
            BuiltInCategory builtInCategorySprinkler = BuiltInCategory.OST_Sprinklers; 
            
            // The full set includes sprinklers. The connected set below leaves them out, so the
            // fill manager receives the same pipe categories both with and without sprinklers.
            _categoryId = new List<int>()
            {
                (int)BuiltInCategory.OST_Sprinklers,
                (int)BuiltInCategory.OST_PipeCurves,
                (int)BuiltInCategory.OST_PipeAccessory,
                (int)BuiltInCategory.OST_PipeFitting
            };

            _categoryIdConnected = new List<int>() 
            {
                (int)BuiltInCategory.OST_PipeCurves,
                (int)BuiltInCategory.OST_PipeAccessory,
                (int)BuiltInCategory.OST_PipeFitting
            };

            // The user can pick only sprinklers. This array feeds the selection filter, and the
            // matching int list feeds the utilities object's categoryIds.
            _filter = new BuiltInCategory[] { builtInCategorySprinkler };

            _categoryIdSprinkler = new List<int>()
            {
                (int)builtInCategorySprinkler
            };

            return RunInterferenceCheck();
        }

        /// <summary>
        /// If an open form is named "InterferenceCheckForm", the method returns Succeeded without
        /// starting a second check.
        /// </summary>
        private Result RunInterferenceCheck() 
        {
            // Any exception while enumerating the open forms is swallowed. The loop then ends and
            // the check goes ahead as if no form were open.
            try
            {
                foreach (System.Windows.Forms.Form item in System.Windows.Forms.Application.OpenForms)
                {
                    if (item.Name.Equals("InterferenceCheckForm")) 
                    {
                        return Result.Succeeded;
                    }
                }
            }
            catch
            {
            }

            NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter filter1 = new NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter(_filter, false);
            SprinklerSystemInterferenceRun run = new SprinklerSystemInterferenceRun();
            SystemInterferenceElementFillManager systemFillManager = new SystemInterferenceElementFillManager();
            systemFillManager.categoryIdSprinkler = _categoryIdSprinkler;
            systemFillManager.categoryId = _categoryId;
            systemFillManager.categoryIdConnected = _categoryIdConnected;

            var utilities = new InterferenceCheckUtilities(_uiApp);
            // The utilities object gets only the sprinkler category, while the fill manager gets
            // all three lists.
            utilities.categoryIds = _categoryIdSprinkler;

            // Starts false and is passed by reference, so InitializeInterferenceCheck can set it
            // to true to skip the check, display and cleanup steps below.
            bool keepCheckInterferenceBox = false;
            utilities.statusPrompt = Localization.GetString("globalCaptionSelectElement");
            utilities.InitializeInterferenceCheck(ref keepCheckInterferenceBox, filter1, true, systemFillManager, run);

            if (!keepCheckInterferenceBox)
            {
                // These steps run in order: the shape is set before the check is invoked,
                // redundant elements are removed next, and only then is the data shown.
                utilities.Shape = Shape;
                utilities.InvokeInterferenceCheck1(InterferenceController);
                utilities.EliminateRedundantInterferenceElements(true);
                utilities.ShowInterferenceCheckData(false);
            }

            return Result.Succeeded;
        }
    }
}
