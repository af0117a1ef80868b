/*
 * Extension and static helpers that test whether a Revit element is an MEP element, move a fitting
 * or curve from the MEP systems its connectors report into a target system, and read the system or
 * pipe system type of curves and family instances. The three move methods share one sequence:
 * collect each connector's MEPSystem, remove the element (matched by UniqueId) from each, drop it
 * from the target if it is already there, then add its whole connector set to the target. The
 * GetSystemTypeId overloads wrap GetSystemType and turn a missing system into
 * ElementId.InvalidElementId. Most methods swallow exceptions, either returning a default or
 * logging through DebugUtils.
 */
using System;
using System.Collections.Generic;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace NordeMex.MepUtils
{
    public static class MepSystemUtils
    {
        /// <summary>
        /// Any MEPCurve counts as MEP; a FamilyInstance counts only with an MEPModel holding at
        /// least one connector; anything else, including null, or any exception, yields false.
        /// </summary>
        public static bool IsMepInstance(this Element element)
        {
            try
            {
                MEPCurve mepCurve = element as MEPCurve;

                if (mepCurve != null)
                {
                    return true;
                }

                FamilyInstance fi = element as FamilyInstance;

                // The checks run left to right so each one guards the member access that follows
                // it.
                if (fi != null &&
                    fi.MEPModel != null &&
                    fi.MEPModel.ConnectorManager != null &&
                    fi.MEPModel.ConnectorManager.Connectors != null &&
                    fi.MEPModel.ConnectorManager.Connectors.Size > 0
                    )
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Only FamilyInstance elements are handled; other elements return without any change, and
        /// exceptions are logged rather than rethrown.
        /// </summary>
        public static void MoveElement2MEPSystem(MEPCurve mainElement, Element element2Move)
        {
            try
            {
                if (element2Move == null) return;

                FamilyInstance elementFi = (element2Move as FamilyInstance);

                if (elementFi == null) return;
                if (elementFi.MEPModel.ConnectorManager == null) return;
                if (elementFi.MEPModel.ConnectorManager.Connectors == null) return;

                List<MEPSystem> mepSystems = new List<MEPSystem>();

                // One entry is added per connector, so a system shared by two connectors appears
                // twice; on the second pass the element is no longer found, es stays empty and
                // Remove is skipped.
                foreach (Connector c in elementFi.MEPModel.ConnectorManager.Connectors)
                {
                    mepSystems.Add(c.MEPSystem);
                }

                foreach (MEPSystem m in mepSystems)
                {
                    if (m != null)
                    {
                        var es = new ElementSet();
                        // The loop stops at the first match, so the set holds at most one element.
                        foreach (Element e in m.Elements)
                        {
                            if (e != null && e.UniqueId == element2Move.UniqueId)
                            {
                                es.Insert(e);
                                break;
                            }
                        }

                        if (es.Size > 0) m.Remove(ElementUtils.GeneralUtils.GetElementIds(es));
                    }
                }

                // By this point the element has already been removed from its old systems, so a
                // null target or a target without a system leaves it detached.
                if (mainElement == null) return;
                if (mainElement.MEPSystem == null) return;

                var es2 = new ElementSet();
                // This removes any remaining membership in the target so that the Add below starts
                // with the element absent from it.
                foreach (Element e in mainElement.MEPSystem.Elements)
                {
                    if (e != null && e.UniqueId == element2Move.UniqueId)
                    {
                        es2.Insert(e);
                        break;
                    }
                }

                if (es2.Size > 0) mainElement.MEPSystem.Remove(ElementUtils.GeneralUtils.GetElementIds(es2));


                // Every connector of the instance is added, not only the one facing mainElement.
                mainElement.MEPSystem.Add(elementFi.MEPModel.ConnectorManager.Connectors);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" MoveElement2MEPSystem(MEPCurve mainElement, Element element2Move)  ", ex);
            }
        }

        /// <summary>
        /// Same sequence as the MEPCurve overload, with the target system passed directly and the
        /// document regenerated before connector systems are read and again after the add. A null
        /// mepSystem makes the first regeneration throw, which is logged, so nothing is removed.
        /// </summary>
        public static void MoveElement2MEPSystem(MEPSystem mepSystem, Element element2Move)
        {
            try
            {
                if (element2Move == null) return;

                FamilyInstance elementFi = (element2Move as FamilyInstance);

                if (elementFi == null) return;
                if (elementFi.MEPModel.ConnectorManager == null) return;
                if (elementFi.MEPModel.ConnectorManager.Connectors == null) return;

                // Regeneration makes the connector and system membership read below reflect
                // earlier changes in the open transaction.
                ElementUtils.DocumentRefreshUtils.RegenerateDocument(mepSystem.Document);

                List<MEPSystem> mepSystems = new List<MEPSystem>();

                foreach (Connector c in elementFi.MEPModel.ConnectorManager.Connectors)
                {
                    mepSystems.Add(c.MEPSystem);
                }

                foreach (MEPSystem m in mepSystems)
                {
                    if (m != null)
                    {
                        var es = new ElementSet();
                        foreach (Element e in m.Elements)
                        {
                            if (e != null && e.UniqueId == element2Move.UniqueId)
                            {
                                es.Insert(e);
                                break;
                            }
                        }

                        if (es.Size > 0) m.Remove(ElementUtils.GeneralUtils.GetElementIds(es));
                    }
                }


                if (mepSystem == null) return;

                var es2 = new ElementSet();
                foreach (Element e in mepSystem.Elements)
                {
                    if (e != null && e.UniqueId == element2Move.UniqueId)
                    {
                        es2.Insert(e);
                        break;
                    }
                }


                if (es2.Size > 0) mepSystem.Remove(ElementUtils.GeneralUtils.GetElementIds(es2));


                mepSystem.Add(elementFi.MEPModel.ConnectorManager.Connectors);

                // Regenerating after the add lets later reads see the new membership.
                ElementUtils.DocumentRefreshUtils.RegenerateDocument(mepSystem.Document);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" MoveElement2MEPSystem(MEPSystem mepSystem, Element element2Move)  ", ex);
            }
        }

        /// <summary>
        /// Moves a curve into mepSystem using the curve's own connectors. Errors are logged and
        /// swallowed.
        /// </summary>
        public static void MoveElement2MEPSystemMEPCurve(MEPSystem mepSystem, MEPCurve element2Move)
        {
            try
            {
                if (element2Move == null) return;

                List<MEPSystem> mepSystems = new List<MEPSystem>();

                // Curves expose ConnectorManager directly rather than through an MEPModel.
                foreach (Connector c in element2Move.ConnectorManager.Connectors)
                {
                    mepSystems.Add(c.MEPSystem);
                }

                foreach (MEPSystem m in mepSystems)
                {
                    if (m != null)
                    {
                        var es = new ElementSet();
                        foreach (Element e in m.Elements)
                        {
                            if (e != null && e.UniqueId == element2Move.UniqueId)
                            {
                                es.Insert(e);
                                break;
                            }
                        }

                        if (es.Size > 0) m.Remove(ElementUtils.GeneralUtils.GetElementIds(es));
                    }
                }


                // As in the overloads above, a null target here leaves the curve removed from its
                // old systems and in no new one.
                if (mepSystem == null) return;

                var es2 = new ElementSet();
                foreach (Element e in mepSystem.Elements)
                {
                    if (e != null && e.UniqueId == element2Move.UniqueId)
                    {
                        es2.Insert(e);
                        break;
                    }
                }


                if (es2.Size > 0) mepSystem.Remove(ElementUtils.GeneralUtils.GetElementIds(es2));


                mepSystem.Add(element2Move.ConnectorManager.Connectors);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" MoveElement2MEPSystem(MEPSystem mepSystem, Element element2Move)  ", ex);
            }
        }

        /// <summary>
        /// Only connectors[0] is read, so an element whose connectors sit on different pipe systems
        /// reports just the first; a null or empty list, or an exception, gives
        /// UndefinedSystemType.
        /// </summary>
        public static PipeSystemType GetPipeSystemType(Element element)
        {
            PipeSystemType result = PipeSystemType.UndefinedSystemType;
            try
            {
                var connectors = ConnectorUtils.GetConnectors(element);

                if (connectors != null && connectors.Count > 0)
                {
                    result = connectors[0].PipeSystemType;
                }
            }
            catch
            {

            }

            return result;
        }

        /// <summary>
        /// A null curve throws on the property read, which is caught, so the result is null.
        /// </summary>
        public static MEPSystem GetSystemType(MEPCurve mepCurve)
        {
            try
            {
                return mepCurve.MEPSystem;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// The first connector with a non-null system wins; there is no try block, so exceptions
        /// from GetConnectors reach the caller.
        /// </summary>
        public static MEPSystem GetSystemType(FamilyInstance fi)
        {
            MEPSystem result = null;
            var connectors = ConnectorUtils.GetConnectors(fi);

            if (connectors != null && connectors.Count > 0)
            {
                foreach (Connector c in connectors)
                {
                    if (c != null && c.MEPSystem != null)
                    {
                        result = c.MEPSystem;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// InvalidElementId signals that the curve has no system or could not be read.
        /// </summary>
        public static ElementId GetSystemTypeId(MEPCurve mepCurve)
        {
            ElementId result = ElementId.InvalidElementId;
            MEPSystem mepSystem = GetSystemType(mepCurve);

            if (mepSystem != null)
            {
                result = mepSystem.Id;
            }
            return result;
        }

        /// <summary>
        /// InvalidElementId signals that no connector of the instance reports a system.
        /// </summary>
        public static ElementId GetSystemTypeId(FamilyInstance fi)
        {
            ElementId result = ElementId.InvalidElementId;
            MEPSystem mepSystem = GetSystemType(fi);

            if (mepSystem != null)
            {
                result = mepSystem.Id;
            }
            return result;
        }
    }
}
