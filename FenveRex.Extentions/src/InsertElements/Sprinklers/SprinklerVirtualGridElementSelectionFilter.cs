/*
 * A selection filter for category -2000151 that accepts a stand-alone family instance or a family
 * symbol when the type's virtual grid subcomponent parameter equals the sprinkler value. It
 * rejects every reference.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using NordeMex.MepUtils;
using NordeMex.Utilities;
using FenveRex.Extentions.InsertElements.Grouping;
using FenveRex.Extentions.InsertElements.VirtualGrid;

namespace FenveRex.Extentions.InsertElements.Sprinklers
{
    public class SprinklerVirtualGridElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            if (element != null)
            {
                // An element without a category is rejected before the category id is read.
                if (element.Category == null)
                    return false;
                if (element.Category.Id.IntegerValue == -2000151)
                {
                    if (element is FamilyInstance)
                    {
                        FamilyInstance fi = element as FamilyInstance;
                        List<Element> subCmpts = SubComponentsUtils.GetSubComponents(fi);
                        // An instance passes this check only when GetSubComponents returns null
                        // and it has no super component, so nested members and hosts with
                        // subcomponents are rejected.
                        if (fi != null && subCmpts == null && fi.SuperComponent == null)
                        {
                            try
                            {
                                // The value is read from the instance's symbol, so every instance
                                // of one type gets the same answer; an exception from the lookup
                                // just leaves the element rejected.
                                if (ParameterUtils.GetParameter(fi.Symbol, GlobalParametersVG.VirtualGridSubComponentParameter).AsString() ==
                                    GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                                    return true;
                            }
                            catch
                            {
                                //no need to do anything
                            }
                        }
                    }
                    else if (element is FamilySymbol)
                    {
                        // Family symbols are matched directly on their own parameter, with no
                        // subcomponent checks.
                        FamilySymbol fs = element as FamilySymbol;
                        try
                        {
                            if (ParameterUtils.GetParameter(fs, GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                                return true;
                        }
                        catch
                        {
                            //no need to do anything
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// References are never accepted, so only whole elements can be picked.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
