/*
 * Pairs Revit connectors that meet at one point and acts on lists of these pairs. AddConnectors
 * fills a caller's list, SetDimentions copies each pair's size from the first connector onto the
 * second, and ConnectTo joins each pair. Errors in a single pair are swallowed so the rest of the
 * list is still processed.
 */
using System;
using System.Collections.Generic;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;

namespace NordeMex.MepUtils
{
    public class ConnectorsPair
    {
        /// <summary>
        /// AddConnectors puts the first found connector here if an MEPCurve owns it, otherwise the
        /// second one; SetDimentions acts only when this connector is curve-owned.
        /// </summary>
        public Connector Connector1;
        public Connector Connector2;

        public ConnectorsPair(Connector connector1, Connector connector2)
        {
            Connector1 = connector1;
            Connector2 = connector2;
        }

        /// <summary>
        /// Searches the curve and the fitting for connectors at the given connector's origin; that
        /// connector supplies only the location. A null connector throws inside the try and is
        /// logged.
        /// </summary>
        public static void AddConnectors(ref List<ConnectorsPair> connectorsPair, MEPCurve mepCurve, FamilyInstance familyInstance, Connector connector)
        {
            try
            {
                if (connectorsPair==null|| mepCurve==null ||familyInstance==null )
                {
                    return;
                }
                List<Connector> connectors = ConnectorUtils.GetConnectorsAtPoint(new List<Element>(){mepCurve, familyInstance},connector.Origin );

                // Only an exact match of two connectors makes a pair: zero or one means nothing
                // coincides at that point, and more than two leaves the pairing ambiguous, so
                // nothing is added.
                if (connectors.Count!=2)
                {
                    return;
                }
                ConnectorsPair pair = null;
                if (connectors[0].Owner is MEPCurve)
                {
                    pair = new ConnectorsPair(connectors[0], connectors[1]);
                }
                else
                {
                    pair = new ConnectorsPair(connectors[1], connectors[0]);
                }
               
                if (pair != null) connectorsPair.Add(pair);
            }
            catch (Exception exception)
            {
                DebugUtils.WriteLine(" aaaa  ", exception);
            }
        }
        /// <summary>
        /// Round profiles copy the radius, while rectangular and oval profiles copy height and
        /// width. Pairs whose shapes differ, or whose first connector is not curve-owned, keep
        /// their sizes.
        /// </summary>
        public static void SetDimentions(List<ConnectorsPair> insertedConnectors)
        {
            try
            {
                foreach (ConnectorsPair connectorsPair in insertedConnectors)
                {
                    // A failure on one pair is ignored so the remaining pairs are still resized.
                    try
                    {
                        if (connectorsPair.Connector1.Owner is MEPCurve && connectorsPair.Connector1.Shape==connectorsPair.Connector2.Shape)
                        {
                            switch (connectorsPair.Connector1.Shape)
                            {
                                case ConnectorProfileType.Round:
                                    connectorsPair.Connector2.Radius = connectorsPair.Connector1.Radius;
                                    break;
                                    case ConnectorProfileType.Rectangular:
                                    connectorsPair.Connector2.Height=connectorsPair.Connector1.Height;
                                    connectorsPair.Connector2.Width = connectorsPair.Connector1.Width;
                                    break;
                                    case ConnectorProfileType.Oval:
                                    connectorsPair.Connector2.Height=connectorsPair.Connector1.Height;
                                    connectorsPair.Connector2.Width = connectorsPair.Connector1.Width;
                                    break;
                            }   
                        }
                    }
                    catch 
                    {
                    }
                }
            }
            catch (Exception exception)
            {
                DebugUtils.WriteLine(" aaaa  ", exception);
            }

        }

        /// <summary>
        /// Calls ConnectTo from the first connector to the second for every pair in list order; a
        /// pair that throws is skipped silently and the loop continues.
        /// </summary>
        public static void ConnectTo(List<ConnectorsPair> insertedConnectors)
        {
            try
            {
                foreach (ConnectorsPair connectorsPair in insertedConnectors)
                {
                    try
                    {
                        connectorsPair.Connector1.ConnectTo(connectorsPair.Connector2);
                       
                    }
                    catch
                    {
                    }
                }

            }
            catch (Exception exception)
            {
                DebugUtils.WriteLine(" aaaa  ", exception);
            }
        }
    }
}
