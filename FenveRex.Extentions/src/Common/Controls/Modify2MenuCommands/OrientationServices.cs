using System;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Writes an element's orientation (the way a family instance faces, a wall's exterior side) as
    /// compass point and angle from north, formatted by the saved orientation settings
    /// (CalculateOrientation.xml, see CalculateOrientationConfig), into a text parameter.
    /// </summary>
    public static class OrientationServices
    {
        /// <summary>
        /// False when the element has no orientation or no writable text parameter of that name.
        /// </summary>
        public static bool SaveElementOrientation(Element element, string parameterName)
        {
            return CalculateElementOrientation(element, CalculateOrientationConfig.GetConfiguration(), parameterName);
        }

        /// <summary>
        /// As SaveElementOrientation, formatted by the given orientation settings.
        /// </summary>
        public static bool CalculateElementOrientation(Element element, CalculateOrientationConfig config, string parameterName)
        {
            XYZ direction = null;
            if (element is FamilyInstance)
                direction = ((FamilyInstance)element).FacingOrientation;
            else if (element is Wall)
                direction = ((Wall)element).Orientation;
            Parameter parameter = element.LookupParameter(parameterName);
            if (direction == null || parameter == null || parameter.IsReadOnly || parameter.StorageType != StorageType.String)
                return false;

            // North is the shared coordinates' Y axis; the angle runs counter-clockwise from it.
            direction = element.Document.ActiveProjectLocation.GetTotalTransform().Inverse.OfVector(direction);
            double angle = Math.Atan2(-direction.X, direction.Y);

            string text = config.FormatValue(GetOrientation(angle, config.Compass).ToString(), angle);
            return parameter.Set(text);
        }

        /// <summary>
        /// The compass point nearest to the direction at the angle (radians, counter-clockwise from
        /// north), of 8 or of 16 points.
        /// </summary>
        public static Orientation GetOrientation(double angle, CompassType compass)
        {
            double bearing = -angle * 180.0 / Math.PI;
            if (bearing < 0)
                bearing += 360.0;
            if (compass == CompassType.c16Point)
                return (Orientation)((int)Math.Round(bearing / 22.5) % 16 + 1);
            return (Orientation)(((int)Math.Round(bearing / 45.0) % 8) * 2 + 1);
        }
    }
}
