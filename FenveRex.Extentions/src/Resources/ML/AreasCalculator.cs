/*
 * Provides, as compile-time string constants, the keys of the door, window and floor calculations'
 * messages and captions, each constant's value being exactly its own name.
 */
namespace FenveRex.Extentions.Resources.ML
{
    /// <summary>
    /// Message and caption keys of the door, window and floor calculations (Calculate/Areas/AreasCalculator).
    /// </summary>
    public static class AreasCalculator
    {
        /// <summary>
        /// Label keys, listed alphabetically, that name the captions for doors, windows, floors,
        /// excluded room names and room parameters.
        /// </summary>
        public const string labelCommonDoorsWindows = "labelCommonDoorsWindows";
        public const string labelDoors = "labelDoors";
        public const string labelDoorsMaterials = "labelDoorsMaterials";
        public const string labelExcludeRoomsNames = "labelExcludeRoomsNames";
        public const string labelFloors = "labelFloors";
        public const string labelFloorsMaterial = "labelFloorsMaterial";
        public const string labelIncluded = "labelIncluded";
        public const string labelRoomParameterArea = "labelRoomParameterArea";
        public const string labelRoomParameterFloorAltitude = "labelRoomParameterFloorAltitude";
        public const string labelRoomParameterFloorAltitudeRough = "labelRoomParameterFloorAltitudeRough";
        public const string labelWindows = "labelWindows";
        public const string labelWindowsMaterial = "labelWindowsMaterial";
        /// <summary>
        /// Message keys follow the same rule as the labels; renaming a constant without changing
        /// its value leaves the key text unchanged.
        /// </summary>
        public const string message001 = "message001";
        public const string message003 = "message003";
        public const string message004 = "message004";
        public const string message005 = "message005";
    }
}
