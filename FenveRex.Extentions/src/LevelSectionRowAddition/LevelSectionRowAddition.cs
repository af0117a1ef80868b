/*
 * Splits element rows by building level. For each row present on entry, it compares the element's
 * bounding box in a 3D view with the sorted project levels. For each level the box is judged to
 * occupy, it appends a copy of the row with LevelSection set to that level's name. The table is
 * changed in place, and rows need an ElementObject holding an Element and a LevelSection column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Windows;
using System.Xml;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Selection;




namespace FenveRex.Extentions.LevelSectionRowAddition
{
    public class LevelSectionRowAddition
    {
        public static void AddLevelSelectionRows(ref DataTable dsData, UIApplication uiApp)
        {
            DataTable dt = dsData;

            Document doc = uiApp.ActiveUIDocument.Document;

            FilteredElementCollector c = new FilteredElementCollector(doc);
            IList<Element> elems = c.OfClass(typeof(Level)).ToElements();
            List<Level> levelList = new List<Level>();

            foreach (Element elem in elems)
            {
                levelList.Add(elem as Level);
            }
            // The loop below treats levelList[iLevel + 1] as the level above levelList[iLevel], so
            // the boundary tests depend on this sort order.
            levelList.Sort(new NordeMex.ElementUtils.LevelListSorter());
            View3D view3D = null;
            FilteredElementCollector cview = new FilteredElementCollector(doc);
            ICollection<Element> views3D = cview.OfClass(typeof(View3D)).ToElements();
            // Keeps the last non-template 3D view in collector order; if there is none, view3D
            // stays null and is passed that way to get_BoundingBox.
            foreach (Element elem in views3D)
            {
                View3D view = elem as View3D;
                if (!view.IsTemplate)
                {
                    view3D = view;
                }
                }
            int iInitRowCount = dt.Rows.Count;
            for (int iRow = 0; iRow < iInitRowCount; iRow++)        // rows added below are not revisited
            {
                Element elem = dt.Rows[iRow]["ElementObject"] as Element;
                // An empty LevelSection is filled from the element's level before any copy is
                // made, so the name comparisons below have a value to test against.
                if (string.IsNullOrEmpty(dt.Rows[iRow]["LevelSection"].ToString()))
                {
                    dt.Rows[iRow]["LevelSection"] = NordeMex.ElementUtils.LevelUtils.Level(elem).Name;
                }
                Autodesk.Revit.DB.XYZ vMinPt = null;
                Autodesk.Revit.DB.XYZ vMaxPt = null;
                BoundingBoxXYZ bbox = elem.get_BoundingBox(view3D);
                // A row whose element has no bounding box keeps its row but gets no copies.
                if (bbox == null)
                    continue;
                vMinPt = bbox.Min;
                vMaxPt = bbox.Max;


                // elems and levelList hold the same levels, so this is the number of levels.
                int iLevelCount = elems.Count;

                for (int iLevel = 0; iLevel < iLevelCount; iLevel++)
                {
                    // Work through each level in the project.
                    Level level = null;
                    Level level_next = null;

                    double zLevelHeight = 0;
                    double zLevelHeight_next = 0;
                    // For the top index zLevelHeight_next stays 0. With a single level, index 0 is
                    // also the top index, and the first branch below handles it with that 0.
                    if (iLevel != iLevelCount - 1)
                    {
                        level = levelList[iLevel];
                        level_next = levelList[iLevel + 1];

                        zLevelHeight = level.Elevation;
                        zLevelHeight_next = level_next.Elevation;
                    }
                    else // highest level
                    {
                        level = levelList[iLevel];
                        zLevelHeight = level.Elevation;
                    }

                    if (iLevel == 0)
                    {
                        // Lowest level: the box bottom is at least 0.1 above this level and more
                        // than 0.1 below the next. With levels at 0, 10, 20 and 30 and a box from
                        // Z 5 to 25, 0.1 <= 5 and 9.9 > 5, so a level-0 copy is made.
                        if (zLevelHeight + 0.1 <= vMinPt.Z && zLevelHeight_next - 0.1 > vMinPt.Z)      // partial
                        {
                            DataRow newRow = dt.NewRow();
                            foreach (DataColumn column in dt.Columns)
                            {
                                // The copy takes every column from the source row, ElementObject
                                // included, before LevelSection is overwritten.
                                newRow[column.ColumnName] = dt.Rows[iRow][column.ColumnName];
                            }
                            // The copy is added only when its level name differs from the source
                            // row's LevelSection, so the source row stands for its own level. In
                            // the example, if the source says the level at 10, only the copies for
                            // 0 and 20 are added.
                            newRow["LevelSection"] = levelList[iLevel].Name;
                            // double check
                            if (dt.Rows[iRow]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                                dt.Rows.Add(newRow);
                        }
                    }
                    else if (iLevel == iLevelCount - 1)
                    {
                        // Top level: the box top rises at least 0.1 above it. In the example, 30.1
                        // <= 25 fails, so no copy is made.
                        if (zLevelHeight + 0.1 <= vMaxPt.Z)
                        {
                            DataRow newRow = dt.NewRow();
                            foreach (DataColumn column in dt.Columns)
                            {
                                newRow[column.ColumnName] = dt.Rows[iRow][column.ColumnName];
                            }
                            newRow["LevelSection"] = levelList[iLevel].Name;
                            // double check
                            if (dt.Rows[iRow]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                                dt.Rows.Add(newRow);
                        }
                    }
                    else // cases in middle            
                    {
                        // Box bottom lies in this storey and its top is at least 0.1 above the
                        // next level. The three tests are chained with else-if, so one level adds
                        // at most one copy.
                        if ((zLevelHeight <= vMinPt.Z) && (zLevelHeight_next - 0.1 > vMinPt.Z) && zLevelHeight_next <= vMaxPt.Z - 0.1)      // starts on level, order!
                        {
                            DataRow newRow = dt.NewRow();
                            foreach (DataColumn column in dt.Columns)
                            {
                                newRow[column.ColumnName] = dt.Rows[iRow][column.ColumnName];
                            }
                            newRow["LevelSection"] = levelList[iLevel].Name;
                            // double check
                            if (dt.Rows[iRow]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                                dt.Rows.Add(newRow);

                        }
                        else if ((zLevelHeight >= vMinPt.Z) && (zLevelHeight_next <= vMaxPt.Z - 0.1))     // higher end starts on level
                        {
                            DataRow newRow = dt.NewRow();
                            foreach (DataColumn column in dt.Columns)
                            {
                                newRow[column.ColumnName] = dt.Rows[iRow][column.ColumnName];
                            }
                            newRow["LevelSection"] = levelList[iLevel].Name;
                            // double check
                            if (dt.Rows[iRow]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                                dt.Rows.Add(newRow);
                        }
                        else if ((zLevelHeight < vMaxPt.Z - 0.1) && (zLevelHeight_next >= vMaxPt.Z - 0.1))
                        {
                            DataRow newRow = dt.NewRow();
                            foreach (DataColumn column in dt.Columns)
                            {
                                newRow[column.ColumnName] = dt.Rows[iRow][column.ColumnName];
                            }
                            newRow["LevelSection"] = levelList[iLevel].Name;
                            // double check
                            if (dt.Rows[iRow]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                                dt.Rows.Add(newRow);
                        }
                    }



                }

            }
        }
    }
}
