using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Calculate.Heating
{
    /// <summary>
    /// Names of the room data that the radiator sizing groups by.
    /// </summary>
    public static class MyRoomInfoUtils
    {
        /// <summary>
        /// The name of the room (space) number parameter (ROOM_NUMBER).
        /// </summary>
        public static string GetRoomNumber_ParameterName()
        {
            return LabelUtils.GetLabelFor(BuiltInParameter.ROOM_NUMBER);
        }
    }
}
