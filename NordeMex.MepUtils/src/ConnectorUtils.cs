/*
 * Static helpers for Revit MEP connectors. They read an element's connectors, find connectors at a
 * point, group connectors by direction, and connect, disconnect or resize them. Most lookups go
 * through GetConnectors(Element) and GetConnectors(ConnectorSet), which return null rather than an
 * empty list when there is nothing to return. Point searches go through
 * GetConnectorsAtPoint(Document, XYZ), which gathers nearby elements and keeps connectors within
 * 0.001 of the point, so several connect and disconnect helpers act only when exactly two
 * connectors are found. Most methods catch exceptions, pass some to DebugUtils.WriteLine, and
 * return null, 0, false, Invalid or a partial list, so callers must check results. Methods that
 * connect, disconnect or set sizes change the model and need an open transaction.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using NordeMex.Utilities;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Plumbing;

#endregion

namespace NordeMex.MepUtils
{
    /// <summary>
    /// Has no fields, so no state is shared between calls. The connection helpers work on whatever
    /// connectors the lookup methods find in the model at the moment of the call.
    /// </summary>
    public class ConnectorUtils
    {
        #region Methods

        /// <summary>
        /// Finds connectors of other elements that lie at this connector's origin. The document
        /// search also returns the connector itself and any other connector of the same owner at
        /// that point, and comparing owner UniqueId drops them all. If the search returns null, the
        /// foreach throws and the catch makes the method return null.
        /// </summary>
        public static List<Connector> GetConnectorsAtOriginPoint(Connector connector)
        {
            try
            {
                var otherConnectors = new List<Connector>();
                var atPoint = GetConnectorsAtPoint(connector.Owner.Document, connector.Origin);
                foreach (var c in atPoint)
                {
                    if (c.Owner.UniqueId != connector.Owner.UniqueId)
                    {
                        otherConnectors.Add(c);
                    }
                }
                return otherConnectors;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Reads Origin inside a try, so a connector whose origin cannot be read gives null instead
        /// of an exception. The direction-filtered GetConnectors overload tests for that null.
        /// </summary>
        public static XYZ GetConnectorOrigin(Connector connector)
        {
            try
            {
                return connector.Origin;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectorOrigin(Connector connector)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Takes connectors from an MEPCurve's own ConnectorManager, or from a family instance's
        /// MEPModel.ConnectorManager. Any other element type gives null. So does an instance whose
        /// MEPModel is null, because the dereference throws and is caught. An existing but empty
        /// set also gives null, because GetConnectors(ConnectorSet) returns null for size 0, so
        /// callers must test for null and not only Count.
        /// </summary>
        public static List<Connector> GetConnectors(Element element)
        {
            try
            {
                var mepCurve = element as MEPCurve;
                if (mepCurve != null)
                {
                    return GetConnectors(mepCurve.ConnectorManager.Connectors);
                }

                var distribution = element as FamilyInstance;
                if (distribution != null)
                {
                    return GetConnectors(distribution.MEPModel.ConnectorManager.Connectors);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectors(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Gives the same list as GetConnectors(Element) for a family instance, but null-checks
        /// each link of MEPModel.ConnectorManager.Connectors first. A missing part, an empty set or
        /// any exception returns null without logging. Null entries in the set are skipped.
        /// </summary>
        public static List<Connector> GetElementsMepConnectors(FamilyInstance element)
        {
            if (element != null)
            {
                try
                {
                    FamilyInstance fi = element;
                    if (fi != null && fi.MEPModel != null && fi.MEPModel.ConnectorManager != null
                        && fi.MEPModel.ConnectorManager.Connectors != null && fi.MEPModel.ConnectorManager.Connectors.Size > 0)
                    {
                        //From this connector manager connectors can be get.   
                        MEPModel mepcm = fi.MEPModel;
                        ConnectorManager cm = mepcm.ConnectorManager;
                        var connectors = new List<Connector>();
                        foreach (Connector con in cm.Connectors)
                        {
                            if (con != null)
                            {
                                connectors.Add(con);
                            }
                        }
                        return connectors;
                    }
                }
                catch
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the connectors of the curve's MEPSystem through the system's ConnectorManager, not
        /// the curve's own ConnectorManager. A curve with no system, or a system whose connector
        /// set is empty, gives null.
        /// </summary>
        public static List<Connector> GetMEPCurveConnectors(MEPCurve element)
        {
            try
            {
                if (element != null && element.MEPSystem != null && element.MEPSystem.ConnectorManager != null
                    && element.MEPSystem.ConnectorManager.Connectors != null && element.MEPSystem.ConnectorManager.Connectors.Size > 0)
                {
                    //From this connector manager connectors can be get.   
                    ConnectorManager cm = element.MEPSystem.ConnectorManager;
                    var connectors = new List<Connector>();

                    foreach (Connector con in cm.Connectors)
                    {
                        if (con != null)
                        {
                            connectors.Add(con);
                        }
                    }
                    return connectors;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetMEPCurveConnectors(MEPCurve element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Copies a ConnectorSet into a List and skips null entries. A null set and an empty set
        /// both return null rather than an empty list. This is the source of the null results that
        /// most callers in this class check for.
        /// </summary>
        public static List<Connector> GetConnectors(ConnectorSet connectorSet)
        {
            if (connectorSet != null && connectorSet.Size > 0)
            {
                try
                {
                    var connectors = new List<Connector>();
                    foreach (Connector con in connectorSet)
                    {
                        if (con != null)
                        {
                            connectors.Add(con);
                        }
                    }
                    return connectors;
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine(" aaaa  ", ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Splits the instance's connectors into groups whose BasisZ directions pass
        /// VectorUtils.IsCollinearVectors with tolerance 0.001. Each later connector joins the
        /// first group holding any one member it matches, or else starts a new group, so the
        /// grouping depends on connector order. For c0, c1, c2 where c1 matches c0 and c2 matches
        /// neither, the result is [[c0, c1], [c2]]. Returns null when there are no connectors or on
        /// any exception.
        /// </summary>
        public static List<List<Connector>> GetConnectorsCollinear(FamilyInstance familyInstance)
        {
            try
            {
                var groups = new List<List<Connector>>();

                List<Connector> lConnectors = GetConnectors(familyInstance);
                if (lConnectors == null || lConnectors.Count == 0)
                {
                    return null;
                }
                // The first connector seeds the first group, so the loop below always has at least
                // one group to compare against.
                var firstGroup = new List<Connector>();
                firstGroup.Add(lConnectors[0]);
                groups.Add(firstGroup);
                for (int i = 1; i < lConnectors.Count; i++)
                {
                    bool alreadyAdded = false;
                    Connector connector = lConnectors[i];
                    for (int j = 0; j < groups.Count; j++)
                    {
                        var group = groups[j];

                        foreach (Connector grouped in group)
                        {
                            if (VectorUtils.IsCollinearVectors(grouped.CoordinateSystem.BasisZ, connector.CoordinateSystem.BasisZ, 0.001))
                            {
                                group.Add(connector);
                                alreadyAdded = true;
                            }

                            // Stops scanning this group once the connector is placed, so one match
                            // is enough to join.
                            if (alreadyAdded)
                            {
                                break;
                            }
                        }
                        // Also leaves the loop over groups; without this a later group could add
                        // the same connector a second time.
                        if (alreadyAdded)
                        {
                            break;
                        }
                    }
                    // No member of any group matched, so the connector opens a group of its own.
                    if (!alreadyAdded)
                    {
                        var group = new List<Connector>();
                        group.Add(connector);
                        groups.Add(group);
                    }
                }
                return groups;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Concatenates, for each connector of the element, the elements returned by
        /// GetConnectedElements(Connector, checkCategory). A neighbour reached through two
        /// connectors appears twice, because duplicates are not removed. An element without
        /// connectors makes GetConnectors return null, the loop throws and null is returned.
        /// </summary>
        public static List<Element> GetConnectedElements(Element element, BuiltInCategory? checkCategory = null)
        {
            try
            {
                var conecctedElements = new List<Element>();
                List<Connector> conns = GetConnectors(element);
                foreach (Connector conn in conns)
                {
                    List<Element> connected = GetConnectedElements(conn, checkCategory);
                    if (connected != null && connected.Count > 0)
                    {
                        foreach (Element e in connected)
                        {
                            if (e != null)
                            {
                                conecctedElements.Add(e);
                            }
                        }
                    }
                }
                return conecctedElements;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectedElements(Element element, Nullable<BuiltInCategory> checkCategory = null)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the owners of the connectors in AllRefs, leaving out the connector's own owner
        /// by UniqueId. When a category is given and AllRefs is empty, a spatial fallback runs
        /// instead. It counts elements of that category in the
        /// GetFilteredElementCollectorByPointCubic collector around the origin with 0.001, and adds
        /// one only if exactly one is found.
        /// </summary>
        public static List<Element> GetConnectedElements(Connector conn, BuiltInCategory? checkCategory = null)
        {
            try
            {
                var conecctedElements = new List<Element>();
                Element own = conn.Owner;
                // The fallback runs only for a connector with no references. Once AllRefs has
                // entries, the category is ignored and only real connections are returned.
                if (checkCategory != null && conn.AllRefs.Size == 0)
                {
                    FilteredElementCollector col =
                        FilteredElementCollectorUtils.GetFilteredElementCollectorByPointCubic(own.Document, conn.Origin, 0.001);

                    BuiltInCategory bic = (BuiltInCategory)checkCategory;

                    // WhereElementIsNotElementType keeps placed elements only, so family types of
                    // the category do not count toward the exactly-one rule.
                    List<Element> elements = col.OfCategory(bic).WhereElementIsNotElementType().ToList();
                    if (elements.Count == 1)
                    {
                        conecctedElements.Add(elements[0]);
                    }
                }
                // For a connector with no references this loop adds nothing, so any result from
                // the fallback stands alone.
                foreach (Connector c in conn.AllRefs)
                {
                    Element other = c.Owner;
                    if (own.UniqueId != other.UniqueId)
                    {
                        conecctedElements.Add(other);
                    }
                }
                return conecctedElements;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Orders the first two connectors of a fitting by comparing each connector's BasisZ with
        /// the unit vector from that connector to the fitting's location point. Key 0 gets the
        /// connector whose BasisZ equals that vector, and key 1 gets the other. For example, a
        /// connector at (0,0,0) with BasisZ (1,0,0) and a location at (1,0,0) gives vector (1,0,0),
        /// so that connector becomes key 0. Returns null when the location is not a point, when
        /// both connectors lie within 0.0001 of it, or when fewer than two connectors are passed,
        /// because the index throws.
        /// </summary>
        public static Dictionary<int, Connector> GetInOutConnector(FamilyInstance fittingInstance, List<Connector> fittingConnectors)
        {
            var result = new Dictionary<int, Connector>();
            try
            {
                if (fittingInstance.Location is LocationPoint)
                {
                    XYZ pointLocation = (fittingInstance.Location as LocationPoint).Point;
                    double dist1 = fittingConnectors[0].Origin.DistanceTo(pointLocation);
                    double dist2 = fittingConnectors[1].Origin.DistanceTo(pointLocation);
                    XYZ toLocation0 = null;
                    XYZ toLocation1 = null;
                    // A connector on the location point has no direction toward it, so the
                    // near-zero vector is not normalized and that connector is not used for the
                    // test.
                    if (dist1 > 0.0001)
                    {
                        toLocation0 = (pointLocation - fittingConnectors[0].Origin).Normalize();
                    }
                    if (dist2 > 0.0001)
                    {
                        toLocation1 = (pointLocation - fittingConnectors[1].Origin).Normalize();
                    }
                    if (toLocation0 != null)
                    {
                        if (toLocation0.IsAlmostEqualTo(fittingConnectors[0].CoordinateSystem.BasisZ))
                        {
                            result.Add(0, fittingConnectors[0]);
                            result.Add(1, fittingConnectors[1]);
                        }
                        else
                        {
                            result.Add(0, fittingConnectors[1]);
                            result.Add(1, fittingConnectors[0]);
                        }
                        return result;
                    }
                    // Reached only when connector 0 sits on the location point, so the test is
                    // made from connector 1. A match there puts connector 1 under key 0.
                    if (toLocation1 != null)
                    {
                        if (toLocation1.IsAlmostEqualTo(fittingConnectors[1].CoordinateSystem.BasisZ))
                        {
                            result.Add(0, fittingConnectors[1]);
                            result.Add(1, fittingConnectors[0]);
                        }
                        else
                        {
                            result.Add(0, fittingConnectors[0]);
                            result.Add(1, fittingConnectors[1]);
                        }
                        return result;
                    }
                }
            }
            catch
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Connects c to the first connector in list order whose origin lies within 0.005 of
        /// origin; a later connector that is closer is not considered. Nothing happens for a null
        /// or empty list or when no connector is in range. ConnectTo is not wrapped here, so its
        /// exceptions reach the caller.
        /// </summary>
        public static void ConnectConnectorToNearestFittingConnector(Connector c, XYZ origin, List<Connector> fittingConnectors)
        {
            if (fittingConnectors != null && fittingConnectors.Count > 0)
            {
                Connector cNew = null;
                foreach (Connector connector in fittingConnectors)
                {
                    if (connector != null && connector.Origin.DistanceTo(origin) <= 0.005)
                    {
                        cNew = connector;
                        break;
                    }
                }
                if (cNew != null)
                {
                    cNew.ConnectTo(c);
                }
            }
        }

        /// <summary>
        /// Returns 0 when reading Radius throws, so a 0 result cannot be told apart from a failed
        /// read.
        /// </summary>
        public static double GetRadius(Connector connector)
        {
            try
            {
                return connector.Radius;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return 0;
        }

        /// <summary>
        /// Returns the origin only for an MEP family instance with exactly one connector. Zero or
        /// several connectors, or a missing MEPModel or ConnectorManager, return null.
        /// </summary>
        public static XYZ GetConnectorOrigin(FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance != null &&
                    familyInstance.MEPModel != null && familyInstance.MEPModel.ConnectorManager != null
                    && familyInstance.MEPModel.ConnectorManager.Connectors != null
                    && familyInstance.MEPModel.ConnectorManager.Connectors.Size == 1)
                {
                    foreach (Connector con in familyInstance.MEPModel.ConnectorManager.Connectors)
                    {
                        if (con != null)
                        {
                            return con.Origin;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectorOrigin(FamilyInstance familyInstance)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Applies the same single-connector rule as GetConnectorOrigin(FamilyInstance) but returns
        /// the connector's CoordinateSystem. GetConnectorCoordinateSystemBasisZ reads its BasisZ.
        /// </summary>
        public static Transform GetConnectorCoordinateSystem(FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance != null &&
                    familyInstance.MEPModel != null && familyInstance.MEPModel.ConnectorManager != null
                    && familyInstance.MEPModel.ConnectorManager.Connectors != null
                    && familyInstance.MEPModel.ConnectorManager.Connectors.Size == 1)
                {
                    foreach (Connector con in familyInstance.MEPModel.ConnectorManager.Connectors)
                    {
                        if (con != null)
                        {
                            return con.CoordinateSystem;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectorOrigin(FamilyInstance familyInstance)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Keeps connectors of the given curves whose origin is closer than 0.001 to the point.
        /// Unlike the List&lt;Element&gt; overload there is no try per curve. A curve that throws,
        /// including a null entry, makes the whole call return null.
        /// </summary>
        public static List<Connector> GetConnectorsAtPoint(List<MEPCurve> mepCurves, XYZ point)
        {
            try
            {
                var conns = new List<Connector>();
                foreach (MEPCurve mepCurve in mepCurves)
                {
                    List<Connector> connectors = GetConnectors(mepCurve.ConnectorManager.Connectors);
                    if (connectors != null && connectors.Count > 0)
                    {
                        foreach (Connector connector in connectors)
                        {
                            if (connector != null)
                            {
                                double distance = connector.Origin.DistanceTo(point);
                                if (distance < 0.001)
                                {
                                    conns.Add(connector);
                                }
                            }
                        }
                    }
                }
                return conns;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("    ", ex);
            }
            return null;
        }

        /// <summary>
        /// Works in two stages. The collector from GetFilteredElementCollectorByPointCubic with
        /// 0.01 narrows the document to candidate instances, then the List&lt;Element&gt; overload
        /// keeps connectors within 0.001. Connectors of every element at the point are returned,
        /// including the element whose connector gave the point, which is why the connect and
        /// disconnect helpers look for exactly two.
        /// </summary>
        public static List<Connector> GetConnectorsAtPoint(Document _document, XYZ point)
        {
            try
            {
                FilteredElementCollector col = FilteredElementCollectorUtils.GetFilteredElementCollectorByPointCubic(_document,
                    point, 0.01);
                var list = col.WhereElementIsNotElementType().ToList();
                return GetConnectorsAtPoint(list, point);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Searches MEPCurves through their ConnectorManager and family instances through
        /// MEPModel.ConnectorManager; other elements add nothing. Each element has its own try with
        /// an empty catch, so an element that throws is skipped silently and the rest are still
        /// searched. The distance test is strict: a connector 0.0009 away is kept, one exactly
        /// 0.001 away is not.
        /// </summary>
        public static List<Connector> GetConnectorsAtPoint(List<Element> elements, XYZ point)
        {
            try
            {
                var conns = new List<Connector>();
                foreach (Element el in elements)
                {
                    try
                    {
                        var mepCurve = (el as MEPCurve);
                        if (mepCurve != null && mepCurve.ConnectorManager != null && mepCurve.ConnectorManager.Connectors != null)
                        {
                            List<Connector> connectors = GetConnectors(mepCurve.ConnectorManager.Connectors);
                            if (connectors != null && connectors.Count > 0)
                            {
                                foreach (Connector connector in connectors)
                                {
                                    if (connector != null)
                                    {
                                        double distance = connector.Origin.DistanceTo(point);
                                        if (distance < 0.001)
                                        {
                                            conns.Add(connector);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            var familyInstance = (el as FamilyInstance);
                            if (familyInstance != null && familyInstance.MEPModel != null && familyInstance.MEPModel.ConnectorManager != null
                                && familyInstance.MEPModel.ConnectorManager.Connectors != null)
                            {
                                List<Connector> connectors = GetConnectors(familyInstance.MEPModel.ConnectorManager.Connectors);
                                if (connectors != null && connectors.Count > 0)
                                {
                                    foreach (Connector connector in connectors)
                                    {
                                        if (connector != null)
                                        {
                                            double distance = connector.Origin.DistanceTo(point);
                                            if (distance < 0.001)
                                            {
                                                conns.Add(connector);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    } catch { }
                }
                return conns;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("    ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns an empty list, not null, when no connector of the curve lies within 0.001 of the
        /// point. It returns null only on an exception, such as a null curve.
        /// </summary>
        public static List<Connector> GetConnectorsAtPoint(MEPCurve mepCurve, XYZ point)
        {
            try
            {
                var conns = new List<Connector>();
                List<Connector> connectors = GetConnectors(mepCurve.ConnectorManager.Connectors);
                if (connectors != null && connectors.Count > 0)
                {
                    foreach (Connector connector in connectors)
                    {
                        if (connector != null)
                        {
                            double distance = connector.Origin.DistanceTo(point);
                            if (distance < 0.001)
                            {
                                conns.Add(connector);
                            }
                        }
                    }
                }
                return conns;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectorsAtPoint(MEPCurve mepCurve, XYZ point)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the connector only when the element has exactly one. A pipe with two connectors,
        /// or an element with none, gives null.
        /// </summary>
        public static Connector GetConnectorSingle(Element element)
        {
            try
            {
                List<Connector> connectors = GetConnectors(element);
                if (connectors != null && connectors.Count == 1)
                {
                    return connectors[0];
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Null whenever GetConnectorCoordinateSystem gives null, that is, unless the instance has
        /// exactly one connector.
        /// </summary>
        public static XYZ GetConnectorCoordinateSystemBasisZ(FamilyInstance familyInstance)
        {
            try
            {
                Transform trf = GetConnectorCoordinateSystem(familyInstance);
                if (trf != null)
                {
                    return trf.BasisZ;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Narrows GetConnectedElements(conn) to family instances and drops curves and other
        /// element kinds. No category is passed, so the spatial fallback there never runs.
        /// </summary>
        public static List<FamilyInstance> GetConnectedFamilyInstances(Connector conn)
        {
            try
            {
                var familyInstances = new List<FamilyInstance>();
                List<Element> connected = GetConnectedElements(conn);
                foreach (Element element in connected)
                {
                    var fi = element as FamilyInstance;
                    if (fi != null)
                    {
                        familyInstances.Add(fi);
                    }
                }
                return familyInstances;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Leaves out the connector's own owner, and also any owner whose UniqueId is in
        /// excludeUIDs; a null set excludes nothing. There is no spatial fallback, so a connector
        /// with no references gives an empty list.
        /// </summary>
        public static List<Element> GetConnectedElements(Connector conn, HashSet<string> excludeUIDs)
        {
            try
            {
                var conecctedElements = new List<Element>();
                Element own = conn.Owner;
                foreach (Connector c in conn.AllRefs)
                {
                    Element other = c.Owner;
                    if (own.UniqueId != other.UniqueId)
                    {
                        if (excludeUIDs == null || (excludeUIDs != null && excludeUIDs.Contains(other.UniqueId) == false))
                        {
                            conecctedElements.Add(other);
                        }
                    }
                }
                return conecctedElements;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Connects only when exactly two connectors are at the point; with one, or with three or
        /// more, nothing happens. If the search returned null, reading Count throws and the
        /// exception is logged.
        /// </summary>
        public static void ConnectAtPoint(Document _document, XYZ point)
        {
            try
            {
                List<Connector> connectors = GetConnectorsAtPoint(_document, point);
                if (connectors.Count == 2)
                {
                    connectors[0].ConnectTo(connectors[1]);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Collects connectors with the given flow direction from elements that LevelUtils.GetLevel
        /// resolves to a level; elements without a level are skipped. With
        /// onlyHorizontalConnectors, BasisZ must have |Z| at most 0.0001, so (1,0,0) passes and
        /// (0.7071,0,0.7071) is skipped. Always returns a list; an exception part way leaves the
        /// connectors found so far.
        /// </summary>
        public static List<Connector> GetConnectors(List<Element> elements, FlowDirectionType direction, bool onlyHorizontalConnectors)
        {
            var found = new List<Connector>();
            if (elements != null && elements.Count > 0)
            {
                try
                {
                    foreach (Element element in elements)
                    {
                        if (element != null)
                        {
                            Level lvl = LevelUtils.GetLevel(element);
                            if (lvl != null)
                            {
                                List<Connector> connectors = GetConnectors(element);
                                if (connectors != null && connectors.Count > 0)
                                {
                                    foreach (Connector connector in connectors)
                                    {
                                        if (connector != null && connector.Direction == direction)
                                        {
                                            XYZ origin = GetConnectorOrigin(connector);
                                            if (origin != null)
                                            {
                                                // A connector whose coordinate system cannot be read
                                                // is dropped by this inner catch, and the search
                                                // continues.
                                                try
                                                {
                                                    XYZ vector = connector.CoordinateSystem.BasisZ;
                                                    if (onlyHorizontalConnectors)
                                                    {
                                                        if (Math.Abs(vector.Z) > 0.0001)
                                                        {
                                                            continue;
                                                        }
                                                    }
                                                    found.Add(connector);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            return found;
        }

        /// <summary>
        /// Returns only the first pair found: two connectors with different origins (more than
        /// 0.00001 apart) and collinear BasisZ. Each pair is added as two entries, first then second. The
        /// list is empty when no pair exists.
        /// </summary>
        public static List<Connector> GetConnectorsCollinear2(Element element)
        {
            try
            {
                var pair = new List<Connector>();
                List<Connector> lConnectors = GetConnectors(element);

                // An element without connectors gives a null list here. The loop then throws and
                // the method returns null rather than an empty list.
                foreach (Connector first in lConnectors)
                {
                    bool alreadyAdded = false;
                    foreach (Connector second in lConnectors)
                    {
                        // Both loops run over the same list, so the distance test keeps a
                        // connector from pairing with itself. Two connectors at the same point
                        // never pair either.
                        if (first.Origin.DistanceTo(second.Origin) > 0.00001 &&
                            VectorUtils.IsCollinearVectors(first.CoordinateSystem.BasisZ, second.CoordinateSystem.BasisZ, 0.001))
                        {
                            pair.Add(first);
                            pair.Add(second);
                            alreadyAdded = true;
                            break;
                        }
                    }
                    if (alreadyAdded)
                    {
                        break;
                    }
                }
                return pair;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the profile shape shared by all of the instance's connectors. It returns Invalid
        /// when shapes differ, when there are no connectors, or on an exception. For Round, Round,
        /// Rectangular the third connector fails the comparison and Invalid is returned.
        /// </summary>
        public static ConnectorProfileType GetShape(FamilyInstance mepInstance)
        {
            try
            {
                List<Connector> connectors = GetConnectors(mepInstance);

                ConnectorProfileType? res = null;
                foreach (Connector connector in connectors)
                {
                    if (res == null)
                    {
                        res = connector.Shape;
                    }
                    // res is taken from the first connector and a Shape value is never null, so
                    // this returns Invalid at the first connector whose shape differs.
                    if (connector.Shape != res || res == null)
                    {
                        return ConnectorProfileType.Invalid;
                    }
                }
                if (res != null)
                {
                    return (ConnectorProfileType)res;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return ConnectorProfileType.Invalid;
        }

        /// <summary>
        /// Same rule as the FamilyInstance overload; GetConnectors(Element) supplies the curve's
        /// own connectors for the comparison.
        /// </summary>
        public static ConnectorProfileType GetShape(MEPCurve mepCurve)
        {
            try
            {
                List<Connector> connectors = GetConnectors(mepCurve);

                ConnectorProfileType? res = null;
                foreach (Connector connector in connectors)
                {
                    if (res == null)
                    {
                        res = connector.Shape;
                    }
                    if (connector.Shape != res || res == null)
                    {
                        return ConnectorProfileType.Invalid;
                    }
                }
                if (res != null)
                {
                    return (ConnectorProfileType)res;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return ConnectorProfileType.Invalid;
        }

        /// <summary>
        /// Opens the symbol's family as a separate family document with EditFamily, then reads the
        /// Shape of each ConnectorElement in it. Returns the common shape, or Invalid when shapes
        /// differ, when none exist or on an exception. The family document is closed without saving
        /// in a try of its own after the main work, so it is closed even when reading the shapes
        /// threw.
        /// </summary>
        public static ConnectorProfileType GetShape(FamilySymbol familySymbol)
        {
            ConnectorProfileType result = ConnectorProfileType.Invalid;
            Document doc = null;
            try
            {
                doc = familySymbol.Document.EditFamily(familySymbol.Family);
                List<Element> connectorElements = CollectorUtils.GetElementsOfCategory(doc, BuiltInCategory.OST_ConnectorElem);
                if (connectorElements != null && connectorElements.Count > 0)
                {
                    ConnectorProfileType? res = null;
                    foreach (Element element in connectorElements)
                    {
                        var connectorElement = element as ConnectorElement;
                        if (connectorElement != null)
                        {
                            if (res == null)
                            {
                                res = connectorElement.Shape;
                            }
                            if (connectorElement.Shape != res)
                            {
                                result = ConnectorProfileType.Invalid;
                                // Clearing res stops the check after the loop from overwriting
                                // Invalid with the first shape.
                                res = null;
                                break;
                            }
                        }
                    }
                    if (res != null)
                    {
                        result = (ConnectorProfileType)res;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            try
            {
                // doc stays null when EditFamily itself failed, and then there is nothing to
                // close.
                if (doc != null)
                {
                    doc.Close(false);
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Searches MEPCurve elements only; any other element returns null. Keeps the connector
        /// with the smallest distance, and on a tie the first one seen stays because the test is
        /// strictly less than.
        /// </summary>
        public static Connector GetNearestConnector2Point(Element element, XYZ point)
        {
            Connector nConnector = null;
            if (element is MEPCurve)
            {
                try
                {
                    var mepCurve = element as MEPCurve;
                    ConnectorManager cMgr = mepCurve.ConnectorManager;
                    double minDist = double.MaxValue;
                    if (cMgr != null)
                    {
                        foreach (Connector other in cMgr.Connectors)
                        {
                            double d = other.Origin.DistanceTo(point);
                            if (d < minDist)
                            {
                                minDist = d;
                                nConnector = other;
                            }
                        }
                    }
                }
                catch
                {
                    return null;
                }
            }
            return nConnector;
        }

        /// <summary>
        /// Passes the reference's GlobalPoint to GetNearestConnector2Point, so the same
        /// MEPCurve-only rule applies.
        /// </summary>
        public static Connector GetNearestConnector2ReferenceGlobalPoint(Element element, Reference r)
        {
            return GetNearestConnector2Point(element, r.GlobalPoint);
        }

        /// <summary>
        /// Overload that starts an empty pair list and returns only the points to the caller.
        /// </summary>
        public static void DisconnectElement(Element element, ref List<XYZ> points)
        {
            var pairs = new List<ConnectorsPair>();
            DisconnectElement(element, ref points, ref pairs);
        }

        /// <summary>
        /// For each connector of the element, searches the document at its origin and disconnects
        /// only when exactly two connectors are there: the element's own and one neighbour. Three
        /// or more connectors at a point are left connected. conectedConnectors is created if null,
        /// but points is not and must be non-null, since Add runs after the disconnect.
        /// </summary>
        public static void DisconnectElement(Element element, ref List<XYZ> points, ref List<ConnectorsPair> conectedConnectors)
        {
            try
            {
                if (conectedConnectors == null)
                {
                    conectedConnectors = new List<ConnectorsPair>();
                }
                Document doc = element.Document;
                List<Connector> conns = GetConnectors(element);
                foreach (Connector conn in conns)
                {
                    List<Connector> atPoint = GetConnectorsAtPoint(doc, conn.Origin);
                    if (atPoint != null && atPoint.Count == 2)
                    {
                        try
                        {
                            // The two found connectors are this element's connector and its
                            // neighbour. The origin is copied into a new XYZ before it is stored.
                            atPoint[0].DisconnectFrom(atPoint[1]);
                            XYZ origin = conn.Origin;
                            points.Add(new XYZ(origin.X, origin.Y, origin.Z));
                            conectedConnectors.Add(new ConnectorsPair(atPoint[0], atPoint[1]));
                        }
                        catch (Exception ex)
                        {
                            DebugUtils.WriteLine(" DisconnectElement(Element element) Loop  ", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DisconnectElement(Element element)  ", ex);
            }
        }

        /// <summary>
        /// Disconnects each connector of the element from every connector of another element at its
        /// origin, using GetConnectorsAtOriginPoint, with no exactly-two rule.
        /// disconnectedConnectors is always replaced with a new list, so any list passed in is
        /// discarded. The returned list holds each pair flattened as own connector then other
        /// connector. A DisconnectFrom that throws is skipped silently and not recorded.
        /// </summary>
        public static List<Connector> DisconnectElement(ref Element element, ref List<ConnectorsPair> disconnectedConnectors)
        {
            try
            {
                disconnectedConnectors = new List<ConnectorsPair>();
                var finaList = new List<Connector>();
                List<Connector> conns = GetConnectors(element);
                foreach (Connector conn in conns)
                {
                    List<Connector> atOrigin = GetConnectorsAtOriginPoint(conn);
                    foreach (Connector connector in atOrigin)
                    {
                        try
                        {
                            conn.DisconnectFrom(connector);
                            XYZ originPoint = conn.Origin;
                            finaList.Add(conn);
                            finaList.Add(connector);
                            disconnectedConnectors.Add(new ConnectorsPair(conn, connector));
                        }
                        catch
                        {
                        }
                    }
                }
                return finaList;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DisconnectElement(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Pairs each connector linked to the element with that connector's owner. It skips links
        /// back to the element itself and insulation or lining hosted on it. Connectors for which
        /// IsConnected is false are skipped. Returns an empty list rather than null; an exception
        /// ends the search but keeps what was already found.
        /// </summary>
        public static List<PointConnectorElement> GetConnectedElementsByPointConnectorElement(Element mepElement)
        {
            var connected = new List<PointConnectorElement>();
            try
            {
                List<Connector> conns = GetConnectors(mepElement);
                if (conns != null)
                {
                    foreach (Connector conn in conns)
                    {
                        if (conn != null)
                        {
                            if (conn.IsConnected)
                            {
                                foreach (Connector c in conn.AllRefs)
                                {
                                    Element other = c.Owner;
                                    if (mepElement.UniqueId != other.UniqueId)
                                    {
                                        if (other is InsulationLiningBase)
                                        {
                                            var lining = other as InsulationLiningBase;
                                            // Compares integer ids, so insulation or lining whose
                                            // HostElementId is this element is not reported as a
                                            // connected neighbour.
                                            if (lining != null && lining.HostElementId.IntegerValue == mepElement.Id.IntegerValue)
                                            {
                                                continue;
                                            }
                                        }
                                        connected.Add(new PointConnectorElement(c, other));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return connected;
        }

        /// <summary>
        /// Returns one ConnectorsPair for each link from conn to a connector of a different
        /// element, with conn always first.
        /// </summary>
        public static List<ConnectorsPair> GetConnectedElementsConnectorsPairs(Connector conn)
        {
            try
            {
                var pairs = new List<ConnectorsPair>();
                Element own = conn.Owner;
                foreach (Connector c in conn.AllRefs)
                {
                    Element other = c.Owner;
                    if (own.UniqueId != other.UniqueId)
                    {
                        pairs.Add(new ConnectorsPair(conn, c));
                    }
                }
                return pairs;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Logs instead of throwing. ConnectElement adds both connectors to its result whether or
        /// not this connect succeeded.
        /// </summary>
        public static void ConnectTo(Connector connector1, Connector connector2)
        {
            try
            {
                connector1.ConnectTo(connector2);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Reconnects each connector of the element to the single other connector at its origin,
        /// using the exactly-two rule on GetConnectorsAtPoint(Document). The result lists both
        /// connectors of each attempted pair. If a point search returns null, Count throws and the
        /// whole method returns null.
        /// </summary>
        public static List<Connector> ConnectElement(ref Element el)
        {
            try
            {
                var cons = new List<Connector>();
                Document doc = el.Document;
                List<Connector> conn = GetConnectors(el);
                foreach (Connector connector in conn)
                {
                    List<Connector> atPoint = GetConnectorsAtPoint(doc, connector.Origin);
                    if (atPoint.Count == 2)
                    {
                        ConnectTo(atPoint[0], atPoint[1]);
                        cons.Add(atPoint[0]);
                        cons.Add(atPoint[1]);
                    }
                }
                return cons;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Sets every connector's radius to diameter / 2 unless it is already within 0.001 of that
        /// value. With diameter 0.5 the target is 0.25: a connector at 0.2505 is left alone and one
        /// at 0.2 is changed. A connector whose Radius cannot be read or set is skipped by the
        /// inner catch, and the rest are still processed.
        /// </summary>
        public static void ChangeConnectorsRadiuses(double diameter, List<Connector> connectors)
        {
            try
            {
                if (connectors != null && connectors.Count > 0)
                {
                    double radius = diameter / 2;
                    foreach (Connector connector in connectors)
                    {
                        try
                        {
                            if (Math.Abs(radius - connector.Radius) > 0.001)
                            {
                                connector.Radius = radius;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ChangeConnectorsRadiuses(double diameter, List<Connector> connectors)  ", ex);
            }
        }

        /// <summary>
        /// Nearest connector of one element. The result is null when the element has no connectors,
        /// because the null list makes the query in the list overload throw.
        /// </summary>
        public static Connector GetConnectorNearest(Element element, XYZ point)
        {
            try
            {
                List<Connector> conns = GetConnectors(element);
                return GetConnectorNearest(conns, point);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectorNearest(Element element, XYZ point)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Sorts by distance to point and takes the first. OrderBy is stable, so among equally near
        /// connectors the earliest in the list wins. An empty list gives null.
        /// </summary>
        public static Connector GetConnectorNearest(List<Connector> conns, XYZ point)
        {
            try
            {
                IEnumerable<Connector> byDistance = from Connector item in conns
                                               let dist = point.DistanceTo(item.Origin)
                                               orderby dist
                                               select item;
                return byDistance.FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectorNearest(Element element, XYZ point)  ", ex);
            }
            return null;
        }

        public static Connector GetConnectorFarthest(Element element, XYZ point)
        {
            try
            {
                List<Connector> conns = GetConnectors(element);
                return GetConnectorFarthest(conns, point);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectorNearest(Element element, XYZ point)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Takes the last item of an ascending sort, so among equally far connectors the last in
        /// the list wins. GetConnectorSingle with mostDistant sorts descending and so keeps the
        /// first.
        /// </summary>
        public static Connector GetConnectorFarthest(List<Connector> conns, XYZ point)
        {
            try
            {
                IEnumerable<Connector> byDistance = from Connector item in conns
                                               let dist = point.DistanceTo(item.Origin)
                                               orderby dist
                                               select item;
                return byDistance.LastOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectorNearest(Element element, XYZ point)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Compares the nearest connector of each element. The strict less-than keeps the earlier
        /// element's connector on a tie. Elements without connectors are skipped because their
        /// nearest is null.
        /// </summary>
        public static Connector GetConnectorNearest(List<Element> elements, XYZ point)
        {
            try
            {
                Connector finalConnector = null;
                foreach (Element element in elements)
                {
                    Connector con = GetConnectorNearest(element, point);
                    if (con != null)
                    {
                        if (finalConnector == null)
                        {
                            finalConnector = con;
                        }
                        else
                        {
                            if (point.DistanceTo(con.Origin) < point.DistanceTo(finalConnector.Origin))
                            {
                                finalConnector = con;
                            }
                        }
                    }
                }
                return finalConnector;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectorNearest(List<Element> elements, XYZ point)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// With notNullColection true the result is never null. This lets the LINQ queries in
        /// GetConnectorSingle flatten elements that have no connectors.
        /// </summary>
        public static List<Connector> GetConnectors(Element element, bool notNullColection)
        {
            List<Connector> conns = GetConnectors(element);
            if (notNullColection && conns == null)
            {
                return new List<Connector>();
            }
            return conns;
        }

        /// <summary>
        ///     metoda vrací connector pro elementy nejdále/nejbližš od věrcholu
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="point"></param>
        /// <param name="mostDistant"></param>
        /// <returns></returns>
        public static Connector GetConnectorSingle(List<Element> elements, XYZ point, bool mostDistant)
        {
            try
            {
                IEnumerable<Connector> first = null;
                // Both branches flatten the connectors of all elements and sort them by distance
                // to point; mostDistant sorts in descending order. For connectors 1 and 3 away
                // from point, mostDistant returns the one at 3 and otherwise the one at 1. Ties
                // keep list order, and an empty result gives null.
                if (mostDistant)
                {
                    IEnumerable<KeyValuePair<Element, Connector>> elementConnectors = from element in elements
                                                                       from connector in GetConnectors(element, true)
                                                                       select new KeyValuePair<Element, Connector>(element, connector);

                    IEnumerable<KeyValuePair<Element, Connector>> farthestFirst = from c in elementConnectors
                                                                              let dist = point.DistanceTo(c.Value.Origin)
                                                                              orderby dist descending
                                                                              select c;
                    first = from c in farthestFirst select c.Value;
                    return first.FirstOrDefault();
                }

                IEnumerable<KeyValuePair<Element, Connector>> connectorsOfElements = from element in elements
                                                                  from connector in GetConnectors(element, true)
                                                                  select new KeyValuePair<Element, Connector>(element, connector);

                IEnumerable<KeyValuePair<Element, Connector>> nearestFirst = from c in connectorsOfElements
                                                                         let dist = point.DistanceTo(c.Value.Origin)
                                                                         orderby dist
                                                                         select c;
                first = from c in nearestFirst select c.Value;
                return first.FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectorSingle(List<Element> elements, XYZ point, bool mostDistant)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Builds a bound line from startPoint to endPoint. For each connector whose origin
        /// CurveUtils.IsOnCurve places on that line, it disconnects the connector from the nearest
        /// connector among its connected elements and collects that connector's owner. If such a
        /// connector has no connected element, connectorNearest is null and reading its Owner
        /// throws. The method then returns null and drops what it had collected.
        /// </summary>
        public static List<Element> DisconnectElements(Element element, XYZ startPoint, XYZ endPoint)
        {
            try
            {
                var eles = new List<Element>();
                var d = element.Document;
                Line line = LineUtils.NewLineBound(startPoint, endPoint);
                List<Connector> conns = GetConnectors(element);
                foreach (Connector connector in conns)
                {
                    if (CurveUtils.IsOnCurve(line, connector.Origin))
                    {
                        List<Element> elements = GetConnectedElements(connector);
                        // The search runs over all connectors of the connected elements, so it
                        // picks the neighbour connector closest to this origin.
                        Connector connectorNearest = GetConnectorNearest(elements, connector.Origin);
                        DisconnectFrom(connector, connectorNearest);
                        eles.Add(connectorNearest.Owner);
                    }
                }
                return eles;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DisconnectElements(Element element, XYZ startPoint, XYZ endPoint)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Tessellates the element's location line and requires exactly two points. Each point is
        /// scored with VectorUtils.GetDistanceByVector from startPoint along vector, with 0.0 as
        /// the last argument, and the highest score gives the end point. The overload above runs
        /// with startPoint and that end only when the score exceeds 0.001; otherwise, or on an
        /// exception, null is returned.
        /// </summary>
        public static List<Element> DisconnectElements(XYZ startPoint, XYZ vector, Element element)
        {
            try
            {
                var d = element.Document;

                List<XYZ> lp = LocationUtils.GetPointsTessellatedOfLocationLine(element);
                if (lp == null || lp.Count != 2)
                {
                    return null;
                }

                IEnumerable<KeyValuePair<double, XYZ>> byDistance = from item in lp
                                                            let dist = VectorUtils.GetDistanceByVector(startPoint, item, vector, 0.0)
                                                            orderby dist descending
                                                            select new KeyValuePair<double, XYZ>(dist, item);

                KeyValuePair<double, XYZ> endPointPara = byDistance.FirstOrDefault();

                // When the best score is 0.001 or less, nothing is disconnected and the method
                // falls through to return null.
                if (endPointPara.Key > 0.001)
                {
                    XYZ endPoint = endPointPara.Value;
                    return DisconnectElements(element, startPoint, endPoint);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DisconnectElements(XYZ startPoint, XYZ vector, Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Private wrapper, so a failed disconnect is logged and the caller's loop goes on.
        /// </summary>
        private static void DisconnectFrom(Connector c, Connector c1)
        {
            try
            {
                c.DisconnectFrom(c1);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DisconnectFrom(Connector c, Connector c1)  ", ex);
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="excludeType">
        ///     den je typ elementu který nebo z kterých chcete vyjmout v metodě GetConnectedElement
        ///     například
        ///     connector.AllRefs.Where(i => i != connector && i.GetType() != typeof(PipingSystem))... metoda vrátí všechny
        ///     connectorys v této metodě
        ///     a v LINQ vám řeklnu že to má brát všechno jen ne PipingSystem
        ///     v této metodě tohle udělám de facto odelf
        /// </param>
        /// <returns></returns>
        public static List<Connector> GetConnectedConnector(Connector connector, Type excludeType = null)
        {
            try
            {
                var connected = new List<Connector>();
                // Owners are compared by UniqueId, so other connectors of the same element are
                // left out as well as the connector itself.
                string id = connector.Owner.UniqueId;
                foreach (Connector connector1 in connector.AllRefs)
                {
                    if (id != connector1.Owner.UniqueId)
                    {
                        // The test uses the exact runtime type. A subclass of excludeType is not
                        // excluded, and with excludeType null every owner passes, because
                        // GetType() never returns null.
                        if (connector1.Owner.GetType() != excludeType)
                        {
                            connected.Add(connector1);
                        }
                    }
                }
                return connected;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectedConnector(Connector connector, Type excludeType = null)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Concatenates the connectors of all elements. Elements without connectors, and null
        /// elements, add nothing. A null list makes the method return null.
        /// </summary>
        public static List<Connector> GetConnectors(List<Element> elements)
        {
            try
            {
                var connectors = new List<Connector>();
                foreach (Element element in elements)
                {
                    List<Connector> elementConnectors = GetConnectors(element);
                    if (elementConnectors != null && elementConnectors.Count > 0)
                    {
                        foreach (Connector connector in elementConnectors)
                        {
                            connectors.Add(connector);
                        }
                    }
                }
                return connectors;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConnectors(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Same exactly-two rule as ConnectAtPoint, with the point taken from the connector's
        /// origin. The connector itself is one of the two found.
        /// </summary>
        public static void ConnectAtConnectorOrigin(Connector connector)
        {
            try
            {
                List<Connector> connectors = GetConnectorsAtPoint(connector.Owner.Document, connector.Origin);
                if (connectors.Count == 2)
                {
                    connectors[0].ConnectTo(connectors[1]);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ConnectAtConnectorOrigin(Connector connector)  ", ex);
            }
        }

        /// <summary>
        /// Acts when exactly two connectors are at the origin, one owned by a Pipe and one by a
        /// family instance. The fitting connector's radius is set to the pipe's if they differ by
        /// more than 0.001, and then the two are connected. Two pipes or two family instances lead
        /// to no connection. A Radius that throws is logged, and no connection is made.
        /// </summary>
        public static void ConnectAtConnectorOriginWithPipeRadius(Connector connector)
        {
            try
            {
                List<Connector> connectors = GetConnectorsAtPoint(connector.Owner.Document, connector.Origin);
                if (connectors.Count == 2)
                {
                    Connector pipeConnector = null;
                    Connector fittingConnector = null;
                    foreach (Connector connector1 in connectors)
                    {
                        if (connector1.Owner is Pipe)
                        {
                            pipeConnector = connector1;
                        }
                        if (connector1.Owner is FamilyInstance)
                        {
                            fittingConnector = connector1;
                        }
                    }
                    if (pipeConnector != null && fittingConnector != null)
                    {
                        if (Math.Abs(pipeConnector.Radius - fittingConnector.Radius) > 0.001)
                        {
                            fittingConnector.Radius = pipeConnector.Radius;
                        }
                        pipeConnector.ConnectTo(fittingConnector);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ConnectAtConnectorOriginWithPipeRadius(Connector connector)  ", ex);
            }
        }

        /// <summary>
        ///     vytvoří fitting pokud najdeme dva konctory v připadě nelze vytvoříz důvodu menších rozmělú a sprarných geometrixkých
        ///     tvarů a ostatních nesrovností
        /// </summary>
        /// <param name="_document"></param>
        /// <param name="point"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static FamilyInstance ConnectAtPointWithTransition(Document _document, XYZ point, XYZ vector = null)
        {
            try
            {
                // Requires exactly two connectors at the point. With any other count no fitting is
                // made and null is returned, as on any exception from
                // FittingUtils.NewTransitionFitting.
                List<Connector> connectors = GetConnectorsAtPoint(_document, point);
                if (connectors.Count == 2)
                {
                    // An angle under 0.1 radian (about 5.7 degrees) means connectors[0] faces along the
                    // vector. The connectors are then passed in swapped order, so the fitting's
                    // first connector is connectors[1].
                    if (vector != null && Math.Abs(connectors[0].CoordinateSystem.BasisZ.AngleTo(vector)) < 0.1)
                    {
                        return FittingUtils.NewTransitionFitting(_document, connectors[1], connectors[0]);
                    }

                    return FittingUtils.NewTransitionFitting(_document, connectors[0], connectors[1]);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ConnectAtPointWithTransition(Document _document, XYZ point, XYZ vector = null)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Finds the two connectors at point and connects them only when the first has no link to
        /// another element. Owners of exact type PipingSystem are not counted, so a connector tied
        /// only to a piping system is treated as unconnected.
        /// </summary>
        public static void ConnectIfNotConnected(Document document, XYZ point)
        {
            try
            {
                List<Connector> connectors = GetConnectorsAtPoint(document, point);
                if (connectors != null && connectors.Count == 2)
                {
                    List<Connector> connected = GetConnectedConnector(connectors[0], typeof(PipingSystem));
                    if (connected != null)
                    {
                        // Connects only when connectors[0] has no link to another element. A null result,
                        // from an exception, also skips the connect.
                        if (connected.Count == 0)
                        {
                            ConnectTo(connectors[0], connectors[1]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ConnectIfNotConnected(Document document, XYZ point)  ", ex);
            }
        }

        /// <summary>
        /// Runs ConnectIfNotConnected(Document, XYZ) at each connector origin of the element. An
        /// element without connectors gives a null list, and the resulting exception is logged.
        /// </summary>
        public static void ConnectIfNotConnected(Element element)
        {
            try
            {
                Document doc = element.Document;
                List<Connector> connectors = GetConnectors(element);
                foreach (Connector connector in connectors)
                {
                    XYZ origin = GetConnectorOrigin(connector);
                    ConnectIfNotConnected(doc, origin);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ConnectIfNotConnected(Element element)  ", ex);
            }
        }

        /// <summary>
        /// Copies connector's size onto the same-shape connectors of the family instance. The bool
        /// result is discarded and exceptions are swallowed.
        /// </summary>
        public static void SetDimentionsByMepCurveConnector(FamilyInstance mepElement, Connector connector)
        {
            try
            {
                List<Connector> fiConnectors = GetConnectors(mepElement);
                SetDimmensionsByMepCurveConnector(connector, fiConnectors);
            }
            catch
            {
            }
        }

        /// <summary>
        /// For each listed connector with the same shape as connector, copies Height and Width for
        /// rectangular or oval profiles, or Radius for round ones. Returns true if at least one
        /// copy happened. Connectors of other shapes are left alone. An exception ends the loop,
        /// and the result reflects the copies made before it.
        /// </summary>
        public static bool SetDimmensionsByMepCurveConnector(Connector connector, List<Connector> connectors)
        {
            bool result = false;
            try
            {
                if (connectors != null && connector != null)
                {
                    foreach (Connector currentConnector in connectors)
                    {
                        if (currentConnector.Shape == connector.Shape)
                        {
                            switch (connector.Shape)
                            {
                                // Oval shares the rectangular case because both are sized by
                                // Height and Width.
                                case ConnectorProfileType.Rectangular:
                                case ConnectorProfileType.Oval:
                                    currentConnector.Height = connector.Height;
                                    currentConnector.Width = connector.Width;
                                    result = true;
                                    break;
                                case ConnectorProfileType.Round:
                                    currentConnector.Radius = connector.Radius;
                                    result = true;
                                    break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Returns true when reading the instance's connectors throws, so a failure reads as equal
        /// sizes.
        /// </summary>
        public static bool AreDimentionsEqualByMepCurveConnector(FamilyInstance mepElement, Connector connector)
        {
            try
            {
                List<Connector> fiConnectors = GetConnectors(mepElement);
                return AreDimentionsEqualByMepCurveConnector(connector, fiConnectors);
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Starts at true and turns false when a same-shape connector's size fails
        /// DoubleUtilities.IsDoublesEqual. Connectors of another shape are not compared. A null or
        /// empty list, or a null connector, gives true.
        /// </summary>
        public static bool AreDimentionsEqualByMepCurveConnector(Connector connector, List<Connector> connectors)
        {
            bool result = true;
            if (connectors != null && connector != null)
            {
                foreach (Connector currentConnector in connectors)
                {
                    if (currentConnector.Shape == connector.Shape)
                    {
                        switch (connector.Shape)
                        {
                            case ConnectorProfileType.Rectangular:
                            case ConnectorProfileType.Oval:
                                if (!DoubleUtilities.IsDoublesEqual(currentConnector.Height, connector.Height)
                                    || !DoubleUtilities.IsDoublesEqual(currentConnector.Width, connector.Width))
                                {
                                    result = false;
                                }
                                break;
                            case ConnectorProfileType.Round:
                                if (!DoubleUtilities.IsDoublesEqual(currentConnector.Radius, connector.Radius))
                                {
                                    result = false;
                                }
                                break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps the first connector and replaces it only when CheckIfIsBigger reports a strictly
        /// larger area, so ties keep the earlier connector. Null or empty input gives null.
        /// </summary>
        public static Connector GetBiggestConnectorByArea(List<Connector> allConnectors)
        {
            Connector selectedConnector = null;
            try
            {
                if (allConnectors != null)
                {
                    if (allConnectors.Count > 0)
                    {
                        foreach (Connector singleConnector in allConnectors)
                        {
                            if (selectedConnector == null)
                            {
                                selectedConnector = singleConnector;
                            }
                            else
                            {
                                if (CheckIfIsBigger(singleConnector, selectedConnector))
                                {
                                    selectedConnector = singleConnector;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return selectedConnector;
        }

        /// <summary>
        /// True only when both connectors are non-null and the first has a strictly larger area
        /// from GetConnectorArea.
        /// </summary>
        public static bool CheckIfIsBigger(Connector connector, Connector connectorToCheckWith)
        {
            bool result = false;
            try
            {
                if (connector != null && connectorToCheckWith != null)
                {
                    double currentConnectorArea = GetConnectorArea(connector);
                    double biggestConnectorArea = GetConnectorArea(connectorToCheckWith);
                    if (currentConnectorArea > biggestConnectorArea)
                    {
                        result = true;
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Rectangular and oval areas are Height times Width, and round is pi times radius squared.
        /// A round connector of radius 0.25 gives about 0.196, so a 0.5 by 0.4 rectangle, at 0.2,
        /// counts as bigger. Other shapes, and any read that throws, give 0.
        /// </summary>
        public static double GetConnectorArea(Connector connector)
        {
            double area = 0d;
            try
            {
                if (connector != null)
                {
                    switch (connector.Shape)
                    {
                        case ConnectorProfileType.Rectangular:
                        case ConnectorProfileType.Oval:
                            area = connector.Height * connector.Width;
                            break;
                        case ConnectorProfileType.Round:
                            area = Math.PI * Math.Pow(connector.Radius, 2);
                            break;
                    }
                }
            }
            catch
            {
            }
            return area;
        }

        #endregion
    }
}
