/*
 * Computes an element's height above its host's level and writes it into a named parameter. The
 * file also builds the menu item for that command and provides a helper that registers the
 * definitions of a shared parameter file for given categories. Elevation is found by projecting
 * the element's location point onto the host's location curve and subtracting the host level's
 * elevation. The writer either stores the raw internal value or converts it to the document's
 * display length unit as text. The calculation and parameter methods swallow exceptions, so
 * failures show only as NaN or as parameters left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
 

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands
{
    public class CalculateElevationFromHostLevelCommand
    {

        public static System.Windows.Forms.ToolStripMenuItem GetToolStripItem()
        {
            System.Windows.Forms.ToolStripMenuItem t = new System.Windows.Forms.ToolStripMenuItem();

            t = new System.Windows.Forms.ToolStripMenuItem();

            t.Name = "menuItemCalcElevationFromHostLevel";
            t.Size = new System.Drawing.Size(203, 22);
            t.Text = Tallenex.Mui.Localization.GetString("menuItemCalcElevationFromHostLevel");

            return t;
        }

        /// <summary>
        /// A null list or blank name does nothing. The per-element overload catches its own
        /// exceptions, so one failing element does not stop the rest.
        /// </summary>
        public static void CalculateElevation(List<Element> elements, string parameterName, StorageType st = StorageType.String)
        {
            try
            {
                if (elements == null || string.IsNullOrWhiteSpace(parameterName))
                    return;

                foreach (Element el in elements)
                {
                    CalculateElevation(el, parameterName, st);
                }
            }
            catch { }
        }

        /// <summary>
        /// For String storage the value is converted from internal API units to the document's
        /// display length unit with rounding, then written as text via ToString, which follows the
        /// current culture's decimal separator. For any other storage type the unconverted internal
        /// value is written. A NaN result leaves the parameter untouched.
        /// </summary>
        public static void CalculateElevation(Element el, string parameterName, StorageType st = StorageType.String)
        {
            try
            {
                if (el == null || string.IsNullOrWhiteSpace(parameterName))
                    return;

                double elevation = CalculateElevation(el);

                if (!double.IsNaN(elevation))
                {
                    if (st == StorageType.String)
                    {
                        elevation = FenveRex.UnitUtilities.MyUnit.ConvertFromApiWithRounding(elevation, FenveRex.UnitUtilities.MyUnit.GetDisplayUnitType(el.Document, UnitType.UT_Length), UnitType.UT_Length, el.Document);

                        ParameterUtils.SetParameterValue(el, parameterName, elevation.ToString());
                    }
                    else
                    {
                        ParameterUtils.SetParameterValue(el, parameterName, elevation);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Returns NaN when the element has no point location, has no host, the host has no
        /// location curve or level, or anything throws. Example: a point projected onto the host
        /// curve at Z 12.5 with a host level at 10.0 gives 2.5. The result is in internal units and
        /// measured from the host's level, not the element's.
        /// </summary>
        public static double CalculateElevation(Element el)
        {
            double elevation = double.NaN;

            try
            {
                if (el == null)
                    return elevation;

                XYZ pointLocation = NordeMex.Geometry.LocationUtils.GetLocationPointPoint(el);
                if (pointLocation == null)
                    return elevation;
              

                Element host = NordeMex.ElementExtentions.ElementInfoCS.GetHostElement(el);
                
                if (host == null)
                    return elevation;

               
                Curve crv = NordeMex.ElementUtils.GeometryUtils.LocationExtensionUtils.GetLocationCurveCurveRecalculated(host);
                if (crv == null)
                    return elevation;

                
                Level level = LevelUtils.GetLevel(host);
                if (level == null)
                    return elevation;

                XYZ projPoint = ProjectionUtils.GetPointProjected(crv, pointLocation);

                elevation = projPoint.Z - level.Elevation;
            }
            catch { }

            return elevation;
        }

        /// <summary>
        /// Nothing happens when categories is empty or the file does not exist. Otherwise the
        /// application is pointed at fullFileName, and every group and definition in it is read
        /// into one dictionary per group. Each definition is bound to all the given categories
        /// under group pg, and each group is passed to SharedParameters.CreateSharedParametersNew.
        /// oriShared is restored at the end, but an exception before that point is swallowed and
        /// the application stays on fullFileName.
        /// </summary>
        public static void CreateSharedParameters(Document doc, List<Category> categories, string fullFileName, string oriShared, BuiltInParameterGroup pg = BuiltInParameterGroup.PG_DATA)
        {
            if (categories == null || categories.Count <= 0)
                return;

            try
            {
                if (System.IO.File.Exists(fullFileName))
                {
                    var combined = new Dictionary<string, Dictionary<String, Utilities.SharedParameters.Definition>>();
                    var elementsCategories = new CategorySet();

                    categories.ForEach(x => elementsCategories.Insert(x));

                    // Must be set before OpenSharedParameterFile, which reads the file the
                    // application currently points at.
                    doc.Application.SharedParametersFilename = fullFileName;

                    DefinitionFile dfOpen = doc.Application.OpenSharedParameterFile();
                    if (dfOpen != null)
                    {
                        foreach (DefinitionGroup dg in dfOpen.Groups)
                        {
                            // Add throws on a repeated group name, and the outer catch turns that
                            // into an early exit.
                            combined.Add(dg.Name, new Dictionary<String, Utilities.SharedParameters.Definition>());
                            
                            foreach (ExternalDefinition ed in  dg.Definitions)
                            {
                                if (ed != null)
                                {
                                    // Uses the indexer, so a repeated definition name within one
                                    // group keeps the last definition.
                                    combined[dg.Name][ed.Name] = new Utilities.SharedParameters.Definition(ed.Name, ed.ParameterType, elementsCategories, pg, true, false);
                                }
                            }
                        }
                    }

                    String result = string.Empty; ;

                    if (elementsCategories != null && elementsCategories.Size > 0)
                    {
                        foreach (var item in combined)
                        {
                            Utilities.SharedParameters.CreateSharedParametersNew(doc, fullFileName, item.Key, item.Value, false, false, true, false, false, false);
                        }

                        result = Utilities.SharedParameters.CreatedParameters;
                    }

                    doc.Application.SharedParametersFilename = oriShared;
                    
                }

            }
            catch {}
        }
    }
}
