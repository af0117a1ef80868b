/*
 * Holds the default throw, X/Y spacing, rounding step, wall offset, elevation and maximum counts
 * for a virtual grid. It keeps two saved copies, one for spaces and one for walls, each in its own
 * XML file handled by ApplicationData. The Get methods try to read the matching file. When that
 * read yields nothing, they build values from the document's display unit system. The Set methods
 * write a given instance back to the matching file.
 */
using Autodesk.Revit.DB;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    public class VirtualGridInfoDefaults
    {
        #region default data

        private double _throw = 0.0;

        /// <summary>
        /// These are public static fields that are not readonly, so each Get/Set pair uses whatever
        /// name they hold at call time.
        /// </summary>
        public static string spaceXmlFileName = @"VirtualGridDefaults.xml";
        public static string wallXmlFileName = @"VirtualGridDefaultsWall.xml";
        #endregion

        #region parameters
        public double Throw
        {
            get { return this._throw; }
            set { this._throw = value; }
        }

        private double _distance_X = 10.0;
        public double Distance_X
        {
            get { return this._distance_X; }
            set { this._distance_X = value; }
        }

        private double _distance_Y = 10.0;
        public double Distance_Y
        {
            get { return this._distance_Y; }
            set { this._distance_Y = value; }
        }

        /// <summary>
        /// This is about one sixth, and both imperial branches of the constructor use the same
        /// value.
        /// </summary>
        private double _distances_Round_To = 0.1666666666666;
        public double Distances_Round_To 
        {
            get { return this._distances_Round_To; }
            set { this._distances_Round_To = value; }
        }

        private double _min_Distance_From_Wall = 0.0;
        public double Min_Distance_From_Wall
        {
            get { return this._min_Distance_From_Wall; }
            set { this._min_Distance_From_Wall = value; }
        }

        private double _diffuser_Elevation = 9.0;
        public double Diffuser_Elevation
        {
            get { return this._diffuser_Elevation; }
            set { this._diffuser_Elevation = value; }
        }

        /// <summary>
        /// Both counts start from GlobalParametersVG.VirtualGridMaxXYCount, and no constructor
        /// branch changes them. A new instance therefore keeps that limit unless a stored file or a
        /// caller sets another.
        /// </summary>
        private int _maximumCountX = GlobalParametersVG.VirtualGridMaxXYCount;
        public int MaximumCountX
        {
            get { return this._maximumCountX; }
            set { this._maximumCountX = value; }
        }

        private int _maximumCountY = GlobalParametersVG.VirtualGridMaxXYCount;
        public int MaximumCountY
        {
            get { return this._maximumCountY; }
            set { this._maximumCountY = value; }
        }
        #endregion

        #region constructors
        /// <summary>
        /// This constructor keeps the field initializers. A call with no arguments binds here
        /// rather than to the overload whose parameters are all optional.
        /// </summary>
        public VirtualGridInfoDefaults()
        {
        }

        /// <summary>
        /// Overwrites the defaults according to the display unit system and whether the grid is
        /// wall-based. With a null doc, or a unit system other than METRIC or IMPERIAL, nothing
        /// changes. In that case wallBased is ignored and the initializer values, which match the
        /// imperial space branch, remain.
        /// </summary>
        public VirtualGridInfoDefaults(Document doc = null, bool wallBased = false)
        {
            if (doc != null)
            {
                if (doc.DisplayUnitSystem == DisplayUnit.METRIC)
                {
                    if (!wallBased)
                    {
                        Throw = 0.0;
                        // Metric values are written as a base figure times 3.28083989501. For
                        // example, 4 * 3.28083989501 ≈ 13.12 and 2.5 * 3.28083989501 ≈ 8.20.
                        Distance_X = 4 * 3.28083989501;
                        Distance_Y = 3 * 3.28083989501;
                        Distances_Round_To = 0.05 * 3.28083989501;
                        Min_Distance_From_Wall = 0.0;
                        Diffuser_Elevation = 2.5 * 3.28083989501;
                    }
                    else
                    {
                        Throw = 0.0;
                        Distance_X = 1 * 3.28083989501;
                        Distance_Y = 1 * 3.28083989501;
                        Distances_Round_To = 0.05 * 3.28083989501;
                        Min_Distance_From_Wall = 0.0;
                        Diffuser_Elevation = 0.0;
                    }
                }
                else if (doc.DisplayUnitSystem == DisplayUnit.IMPERIAL)
                {
                    if (!wallBased)
                    {
                        Throw = 0.0;
                        Distance_X = 10.0;
                        Distance_Y = 10.0;
                        Distances_Round_To = 0.1666666666666;
                        Min_Distance_From_Wall = 0.0;
                        Diffuser_Elevation = 9.0;
                    }
                    else
                    {
                        Throw = 0.0;
                        Distance_X = 3.0;
                        Distance_Y = 3.0;
                        Distances_Round_To = 0.1666666666666;
                        Min_Distance_From_Wall = 0.0;
                        Diffuser_Elevation = 0.0;
                    }
                }
            }
        }
        #endregion

        #region get set defaults
        public static VirtualGridInfoDefaults GetVirtualGridDefaultsSpace(Document doc = null)
        {
            VirtualGridInfoDefaults result = null;
            try
            {
                // Any exception from the read is swallowed and leaves result null. An object of
                // another type also becomes null through the as cast, so both cases fall through
                // to the computed defaults.
                result = ApplicationData.DeserializeXml(typeof(VirtualGridInfoDefaults), spaceXmlFileName) as VirtualGridInfoDefaults;
            }
            catch
            {
            }
            if (result != null) return result;
            // The fallback is built from doc but not saved, so the file stays absent until
            // SetVirtualGridDefaultsSpace runs.
            return new VirtualGridInfoDefaults(doc);
        }

        public static VirtualGridInfoDefaults GetVirtualGridDefaultsWall(Document doc = null)
        {
            VirtualGridInfoDefaults result = null;
            try
            {
                result = ApplicationData.DeserializeXml(typeof(VirtualGridInfoDefaults), wallXmlFileName) as VirtualGridInfoDefaults;
            }
            catch
            {
            }
            if (result != null) return result;
            // This is the same fallback as the space version, but with wallBased set to true.
            return new VirtualGridInfoDefaults(doc, true);
        }

        public static void SetVirtualGridDefaultsSpace(VirtualGridInfoDefaults defaultSetings)
        {
            // A null argument writes nothing. Exceptions while writing are ignored, so the caller
            // gets no signal of whether the file was saved.
            if (defaultSetings != null)
            {
                try
                {
                    ApplicationData.SerializeXml(defaultSetings, spaceXmlFileName);
                }
                catch 
                {
                }
            }
        }

        public static void SetVirtualGridDefaultsWall(VirtualGridInfoDefaults defaultSetings)
        {
            // Follows the same null check and ignored-exception pattern as
            // SetVirtualGridDefaultsSpace, but targets wallXmlFileName.
            if (defaultSetings != null)
            {
                try
                {
                    ApplicationData.SerializeXml(defaultSetings, wallXmlFileName);
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
