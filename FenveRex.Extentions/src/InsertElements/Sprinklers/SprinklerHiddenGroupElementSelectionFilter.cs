/*
 * A selection filter that accepts only family instances of category -2008099 that carry group
 * data, and rejects every reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using NordeMex.ElementUtils;
using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using NordeMex.MepUtils;
using NordeMex.Utilities;
using NordeMex.GlobalConstants;
using static NordeMex.ElementUtils.SelectionFilter;
using FenveRex.Extentions.InsertElements.Grouping;
using FenveRex.Extentions.InsertElements.VirtualGrid.Binding;
using FenveRex.Extentions.InsertElements.VirtualGrid.Schemas;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace FenveRex.Extentions.InsertElements.Sprinklers
{
    public class SprinklerHiddenGroupElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            // Null elements, elements with no category and elements of any other category are
            // turned away before any group lookup.
            if (element == null || element.Category == null || element.Category.Id.IntegerValue != -2008099)
                return false;
            if (element is FamilyInstance)
            {
                FamilyInstance fi = element as FamilyInstance;
                if (fi != null)
                    try
                    {
                        // Either marker being valid is enough, so an element with a valid group id
                        // but an invalid group name still passes; an exception from either lookup
                        // rejects it.
                        if (RvtGroup.GetGroupID(fi) != "--INVALID--" ||
                            RvtGroup.GetGroup(fi) != "-INVALID_GROUP-")
                            return true;
                    }
                    catch
                    {
                    }
            }
            return false;
        }

        /// <summary>
        /// References are never accepted, so picks can only land on whole elements.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
