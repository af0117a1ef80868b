/*
 * Defines a class whose only member is a parameterless constructor that does nothing, so it holds
 * no state.
 */
using System.Runtime.Remoting.Contexts;
using Autodesk.Revit.DB;
using FenveRex.UnitUtilities;
using NordeMex.Geometry;
using NordeMex.GlobalConstants;


namespace FenveRex.Extentions.Migrate2013.Schedules
{
    class ExportedScheduleDataParser
    {
        public ExportedScheduleDataParser()
        {
            
        }
    }
}
