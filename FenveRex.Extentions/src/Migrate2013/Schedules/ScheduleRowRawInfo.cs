/*
 * Declares an internal class whose only member is an empty constructor.
 */
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Migrate2013.Schedules
{
    internal class ScheduleRowRawInfo
    {
        public ScheduleRowRawInfo()
        {
           
        }
    }
}
