/*
 * Builds, for one mark parameter name, the parameter objects a sort mark setup uses. These are the
 * target text parameter that receives each mark, and a fixed set of values the tool computes
 * itself: positions along and against each axis, order along model lines, level data, room data
 * and the element's unique id. Each object is exposed through a property with a private setter, so
 * callers share these instances rather than making their own. All of them are instance parameters
 * and are not given default names.
 */
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls.SortMark.Config
{
    /// <summary>
    /// The parameter that receives the marks, and the values that the tool works out itself and
    /// offers for sorting.
    /// </summary>
    public class SMPredefinedParameters
    {
        public SMParameter ParameterSortMark { get; private set; }
        public SMParameter ParameterPositionX { get; private set; }
        public SMParameter ParameterPositionMinusX { get; private set; }
        public SMParameter ParameterPositionY { get; private set; }
        public SMParameter ParameterPositionMinusY { get; private set; }
        public SMParameter ParameterPositionZ { get; private set; }
        public SMParameter ParameterPositionMinusZ { get; private set; }
        public SMParameter ParameterByModelLines { get; private set; }
        public SMParameter ParameterHostLevel { get; private set; }
        public SMParameter ParameterLevelName { get; private set; }
        public SMParameter ParameterLevelNumber { get; private set; }
        public SMParameter ParameterLevelElevation { get; private set; }
        public SMParameter ParameterElementUniqueId { get; private set; }
        public SMParameter ParameterRoomName { get; private set; }
        public SMParameter ParameterRoomNumber { get; private set; }
        public SMParameter ParameterRoomId { get; private set; }

        /// <summary>
        /// sortMarkParameterName: the instance text parameter that receives the marks.
        /// </summary>
        public SMPredefinedParameters(string sortMarkParameterName)
        {
            // The target is a plain Parameter, not a predefined one, and its internal and shown
            // names are both the given name. It stores text because marks are built as strings.
            // Exists is not set here, unlike the predefined values.
            ParameterSortMark = new SMParameter
            {
                Type = SMParameter.ParameterType.Parameter,
                Source = SMParameter.ParameterSource.Instance,
                InternalName = sortMarkParameterName,
                DisplayName = sortMarkParameterName,
                StorageType = SMParameter.ParameterStorageType.String,
                DisplayType = SMParameter.ParameterStorageType.String,
                UseDefaultName = false
            };
            // Short aliases for the storage types used in the calls below.
            var d = SMParameter.ParameterStorageType.Double;
            var s = SMParameter.ParameterStorageType.String;
            var i = SMParameter.ParameterStorageType.Integer;
            // Each internal name also forms the localization key: "PositionX" is looked up as
            // "SortMark_PositionX", with "Position X" passed as the text.
            ParameterPositionX = Predefined("PositionX", "Position X", d);
            ParameterPositionMinusX = Predefined("PositionMinusX", "Position -X", d);
            ParameterPositionY = Predefined("PositionY", "Position Y", d);
            ParameterPositionMinusY = Predefined("PositionMinusY", "Position -Y", d);
            ParameterPositionZ = Predefined("PositionZ", "Position Z", d);
            ParameterPositionMinusZ = Predefined("PositionMinusZ", "Position -Z", d);
            ParameterByModelLines = Predefined("ByModelLines", "Order along model lines", s);
            ParameterHostLevel = Predefined("HostLevel", "Host level", s);
            ParameterLevelName = Predefined("LevelName", "Level name", s);
            // The level number is the only integer value. The numbering comparer sorts int and
            // double values as numbers and all other values as text, ignoring case.
            ParameterLevelNumber = Predefined("LevelNumber", "Level number", i);
            ParameterLevelElevation = Predefined("LevelElevation", "Level elevation", d);
            ParameterElementUniqueId = Predefined("ElementUniqueId", "Element unique id", s);
            ParameterRoomName = Predefined("RoomName", "Room name", s);
            ParameterRoomNumber = Predefined("RoomNumber", "Room number", s);
            ParameterRoomId = Predefined("RoomId", "Room id", s);
        }

        /// <summary>
        /// Every predefined value is an instance PredefinedParameter marked Exists, with its
        /// display type equal to its storage type.
        /// </summary>
        private static SMParameter Predefined(string internalName, string displayName, SMParameter.ParameterStorageType storageType)
        {
            return new SMParameter
            {
                Type = SMParameter.ParameterType.PredefinedParameter,
                Source = SMParameter.ParameterSource.Instance,
                InternalName = internalName,
                DisplayName = Localization.GetString("SortMark_" + internalName, displayName),
                StorageType = storageType,
                DisplayType = storageType,
                UseDefaultName = false,
                Exists = true
            };
        }
    }
}
