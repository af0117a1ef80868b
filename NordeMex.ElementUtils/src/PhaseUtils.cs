/*
 * Finds the Phase an element was created in, or a Phase by name. The two GetPhase overloads first
 * try the element's CreatedPhaseId. Otherwise they read an ElementId from a chain of phase
 * parameters, stop at the first one that gives a valid id, and resolve that id through
 * CollectorUtils.GetElement. All three methods swallow any exception and return null instead of
 * throwing.
 */
using Autodesk.Revit.DB;

namespace NordeMex.ElementUtils
{
    public class PhaseUtils
    {
        /// <summary>
        /// Returns null when no phase can be resolved. The empty catch below does no logging, so
        /// failures in CollectorUtils or ParameterUtils are silent.
        /// </summary>
        public static Phase GetPhase(Autodesk.Revit.DB.Element element)
        {
            Phase output = null;
            try
            {
                // The fast path is taken for any non-null element with a valid CreatedPhaseId. The
                // parameter chain runs only for a null element or an invalid id.
                if (element != null && (element.CreatedPhaseId != Autodesk.Revit.DB.ElementId.InvalidElementId))
                {
                    // The as-cast leaves output null when the id resolves to an element that is
                    // not a Phase.
                    output = CollectorUtils.GetElement(element.Document, element.CreatedPhaseId) as Phase;
                }
                else
                {
                    // Fallback order is PHASE_CREATED, ROOM_PHASE, ROOM_PHASE_ID, then a parameter
                    // named "Phase". Each later step runs only while p is null or id is still
                    // InvalidElementId.
                    Autodesk.Revit.DB.ElementId id = Autodesk.Revit.DB.ElementId.InvalidElementId;
                    Autodesk.Revit.DB.Parameter p = ParameterUtils.GetParameter(element, Autodesk.Revit.DB.BuiltInParameter.PHASE_CREATED);

                    if (p != null && p.StorageType == Autodesk.Revit.DB.StorageType.ElementId)
                    {
                        id = p.AsElementId();
                    }
                    else
                    {
                        // Clearing p marks a missing or non-ElementId parameter as absent, so the
                        // next check moves on to the following source.
                        p = null;
                    }

                    if (p == null || id == Autodesk.Revit.DB.ElementId.InvalidElementId)
                    {
                        p = ParameterUtils.GetParameter(element, Autodesk.Revit.DB.BuiltInParameter.ROOM_PHASE);

                        if (p != null && p.StorageType == Autodesk.Revit.DB.StorageType.ElementId)
                        {
                            id = p.AsElementId();
                        }
                        else
                        {
                            p = null;
                        }
                    }

                    if (p == null || id == Autodesk.Revit.DB.ElementId.InvalidElementId)
                    {
                        p = ParameterUtils.GetParameter(element, Autodesk.Revit.DB.BuiltInParameter.ROOM_PHASE_ID);

                        if (p != null && p.StorageType == Autodesk.Revit.DB.StorageType.ElementId)
                        {
                            id = p.AsElementId();
                        }
                        else
                        {
                            p = null;
                        }
                    }

                    if (p == null || id == Autodesk.Revit.DB.ElementId.InvalidElementId)
                    {
                        p = ParameterUtils.GetParameter(element, "Phase");
                    }

                    // A phase is resolved only when the last parameter read has ElementId storage
                    // and a valid id was read along the chain; otherwise output stays null.
                    if (p != null && p.StorageType == Autodesk.Revit.DB.StorageType.ElementId && id != Autodesk.Revit.DB.ElementId.InvalidElementId)
                    {
                        output = CollectorUtils.GetElement(element.Document, id) as Phase;
                    }
                }
            }
            catch
            {
            }
            return output;
        }

        /// <summary>
        /// Overload resolution picks this method when the argument's static type is FamilyInstance.
        /// It repeats the lookup chain of GetPhase(Element) on the instance and resolves the result
        /// through the instance's Document.
        /// </summary>
        public static Phase GetPhase(Autodesk.Revit.DB.FamilyInstance familyInstance)
        {
            Phase output = null;
            try
            {
                if (familyInstance != null && familyInstance.CreatedPhaseId != null)
                {
                    output = CollectorUtils.GetElement(familyInstance.Document, familyInstance.CreatedPhaseId) as Phase;
                }
                else
                {
                    Autodesk.Revit.DB.ElementId id = Autodesk.Revit.DB.ElementId.InvalidElementId;
                    Autodesk.Revit.DB.Parameter p = ParameterUtils.GetParameter(familyInstance, Autodesk.Revit.DB.BuiltInParameter.PHASE_CREATED);

                    if (p != null && p.StorageType == Autodesk.Revit.DB.StorageType.ElementId)
                    {
                        id = p.AsElementId();
                    }
                    else
                    {
                        p = null;
                    }

                    if (p == null || id == Autodesk.Revit.DB.ElementId.InvalidElementId)
                    {
                        p = ParameterUtils.GetParameter(familyInstance, Autodesk.Revit.DB.BuiltInParameter.ROOM_PHASE);

                        if (p != null && p.StorageType == Autodesk.Revit.DB.StorageType.ElementId)
                        {
                            id = p.AsElementId();
                        }
                        else
                        {
                            p = null;
                        }
                    }

                    if (p == null || id == Autodesk.Revit.DB.ElementId.InvalidElementId)
                    {
                        p = ParameterUtils.GetParameter(familyInstance, Autodesk.Revit.DB.BuiltInParameter.ROOM_PHASE_ID);

                        if (p != null && p.StorageType == Autodesk.Revit.DB.StorageType.ElementId)
                        {
                            id = p.AsElementId();
                        }
                        else
                        {
                            p = null;
                        }
                    }

                    if (p == null || id == Autodesk.Revit.DB.ElementId.InvalidElementId)
                    {
                        p = ParameterUtils.GetParameter(familyInstance, "Phase");
                    }

                    if (p != null && p.StorageType == Autodesk.Revit.DB.StorageType.ElementId && id != Autodesk.Revit.DB.ElementId.InvalidElementId)
                    {
                        output = CollectorUtils.GetElement(familyInstance.Document, id) as Phase;
                    }
                }
            }
            catch
            {
            }
            return output;
        }

        /// <summary>
        /// Returns the first phase, in document order, whose Name equals phaseName exactly (ordinal
        /// and case-sensitive). Returns null when nothing matches, when the document has no phases,
        /// or when doc is null and reading doc.Phases throws.
        /// </summary>
        public static Phase GetPhaseByNameFromDoc(string phaseName, Document doc)
        {
            Phase output = null;
            try
            {
                if (doc.Phases != null && doc.Phases.Size > 0)
                {
                    foreach (Phase p in doc.Phases)
                    {
                        if (p.Name == phaseName)
                        {
                            output = p;
                            break;
                        }
                    }
                }
            }
            catch
            {
            }

            return output;
        }
    }
}
