/*
 * Menu command that lets the user pick a family type and writes it into a family-type parameter of
 * the selected elements. Availability depends on whether any element has that parameter with
 * ParameterType.FamilyType. Running the command reads the elements and parameter name from the
 * grid. The current value of the first element that has the parameter decides which category the
 * picker offers, and the chosen type is then set on each element that has the parameter.
 * Exceptions are swallowed and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands
{
    public class ReplaceNestedTypeCommand
    {
        public static System.Windows.Forms.ToolStripMenuItem GetToolStripItem()
        {
            var t = new System.Windows.Forms.ToolStripMenuItem();

            t.Name = "menuItemReplaceNestedType";
            t.Size = new System.Drawing.Size(203, 22);
            t.Text = Tallenex.Mui.Localization.GetString("menuItemReplaceNestedType");

            return t;
        }

        /// <summary>
        /// Returns true as soon as one element has the named parameter, at instance or type level,
        /// with ParameterType.FamilyType. Returns false for a null list, a blank name, no match or
        /// any exception.
        /// </summary>
        public static bool IsAvailable(List<Element> elements, string parameterName)
        {
            try
            {
                if (elements == null || String.IsNullOrWhiteSpace(parameterName))
                    return false;

                bool isInstanceParameter = false;

                foreach (Element el in elements)
                {
                    Parameter par = ParameterUtils.GetParameter_InstanceOrType(el, parameterName, ref isInstanceParameter);
                    if (par != null && par.Definition.ParameterType == ParameterType.FamilyType)
                    {
                        return true;
                    }
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Grid data is gathered by the shared helper in CopyHostElementMarkCommand, filtered to
        /// FamilyType parameters. A type-level parameter or a blank name ends with false, so only
        /// instance parameters are replaced.
        /// </summary>
        public static bool ReplaceNestedType(UIApplication uiApp, System.Windows.Forms.DataGridView dg)
        {
            try
            {
                Document doc = uiApp.ActiveUIDocument.Document;

                string parameterName = null;
                List<Element> elements = null;
                Boolean isTypeParameter = false;
                Category category = null;

                if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isTypeParameter, ref category, ref parameterName, ref elements, ref dg, doc, ParameterType.FamilyType, true, true))
                {
                    if (isTypeParameter || String.IsNullOrWhiteSpace(parameterName))
                        return false;

                    return ReplaceNestedType(elements, parameterName, uiApp);
                }
            }
            catch { }

            return false;
        }

        public static Boolean ReplaceNestedType(List<Element> elements, string parameterName, UIApplication uiApp)
        {
            try
            {
                Document doc = uiApp.ActiveUIDocument.Document;
                bool isTypeParameter = false;
                
                // The query is lazy, so parameters are looked up only until the first element that
                // has one. First throws when no element has the parameter, and the catch turns
                // that into false.
                Parameter par = elements.Select(e => new
                                                {
                                                    e = e,
                                                    par = ParameterUtils.GetParameter_InstanceOrType(e, parameterName, ref isTypeParameter)
                                                })
                                                .Where(a => a.par != null)
                                                .Select(a => a.par)
                                                .First();

                if (par != null)
                {
                    // The element the parameter currently references supplies the category, so the
                    // picker offers types of the same category as the existing nested type. An
                    // empty value or a referenced element without a category ends with false.
                    Element el = NordeMex.ElementUtils.ParameterUtils.GetParameterValueAsElement(doc, par);
                    if (el != null && el.Category != null)
                    {
                        var type = Utilities.FamilySymbolSelectionUtils.PromptUserToSelectFamilySymbol(uiApp, (BuiltInCategory)el.Category.Id.IntegerValue, Tallenex.Mui.Localization.GetString("menuItemReplaceNestedType"));
                        if (type != null)
                        {
                            // Tracks whether at least one element accepted the new type id. The
                            // method returns false when no type was picked or no set succeeded.
                            bool setValues = false;
                            foreach (var e in elements)
                            {
                                Parameter pp = ParameterUtils.GetParameter_InstanceOrType(e, parameterName, ref isTypeParameter);

                                if (pp != null && ParameterUtils.SetParameterValue(pp, type.Id))
                                {
                                    setValues = true;
                                }
                            }
                            if (setValues)
                                return true;
                        }
                    }

                }
            }
            catch { }
            return false;
        }
    }
}
