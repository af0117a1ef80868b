/*
 * Wall helpers that read a wall's facing direction and create walls through the Revit Wall.Create
 * overloads. Each method catches every exception and returns null instead of throwing.
 */
using Autodesk.Revit.DB;
using NordeMex.Geometry;
using UI = Autodesk.Revit.UI;
using RevitAPI = Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;


namespace NordeMex.ElementUtils
{ 
    public class WallUtils
    {
        /// <summary>
        /// Возвращает направление нормали стены
        /// </summary>
        public static XYZ GetRealWallOrientation(Wall wall)
        {    

            try
            {
                if (wall != null)
                {
                    // Both branches return wall.Orientation unchanged, so the result is the same
                    // whether or not the wall is flipped; null for a null wall.
                    if (wall.Flipped)
                    {
                        return wall.Orientation;
                    }
                    else
                    {
                        return wall.Orientation;
                    }

                }

            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Builds a wall from every curve in the array, converted to a list; any failure, including
        /// a null type or level, yields null.
        /// </summary>
        public static Wall NewWall(Autodesk.Revit.DB.Document document, CurveArray curveArray,
                                 WallType wallType, Level level, bool structural, XYZ normal)
        {
            Wall result = null;
            try
            {
                result = Wall.Create(document, GeneralUtils.ConvertToList(curveArray), wallType.Id, level.Id, structural, normal);
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Creates a single-curve wall with explicit height, base offset and flip; exceptions are
        /// swallowed and null is returned.
        /// </summary>
        public static Wall NewWall(Autodesk.Revit.DB.Document document, Curve curve, WallType wallType, 
            Level level, double height, double offset, bool flip, bool structural)
        {
            Wall result = null;
            try
            { 

                result = Wall.Create(document, curve, wallType.Id, level.Id, height, offset, flip, structural);
            }
            catch
            {
            }
            return result;
        }
    }
}
