using System;
using Autodesk.Revit.DB;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.MEP.Common
{
    /// <summary>
    /// A hanger whose connection (the side that attaches to a wall or deck) can turn about the
    /// hanger's hand direction, the direction of the MEP curve it carries, by its
    /// "Connection Rotated" angle parameter. With the angle 0 the connection faces the hanger's
    /// facing direction.
    /// </summary>
    public class RotatedFamilyAndConnection
    {
        private readonly FamilyInstance _familyInstance;

        public RotatedFamilyAndConnection(FamilyInstance familyInstance)
        {
            _familyInstance = familyInstance;
        }

        private Parameter ConnectionRotatedParameter
        {
            get
            {
                bool byType = false;
                Parameter p = _familyInstance.GetParameter_InstanceOrType(HangersManager.ConnectionRotated_ParameterName, ref byType);
                return p != null && p.StorageType == StorageType.Double ? p : null;
            }
        }

        /// <summary>
        /// The direction the connection faces; null when the hanger has no orientation.
        /// </summary>
        public XYZ GetConnectionOrientation()
        {
            try
            {
                XYZ facing = _familyInstance.FacingOrientation;
                XYZ axis = _familyInstance.HandOrientation;
                Parameter p = ConnectionRotatedParameter;
                double angle = p != null ? p.AsDouble() : 0;
                return Transform.CreateRotation(axis, angle).OfVector(facing).Normalize();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Turns the connection towards the direction (its part across the hanger's hand direction)
        /// by setting the "Connection Rotated" angle, kept between -PI and PI. False when the hanger
        /// has no such parameter, it is read-only or the direction runs along the hand direction.
        /// </summary>
        public bool PointConnectorToDirection(XYZ direction)
        {
            Parameter p = ConnectionRotatedParameter;
            if (p == null || p.IsReadOnly || direction == null)
                return false;
            XYZ axis = _familyInstance.HandOrientation;
            XYZ across = direction - axis * direction.DotProduct(axis);
            if (across.GetLength() < 1e-9)
                return false;
            double angle = _familyInstance.FacingOrientation.AngleOnPlaneTo(across, axis);
            if (angle > Math.PI)
                angle -= 2 * Math.PI;
            return p.Set(angle);
        }
    }
}
