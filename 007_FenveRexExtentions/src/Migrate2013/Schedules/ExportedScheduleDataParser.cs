using System.Runtime.Remoting.Contexts;
using Autodesk.Revit.DB;
using Autodesk.Revit.Utility;
using FenveRex.UnitUtilities;
using NordeMex.DebugUtils.Logging;
using NordeMex.Geometry;
using NordeMex.GlobalConstants;
using NordeMex.GlobalConstants.BuildingTypeInfo;
using IFC;
using Universities.Importer;


namespace FenveRex.Extentions.Migrate2013.Schedules
{
    /// <summary>
    /// Has only an empty constructor and no state.
    /// </summary>
    class ExportedScheduleDataParser
    {
        public ExportedScheduleDataParser()
        {
            
        }
    }
}
