using System.Xml.Serialization;

namespace FenveRex.Extentions.Common.Controls.SortMark.Config
{
    /// <summary>
    /// One value that elements can be sorted by: a parameter (by name or built in) of the element
    /// or of a related element (its type, family, host, host type or space), or a value the tool
    /// works out itself (position, level, room, order along model curves).
    /// Two entries are the same parameter when their ID() is the same.
    /// </summary>
    public class SMParameter
    {
        public enum ParameterType
        {
            Parameter,
            BuiltInParameter,
            PredefinedParameter
        }

        public enum ParameterSource
        {
            Instance,
            Type,
            Family,
            Host,
            HostType,
            Room
        }

        /// <summary>
        /// Same numbers as Autodesk.Revit.DB.StorageType, which is cast to it.
        /// </summary>
        public enum ParameterStorageType
        {
            None = 0,
            Integer = 1,
            Double = 2,
            String = 3,
            ElementId = 4
        }

        public ParameterType Type { get; set; }
        public ParameterSource Source { get; set; }
        public string InternalName { get; set; }
        public string DisplayName { get; set; }
        public ParameterStorageType StorageType { get; set; }
        public ParameterStorageType DisplayType { get; set; }
        /// <summary>
        /// When true, the display name is made from the found parameter's name and its source.
        /// </summary>
        public bool UseDefaultName { get; set; }

        /// <summary>
        /// Found on the elements being sorted (not saved with a configuration).
        /// </summary>
        [XmlIgnore]
        public bool Exists { get; set; }

        public SMParameter()
        {
            UseDefaultName = true;
        }

        public string ID()
        {
            return Type + ":" + Source + ":" + InternalName;
        }

        public override bool Equals(object obj)
        {
            SMParameter other = obj as SMParameter;
            return !ReferenceEquals(other, null) && other.ID() == ID();
        }

        public override int GetHashCode()
        {
            return ID().GetHashCode();
        }

        public static bool operator ==(SMParameter a, SMParameter b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(SMParameter a, SMParameter b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return DisplayName ?? InternalName;
        }
    }
}
