/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
using Tallenex.Gui;
using FenveRex.ExcelReader;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveRex.Extentions.Migrate2013.Schedules
{
    class SchedulePicker
    {
        public SchedulePicker()
        {
        }
    }
}
