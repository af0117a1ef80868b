/*
 * Places grid elements at points from a 2D coordinate array and splits instance location points
 * into lines along a direction, with helpers for picking a family type and counting filled grid
 * cells. MoveXYElementsToPoints maps each element's 1-based XIndex/YIndex onto the array and hands
 * leftover points to elements whose cell is missing or out of range. GroupByCoords seeds from the
 * remaining point nearest the origin, gathers the points lying along the orientation from that
 * seed, and removes them through RemoveFromList, repeating until no points remain.
 * PromptToSelectThrowSymbol filters Generic Model types and shows them in a browser dialog for a
 * single choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeMex.Geometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Forms;
using NordeMex.ElementUtils;
using System.Windows.Forms;
using FenveRex.Extentions.InsertElements.Sprinklers;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    public static class PlacementGridUtilities
    {



        /// <summary>
        /// Moves each element's instance to coords[XIndex-1, YIndex-1]. Elements whose indexes
        /// exceed the array, or whose cell is null, are queued and later get the first free point
        /// in row-major order. Example: with a 2x2 array, an element at (1,1) and one at (3,1), the
        /// first moves to coords[0,0], and the second is queued and receives coords[0,1]. A queued
        /// element stays where it is once no free point remains.
        /// </summary>
        public static void MoveXYElementsToPoints(List<InsertedElement> groupElements, XYZ[,] coords)
        {
            List<InsertedElement> lostElements = new List<InsertedElement>();

            // Shallow copy whose non-null cells are the points not yet claimed; clearing cells
            // here leaves the caller's array as it was.
            XYZ[,] neededCoords = (XYZ[,])coords.Clone();
            // Any exception, such as a location that is not a LocationPoint, ends all remaining
            // moves without reporting anything; elements already moved keep their new points.
            try
            {
                int xLength = coords.GetLength(0);
                int yLength = coords.GetLength(1);
                foreach (InsertedElement ie in groupElements)
                {
                    if (ie.XIndex <= xLength && ie.YIndex <= yLength)
                    {
                        // The check reads coords, not neededCoords, so a second element with the
                        // same indexes is moved to the same point instead of being queued.
                        if (coords[ie.XIndex - 1, ie.YIndex - 1] != null)
                        {
                            (ie.Fi.Location as LocationPoint).Point = coords[ie.XIndex - 1, ie.YIndex - 1];
                            neededCoords[ie.XIndex - 1, ie.YIndex - 1] = null;
                        }
                        else
                        {
                            lostElements.Add(ie);
                        }
                    }
                    else
                    {
                        lostElements.Add(ie);
                    }
                }

                if (lostElements.Count > 0)
                {
                    foreach (InsertedElement ie in lostElements)
                    {
                        XYZ coord = null;
                        bool exit = false;
                        // Scans rows first, then columns, and takes and clears the first unclaimed
                        // point, so no two queued elements share one.
                        for (int i = 0; i < neededCoords.GetLength(0); i++)
                        {
                            for (int l = 0; l < neededCoords.GetLength(1); l++)
                            {
                                {
                                    if (neededCoords[i, l] != null)
                                    {
                                        coord = neededCoords[i, l];
                                        neededCoords[i, l] = null;
                                        exit = true;
                                        break;
                                    }
                                }
                            }
                            if (exit)
                            {
                                break;
                            }
                        }
                        if (coord != null)
                        {
                            (ie.Fi.Location as LocationPoint).Point = coord;
                        }
                    }
                }
            }
            catch
            { }

        }


        /// <summary>
        /// Returns lines of points parallel to orientation, each line sorted by distance from
        /// origin. Lines come out in the order of their seeds, and each seed is the nearest
        /// remaining point to origin. A point joins a line when GetVector between it and the seed
        /// matches orientation or its negation. Empty input, or instances without readable points,
        /// give an empty list.
        /// </summary>
        public static List<List<XYZ>> GroupByCoords(List<FamilyInstance> subComponents, XYZ origin, XYZ orientation)
        {
            List<List<XYZ>> result = new List<List<XYZ>>();
            List<XYZ> locationPoints = GetLocationPointsFromSubcomponents(subComponents);
            XYZ testPoint = null;
            //-----------------------------------------------------------------------------------
            var locPointsNear = from point in locationPoints
                                let t = new
                                {
                                    point = point,
                                    distance = origin.DistanceTo(point)
                                }
                                orderby t.distance
                                select t.point;
            // With no points, testPoint stays null and the loop below never runs, so the result is
            // empty.
            if (locPointsNear.Count() > 0)
            {
                testPoint = locPointsNear.First();
            }
            //-----------------------------------------------------------------------------------
            while (locationPoints.Count > 0)
            {

                if (testPoint != null)
                {
                    var tN = from point in locationPoints
                             let t = new
                             {
                                 point = point,
                                 vector = NordeMex.Geometry.VectorUtils.GetVector(point, testPoint),
                             }
                             where t.vector.IsAlmostEqualTo(orientation) || t.vector.IsAlmostEqualTo(orientation.Negate())
                             select t.point;

                    List<XYZ> group = tN.ToList<XYZ>();
                    // The seed is added explicitly so it is grouped and removed with its line;
                    // this shrinks locationPoints on every pass, so the loop ends.
                    group.Add(testPoint);
                    //------------------------------------------------
                    var groupByDistance = from point in @group
                                          let t = new
                                          {
                                              point = point,
                                              distance = origin.DistanceTo(point),
                                          }
                                          orderby t.distance
                                          select t.point;

                    group = groupByDistance.ToList<XYZ>();
                    // Removal uses IsAlmostEqualTo, so other points within tolerance of a grouped
                    // point also leave the pool without being added to any group.
                    RemoveFromList(ref locationPoints, group);
                    result.Add(group);
                }

                if (locationPoints.Count > 0)
                {

                    // The next seed is the remaining point nearest origin.
                    var locPointsNearForNewTest = from point in locationPoints
                                                  let t = new
                                                  {
                                                      point = point,
                                                      distance = origin.DistanceTo(point)
                                                  }
                                                  orderby t.distance
                                                  select t.point;
                    if (locPointsNearForNewTest.Count() > 0)
                    {
                        testPoint = locPointsNearForNewTest.First();
                    }
                }

            }

            return result;
        }


        /// <summary>
        /// Null instances, and those whose location point lookup throws, are skipped, so the result
        /// can be shorter than the input.
        /// </summary>
        private static List<XYZ> GetLocationPointsFromSubcomponents(List<FamilyInstance> subComponents)
        {
            List<XYZ> locPoints = new List<XYZ>();

            foreach (FamilyInstance fi in subComponents)
            {
                if (fi != null)
                    try
                    {
                        locPoints.Add(LocationUtils.GetLocationPointPoint(fi));
                    }
                    catch
                    { }
            }
            return locPoints;
        }

        /// <summary>
        /// For each point to remove, removes every entry almost equal to it, changing the list in
        /// place.
        /// </summary>
        public static void RemoveFromList(ref List<XYZ> points, List<XYZ> pointsToRemove)
        {
            foreach (XYZ pToRemove in pointsToRemove)
            {
                points.RemoveAll(x => x.IsAlmostEqualTo(pToRemove));
            }
        }

        /// <summary>
        /// Lets the user pick one Generic Model family type that passes
        /// SprinklerVirtualGridElementSelectionFilter. Returns null when the dialog is cancelled,
        /// nothing is selected, or the chosen element is not a FamilySymbol.
        /// </summary>
        public static FamilySymbol PromptToSelectThrowSymbol(Autodesk.Revit.UI.UIApplication uiApp, string formCaption)
        {
            Document doc = uiApp.ActiveUIDocument.Document;
            HashSet<ElementId> elementIdsToShow = new HashSet<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> elements = collector.OfCategory(BuiltInCategory.OST_GenericModel).WhereElementIsElementType().ToElements();
            SprinklerVirtualGridElementSelectionFilter filter = new SprinklerVirtualGridElementSelectionFilter();
            foreach (Element element in elements)
            {
                if (element is FamilySymbol)
                {
                    FamilySymbol familySymbol = (FamilySymbol)element;
                    if (familySymbol != null && filter.AllowElement(familySymbol))
                    {
                        elementIdsToShow.Add(familySymbol.Id);
                    }
                }

            }

            //-----------------------------------------
            FamilySymbol throwFitting = null;
            CategoryBrowserForm catBrowserForm = new CategoryBrowserForm(null);
            catBrowserForm.ShowKeepOldDimensionsCheckBox(false);
            catBrowserForm.buttonEditFamilySetVisible(false);
            catBrowserForm.buttonCloseVisible(true);
            catBrowserForm.buttonOkVisible(true);
            // The browser is limited to the filtered type ids gathered above.
            catBrowserForm.InitializeForSpecifiedFamilies(uiApp, elementIdsToShow, null);
            catBrowserForm.Text = formCaption;
            if (catBrowserForm.ShowDialog() == DialogResult.OK && catBrowserForm.SelectedElementId != null)
            {
                Element selectElement = CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, catBrowserForm.SelectedElementId);

                return selectElement as FamilySymbol;
            }
            return throwFitting;
        }

        /// <summary>
        /// Counts non-null cells; for example, a 2x3 array with one null cell gives 5. Null cells
        /// are the ones MoveXYElementsToPoints treats as unavailable.
        /// </summary>
        public static int GetValidCoordinatesCount(XYZ[,] coords)
        {
            int count = 0;
            for (int i = 0; i < coords.GetLength(0); i++)
            {
                for (int l = 0; l < coords.GetLength(1); l++)
                {
                    if (coords[i, l] != null)
                    {
                        count += 1;
                    }
                }
            }
            return count;
        }
    }
}
