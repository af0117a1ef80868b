/*
 * Matches openings from stored XML data against openings read from the model. Both are held as
 * ElementPair trees, where a joined opening lists the pairs it was merged from in SubOpenings.
 * IsEqual decides whether two single pairs describe the same opening. IsEqualOrSubOpening and
 * IsEqualSubOpening apply it down the model side's SubOpenings tree, and GetLowestLevelOpenings
 * flattens a tree to its leaves. Exceptions are caught and answered with false or the list built
 * so far.
 */
using System.Collections.Generic;
using FenveRex.Extentions.Common.Openings.Serialization;
using FenveRex.Extentions.CutOpening.PersistenceData;

namespace FenveRex.Extentions.Common.Openings
{
    public static class CutOutComparer
    {
        /// <summary>
        /// Joined means the pair has at least one sub-opening; a null pair, or a null or empty
        /// SubOpenings list, counts as not joined.
        /// </summary>
        public static bool IsOpeningJoined(ElementPair elPair)
        {
            try
            {
                if (elPair != null)
                {
                    if (elPair.SubOpenings == null) return false;
                    if (elPair.SubOpenings.Count == 0) return false;
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Flattens a joined opening to its leaf pairs in depth-first order: for A with SubOpenings
        /// [B, C] and B with [D], the result is [D, C]. A pair that is not joined, null included,
        /// comes back as a one-entry list.
        /// </summary>
        public static List<ElementPair> GetLowestLevelOpenings(ElementPair oElementPair2)
        {
            List<ElementPair> lowestLevelOpenings = new List<ElementPair>();
            try
            {
                GetLowestLevel(oElementPair2, ref lowestLevelOpenings);
            }
            catch { }
            return lowestLevelOpenings;
        }

        public static void GetLowestLevel(ElementPair oElementPair2, ref List<ElementPair> lowestLevelOpenings)
        {
            if (IsOpeningJoined(oElementPair2))
            {
                foreach (var oElementPair in oElementPair2.SubOpenings)
                {
                    GetLowestLevel(oElementPair, ref lowestLevelOpenings);
                }
            }
            else
            {
                lowestLevelOpenings.Add(oElementPair2);
            }
        }

        public static bool IsEqual(ElementPair xmlOpening, ElementPair rvtOpening)
        {
            try
            {
                if (xmlOpening != null && rvtOpening != null)
                {
                    // The two pairs must first agree on the Main category name, the Main
                    // CutCategoryName and the Id of both Main and Linked; GUIDs are only checked
                    // after that.
                    if (xmlOpening.Main.Category.Name == rvtOpening.Main.Category.Name
                        && xmlOpening.Main.CutCategoryName == rvtOpening.Main.CutCategoryName
                        && xmlOpening.Linked.Id == rvtOpening.Linked.Id
                        && xmlOpening.Main.Id == rvtOpening.Main.Id)
                    {
                        // A GUID on the XML side is compared case-insensitively with the model's
                        // GUID, or with its uId when that GUID is blank. If the model side has
                        // neither, or the XML side has no GUID, the ids alone decide.
                        if (!string.IsNullOrWhiteSpace(xmlOpening.Main.GUID))
                        {
                            if (!string.IsNullOrWhiteSpace(rvtOpening.Main.GUID))
                            {
                                if (xmlOpening.Main.GUID.ToLower() != rvtOpening.Main.GUID.ToLower())
                                    return false;
                            }
                            else if (!string.IsNullOrWhiteSpace(rvtOpening.Main.uId) && xmlOpening.Main.GUID.ToLower() != rvtOpening.Main.uId.ToLower())
                            {
                                return false;
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(xmlOpening.Linked.GUID))
                        {
                            if (!string.IsNullOrWhiteSpace(rvtOpening.Linked.GUID))
                            {
                                if (xmlOpening.Linked.GUID.ToLower() != rvtOpening.Linked.GUID.ToLower())
                                    return false;
                            }
                            else if (!string.IsNullOrWhiteSpace(rvtOpening.Linked.uId) && xmlOpening.Linked.GUID.ToLower() != rvtOpening.Linked.uId.ToLower())
                            {
                                return false;
                            }
                        }

                        return true;
                    }

                    // Pairs whose ids differ can still match as IFC elements, with the same
                    // non-null IFC_GUID and the same Linked Id.
                    if (xmlOpening.IsIFCElement && xmlOpening.IFC_GUID != null && xmlOpening.IFC_GUID == rvtOpening.IFC_GUID && xmlOpening.Linked.Id == rvtOpening.Linked.Id)
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// True when rvtOpening itself, or any pair nested below it in SubOpenings, equals
        /// xmlOpening; the search is depth-first.
        /// </summary>
        public static bool IsEqualOrSubOpening(ElementPair xmlOpening, ElementPair rvtOpening)
        {
            try
            {
                if (IsEqual(xmlOpening, rvtOpening))
                    return true;
                if (rvtOpening.SubOpenings != null && rvtOpening.SubOpenings.Count > 0)
                {
                    foreach (var oOpening in rvtOpening.SubOpenings)
                    {
                        if (IsEqualOrSubOpening(xmlOpening, oOpening))
                            return true;
                    }
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Same search, but rvtOpening itself is skipped: only its sub-openings and their
        /// descendants are compared.
        /// </summary>
        public static bool IsEqualSubOpening(ElementPair xmlOpening, ElementPair rvtOpening)
        {
            try
            {
                if (xmlOpening != null && rvtOpening != null)
                {
                    if (rvtOpening.SubOpenings != null && rvtOpening.SubOpenings.Count > 0)
                    {
                        foreach (var oOpening in rvtOpening.SubOpenings)
                        {
                            if (IsEqualOrSubOpening(xmlOpening, oOpening))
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
