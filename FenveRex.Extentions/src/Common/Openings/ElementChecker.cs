/*
 * Classifies Revit elements for opening work: which elements may cut a host, whether a family
 * instance counts as an IFC element, whether an opening is round, and whether a host is in a
 * horizontal category. The static ENABLE_IFC_ELEMENTS flag is shared by all callers and turns IFC
 * family instances on or off as cutting elements. Errors inside the checks are caught and answered
 * with false.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using FenveRex.Extentions.IFC;
using FenveRex.Extentions.Common.Openings.Serialization;
using NordeMex.ElementUtils;
using FenveRex.Extentions.CutOpening.PersistenceData;

namespace FenveRex.Extentions.Common.Openings
{
    public class ElementChecker
    {
        /// <summary>
        /// Mutable global switch: changing it affects IsTypeSupported and the pair-filling overload
        /// of IsElementIFCElement for every caller.
        /// </summary>
        public static bool ENABLE_IFC_ELEMENTS = true;

        /// <summary>
        /// Ducts, pipes, cable trays and conduits are accepted by their Revit class. Any other
        /// element is accepted only when the IFC switch is on and IsElementIFCElement accepts it.
        /// </summary>
        public static bool IsTypeSupported(Element oElement)
        {
            try
            {
                if (oElement is Autodesk.Revit.DB.Mechanical.Duct)
                {
                    return true;
                }
                else if (oElement is Autodesk.Revit.DB.Plumbing.Pipe)
                {
                    return true;
                }
                else if (oElement is Autodesk.Revit.DB.Electrical.CableTray)//BuiltInCategory.OST_CableTray
                {
                    return true;
                }
                else if (oElement is Autodesk.Revit.DB.Electrical.Conduit)     //BuiltInCategory.OST_Conduit
                {
                    return true;
                }
            }
            catch { }
            try
            {
                if (ENABLE_IFC_ELEMENTS)
                {
                    if (IsElementIFCElement(oElement))
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// A family instance counts as IFC when its category is one of the predefined cutting
        /// categories and IfcGeometry.GetInsertElementData returns data for it. Elements that are
        /// not family instances never count.
        /// </summary>
        public static bool IsElementIFCElement(Element el)
        {
            try
            {
                if (el is FamilyInstance)
                {
                    if (GlobalParametersOpenings.predefinedCategoriesCutting.Contains(el.Category.Id.IntegerValue))
                    {
                        // Built-in category ids are the integer values of the BuiltInCategory
                        // enum, so the cast recovers the category.
                        BuiltInCategory enum_BuiltInCategory = (BuiltInCategory)el.Category.Id.IntegerValue;
                        var inserElemData = IfcGeometry.GetInsertElementData(el, enum_BuiltInCategory, false);
                        if (inserElemData != null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// When the switch is on and insert data is found, this marks the pair's cutting element as
        /// IFC and stores the insert data, the IFC GUID and the element id on it. When no insert
        /// data is found, or the element fails the checks or throws, the IFC mark and data are
        /// cleared. oElementPair and its CuttingElement must not be null.
        /// </summary>
        public static bool IsElementIFCElement(Element el, ElementPair oElementPair)
        {
            bool status = false;
            try
            {
                if (el is FamilyInstance)
                {
                    if (GlobalParametersOpenings.predefinedCategoriesCutting.Contains(el.Category.Id.IntegerValue))
                    {
                        BuiltInCategory enum_BuiltInCategory = (BuiltInCategory)el.Category.Id.IntegerValue;
                        var inserElemData = IfcGeometry.GetInsertElementData(el, enum_BuiltInCategory, false);
                        if (inserElemData != null)
                        {
                            if (ENABLE_IFC_ELEMENTS)
                            {
                                oElementPair.CuttingElement.IsIFCElement = true;
                                oElementPair.CuttingElement.IFCElementData = inserElemData;
                                oElementPair.CuttingElement.IFC_GUID = ParameterUtils.GetParameterValueString(el, BuiltInParameter.IFC_GUID);
                                oElementPair.CuttingElement.Id = el.Id.IntegerValue;

                                return status;
                            }
                            else
                                return false;
                        }
                        else
                        {
                            status = true;
                        }
                    }
                }
            }
            catch { }
            oElementPair.CuttingElement.IsIFCElement = false;
            oElementPair.CuttingElement.IFCElementData = null;
            return status;
        }

        public static bool IsOpeningRound(Element opening)
        {
            try
            {

                // An opening is round when it carries the D parameter named in
                // GlobalParametersOpenings.
                Parameter par = ParameterUtils.GetParameter(opening, GlobalParametersOpenings.D_ParameterName);
                if (par != null)
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        public static bool IsHostHorizontalCategory(Element host)
        {
            try
            {
                // A host is horizontal when its category is in the predefined horizontal host set;
                // a null host or category gives false.
                if (host != null && host.Category != null && GlobalParametersOpenings.predefinedHorizontalHostCategotries.Contains(host.Category.Id.IntegerValue))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }
    }
}
