using Tallenex.Gui;
using FenveRex.ExcelReader;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace FenveRex.Extentions.Migrate2013.Schedules
{
    /// <summary>
    /// Holds nothing yet; built with an empty constructor.
    /// </summary>
    class SchedulePicker
    {
        public SchedulePicker()
        {
        }
    }
}
