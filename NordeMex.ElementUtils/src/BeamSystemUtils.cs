/*
 * Helpers for structural beam systems. One collects a system's beams into an ElementSet; the other
 * filters an element list down to beam systems whose beam type's family name passes
 * StringUtils.CompareByLeft.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;
using NordeMex.Utilities;

namespace NordeMex.ElementUtils
{
    public class BeamSystemUtils
    {
        /// <summary>
        /// Resolves each beam id to its element and inserts it into an ElementSet that is created
        /// on the first hit. The result is null, not empty, when there are no beams, none resolve,
        /// or an exception occurs, including for a null beamSystem.
        /// </summary>
        public static ElementSet GetAllBeamsAsElementSet(BeamSystem beamSystem)
        {
            ElementSet toReturn = null;
            try
            {
                ICollection<ElementId> memeberBeamsIds = beamSystem.GetBeamIds();
                if (memeberBeamsIds != null && memeberBeamsIds.Count > 0)
                {
                    Element el;
                    foreach (ElementId beamId in memeberBeamsIds)
                    {
                        if (beamId != null)
                        {
                            el = CollectorUtils.GetElement(beamSystem.Document, beamId);
                            if (el != null)
                            {
                                if (toReturn == null)
                                    toReturn = new ElementSet();
                                toReturn.Insert(el);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return toReturn;
        }

        /// <summary>
        /// Keeps the elements that are BeamSystems with a BeamType and Family whose name passes
        /// CompareByLeft against desiredBeamsFamilyNameStart. A null or empty list, a blank prefix,
        /// or an exception gives a new empty list.
        /// </summary>
        public static List<Element> FilterBeamSystemsList(List<Element> beamSystems, string desiredBeamsFamilyNameStart)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmpty<Element>(beamSystems) && !string.IsNullOrWhiteSpace(desiredBeamsFamilyNameStart))
                {
                    return beamSystems.FindAll(x => x != null && x is BeamSystem && (x as BeamSystem).BeamType != null
                        && (x as BeamSystem).BeamType.Family != null && StringUtils.CompareByLeft(((x as BeamSystem).BeamType.Family).Name,desiredBeamsFamilyNameStart));
                }
            }
            catch
            {
            }
            return new List<Element>();
        }
    }
}
