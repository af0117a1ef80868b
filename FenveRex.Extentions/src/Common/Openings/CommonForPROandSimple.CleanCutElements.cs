/*
 * Trims a cut's element pairs in two passes. First it drops every pair whose cutting and host ids
 * repeat an earlier pair. Then, when documents are given, it resolves hosts through
 * CommonCutOpening.GetHost and marks pairs whose host is a structural foundation that is not a
 * Floor. The flag passed by reference is only ever set to true here and never cleared.
 */
using FenveRex.Extentions.CutOpening.PersistenceData;
namespace FenveRex.Extentions.Common.Openings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Autodesk.Revit.DB;

    using FenveRex.Extentions.Common;
    using FenveRex.Extentions.Common.Openings.Serialization;
    using FenveRex.Extentions.BID.Openings;
    using FenveRex.Extentions.ExplodeWall;

    using NordeMex.GlobalConstants;
    using NordeMex.Geometry;
    using NordeMex.ElementUtils;
    using NordeMex.Utilities;

    using Autodesk.Revit.ApplicationServices;

    /// <summary>
    /// The piece of CommonForPROandSimple that works on the older cut-opening model (CORvtCut's pairs).
    /// </summary>
    public static partial class CommonForPROandSimple
    {
        #region General methods
        public static void CleanCutElementsFromDublicatesAndNotSupportedElements(CORvtCut cut, List<Document> allDocuments,
            ref bool notSupportedHostElements)
        {
            #region Dublicates

            // Maps each cutting element id to the host ids already paired with it, e.g. pairs
            // (5,10), (5,11), (5,10) leave 5 → [10, 11] and mark the third pair.
            Dictionary<int, List<int>> dElementPairs = new Dictionary<int, List<int>>();

            List<ElementPair> elementsToDelete = new List<ElementPair>();

            foreach (var oElementPair in cut.Elements)
            {
                if (!dElementPairs.ContainsKey(oElementPair.CuttingElement.Id))
                {
                    dElementPairs.Add(oElementPair.CuttingElement.Id, new List<int>() { oElementPair.HostElement.Id });
                }
                else
                {
                    bool notFound = true;

                    foreach (var item in dElementPairs[oElementPair.CuttingElement.Id])
                    {
                        if (item == oElementPair.HostElement.Id)
                        {
                            elementsToDelete.Add(oElementPair);
                            notFound = false;
                            break;
                        }
                    }

                    if (notFound)
                    {
                        dElementPairs[oElementPair.CuttingElement.Id].Add(oElementPair.HostElement.Id);
                    }
                }
            }

            // Pairs are removed only after the loop has finished enumerating cut.Elements; any
            // exception from a removal is ignored.
            foreach (var item in elementsToDelete)
            {
                try
                {
                    cut.Elements.Remove(item);
                }
                catch
                {
                }
            }

            #endregion Dublicates

            #region NotSupported Host Elements

            // A new list, so the duplicates already removed are not removed a second time by the
            // final loop.
            elementsToDelete = new List<ElementPair>();

            if (allDocuments != null)
            {
                foreach (var oElementPair in cut.Elements)
                {
                    Element oElement = CommonCutOpening.GetHost(oElementPair, allDocuments);
                    // Any exception while checking a host, such as one with no category, skips
                    // that pair.
                    try
                    {
                        if (oElement != null)
                        {
                            if (oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors ||
                                oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation ||
                                oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs ||
                                oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings ||
                                oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
                            {
                                // A foundation host is kept only when it is a Floor, such as a
                                // foundation slab; any other foundation element marks the pair.
                                if (oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation &&
                                    !(oElement is Floor))
                                {
                                    elementsToDelete.Add(oElementPair);
                                }
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // The flag is raised only when at least one pair was marked and the marked pairs
                // number as many as all remaining pairs.
                if (elementsToDelete.Count != 0 &&
                    cut.Elements.Count != 0 &&
                    elementsToDelete.Count == cut.Elements.Count)
                {
                    notSupportedHostElements = true;
                }
            }

            #endregion NotSupported Host Elements

            // When allDocuments is null this list is empty and nothing more is removed.
            foreach (var item in elementsToDelete)//delete from allocated
            {
                try
                {
                    cut.Elements.Remove(item);
                }
                catch
                {
                }
            }
        }
        #endregion General methods
    }
}
