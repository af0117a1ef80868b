/*
 * Builds flat lists of an element's solids, with or without their transforms, by appending to a
 * list the caller passes in. A null list is replaced with a new one, and because it is passed by
 * ref the caller gets that list back. The element's own solids come first. With recursion on, each
 * subcomponent is then visited depth first, so nested family geometry follows the solids of its
 * parent.
 */
using System;
using System.Collections.Generic;
using NordeMex.Geometry;
using Autodesk.Revit.DB;

namespace NordeMex.ElementUtils.GeometryUtils
{
    public static class SolidExtensionUtils
    {
        /// <summary>
        /// The options apply only to this element's own solids. Recursive calls for subcomponents
        /// pass no options, so nested solids use the collector's handling of null.
        /// </summary>
        public static void GetSolidsAndTransforms(this Element element, ref List<Tuple<Transform, Solid>> solids, bool recursive, Options opt = null)
        {
            if (solids == null)
            {
                solids = new List<Tuple<Transform, Solid>>();
            }
            var lst = SolidUtilities.GetSolidsAndTransforms(element, opt);
            foreach (var tuple in lst)
            {
                solids.Add(tuple);
            }
            if (recursive)
            {
                FamilyInstance familyInstance = element as FamilyInstance;
                if (familyInstance != null)
                {
                    var subcomponents = SubComponentsUtils.GetSubComponents(familyInstance);
                    if (subcomponents != null)
                    {
                        foreach (var subcomponent in subcomponents)
                        {
                            // The same list is shared through every level, so all solids gather in
                            // one list in visit order.
                            subcomponent.GetSolidsAndTransforms(ref solids, recursive);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Here the cast is not checked, so an element that is not a FamilyInstance reaches
        /// GetSubComponents as null. The recursion goes ahead only when a non-empty list comes
        /// back.
        /// </summary>
        public static void GetSolids(this Element element, ref List<Solid> solids, bool recursive)
        {
            if (solids == null)
            {
                solids = new List<Solid>();
            }
            var lst = SolidUtilities.GetSolids(element);
            foreach (var solid in lst)
            {
                solids.Add(solid);
            }
            if (recursive)
            {
                FamilyInstance familyInstance = element as FamilyInstance;
                var subcomponents = SubComponentsUtils.GetSubComponents(familyInstance);
                if (subcomponents != null && subcomponents.Count > 0 )
                {
                    foreach (var subcomponent in subcomponents)
                    {
                        subcomponent.GetSolids(ref solids, recursive);
                    }
                }
            }
        }
    }
}
