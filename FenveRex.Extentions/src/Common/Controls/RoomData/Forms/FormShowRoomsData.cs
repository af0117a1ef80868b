using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls.RoomData.HellperClasses;
using FenveRex.Extentions.Common.Forms;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls.RoomData.Forms
{
    /// <summary>
    /// The room data of the rooms chosen in a grid (the "RoomCurves" table of RoomWalls.GetRoomsWalls):
    /// one row per boundary segment, then the rooms' floors and ceilings; the columns shown are those
    /// checked in the room data settings (RoomDataSettings' _RoomDataCompact.xml), all without saved
    /// settings.
    /// </summary>
    public class FormShowRoomsData : FormShowData
    {
        /// <summary>
        /// Set by a modeless caller: changes made from the form open their own transaction.
        /// </summary>
        public bool initTransaction4Modless;

        public FormShowRoomsData(DataTable roomCurves, DataTable selectionIds, UIApplication uiApp, string name)
            : base(roomCurves.DefaultView.ToTable(false, GetVisibleColumns(roomCurves)).DefaultView, Localization.GetString(name), DataGridViewSelectionMode.FullRowSelect)
        {
        }

        // The grid gets only these columns, as RoomDataCommand's does: Mono's grid makes its columns when it is
        // shown, after a visibility list would have applied.
        private static string[] GetVisibleColumns(DataTable roomCurves)
        {
            RoomsData settings = RoomsData.init(true, "_RoomDataCompact.xml");
            return roomCurves.Columns.Cast<DataColumn>().Where(c => c.DataType != typeof(Element)
                && (settings == null || settings.GetPropertyValue(c.ColumnName) || settings.GetPropertyValue(c.ColumnName + "S"))).Select(c => c.ColumnName).ToArray();
        }
    }
}
