/*
 * Runs the sort-mark numbering workflow for one category. It collects the document's instances of
 * that category and builds a configuration for the given parameter. It then shows a modal dialog
 * in which configurations can be chosen and edited, and writes the numbering to the chosen
 * elements. The dialog, a configuration repository on a preloaded folder and a presenter are wired
 * together before the dialog is shown. The configuration the dialog returns replaces the first one
 * before numbering runs.
 */
namespace FenveRex.Extentions.Common.Controls.SortMark
{
    using System;
    using System.CodeDom;
    using System.Collections.Generic;
    using NordeMex.ElementUtils;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using FenveRex.Extentions.Common.Controls.SortMark.Config;
    using FenveRex.Extentions.Common.Controls.SortMark.Controllers;
    using FenveRex.Extentions.Common.Controls.SortMark.Forms;
    using FenveRex.Extentions.Common.Controls.SortMark.MultiConfig;
    using Microsoft.VisualBasic;

    public class SortMark
    {
        /// <summary>
        /// Convenience overload that discards the sorted output list and returns the same success
        /// flag as the full overload.
        /// </summary>
        public static bool Sort(UIApplication uiApp, Category category, string parameterName, ref List<Element> sortElements, string defaultConfigurationPath, bool setFormLocationByMouse = false, bool setSortByLines = true)
        {
            List<Element> sortedElements;
            return Sort(uiApp, category, parameterName, ref sortElements, out sortedElements, defaultConfigurationPath, setFormLocationByMouse, setSortByLines);
        }

        /// <summary>
        /// Returns false when the category has no instances, when the sort-mark parameter is
        /// missing after cleanup, or when the dialog is not closed with OK. The first two cases
        /// also show a message box. A null sortElements is replaced by all collected elements, and
        /// the caller sees that list through the ref argument.
        /// </summary>
        public static bool Sort(UIApplication uiApp, Category category, string parameterName, ref List<Element> sortElements, out List<Element> sortedElements, string defaultConfigurationPath, bool setFormLocationByMouse = false, bool setSortByLines = true)
        {
            sortedElements = new List<Element>();
            List<Element> elements = SortMarkCommon.GetElementsByCategory(uiApp.ActiveUIDocument.Document, category);
            if (elements.Count == 0)
            {
                Interaction.MsgBox("Elements not found.");
                return false;
            }
            SMConfig sMConfig = null;
            BuiltInCategory builtInCategory = CategoryUtils.GetBuiltInCategory(category);
            if (sMConfig == null)
            {
                sMConfig = new SMConfig(category, parameterName);
            }
            // Sub-numbering and enums are turned on only for these two category ids; every other
            // category has both turned off.
            if (category.Id.IntegerValue == -2001320 || category.Id.IntegerValue == -2001330)
            {
                sMConfig.EnableSubNumbering = true;
                sMConfig.EnableEnums = true;
            }
            else
            {
                sMConfig.EnableSubNumbering = false;
                sMConfig.EnableEnums = false;
            }
            // Parameters are gathered from all elements of the category, not only from
            // sortElements. The config then drops the parameters that are not in that set, so the
            // existence check on the sort-mark parameter has to come after this cleanup.
            SMParameters parameters = SMParameterAnalizer.CollectParameters(sMConfig, elements);
            sMConfig.SetSortByLines(setSortByLines);
            sMConfig.FixAndRemoveNonAvailableParams(parameters);
            if (!sMConfig.PredefinedParameters.ParameterSortMark.Exists)
            {
                Interaction.MsgBox("SortMark parameter '" + sMConfig.PredefinedParameters.ParameterSortMark.InternalName + "' does not exists!");
                return false;
            }
            if (sortElements == null)
            {
                sortElements = elements;
            }
            sMConfig.SetData(uiApp);
            // The third argument tells the form whether the whole category is being numbered, e.g.
            // 40 of 40 elements gives true and 12 of 40 gives false.
            FormSortMark form = new FormSortMark(parameters, ref sMConfig, sortElements.Count == elements.Count, sortElements.Count)
                                    {
                                        SetFormLocationByMouse = setFormLocationByMouse,
                                        _uiApp = uiApp,
                                        EnableSubNumbering = sMConfig.EnableSubNumbering,
                                        EnableEnums = sMConfig.EnableEnums,
                                        PredefinedParameters = sMConfig.PredefinedParameters,
                                        setSortByLines = setSortByLines
                                    };
            // Prepare multichoice of configuration
            SMConfigFilesPreloader preloader = new SMConfigFilesPreloader(defaultConfigurationPath, Utilities.ApplicationData.GetApplicationDataAndToolFolder());
            // Should be always load for special category
            preloader.LoadNeededFilesToDestination(builtInCategory);
            // The repository reads configurations from the folder the preloader has just filled,
            // so the preload must run first.
            SMConfigRepository repo = new SMConfigRepository(preloader.DestinationDirectory, category, parameterName);
            // Links the form to the repository so the dialog can list the stored configurations;
            // this has to happen before ShowDialog.
            SMMultiConfigPresenter sMMultiConfigPresenter = new SMMultiConfigPresenter(form, repo);
            form.ShowDialog();
            if (form.DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }
            // The configuration picked in the dialog replaces the one built above, so SetData runs
            // again to bind it to the application before numbering.
            sMConfig = form.SelectedConfiguration.Item;
            form.Close();
            sMConfig.SetData(uiApp);
            // The progress window stays up while numbering fills sortedElements, and it is hidden
            // afterwards.
            Utilities.ProgressUtilities.Show(Ac.Mui.Localization.GetString("messgeUpdatingProject"));
            SMNumbering.SortMarkElements(sortElements, sMConfig, out sortedElements);
            Ac.Gui.Forms.Progress.Hide();
            return true;
        }
    }
}
