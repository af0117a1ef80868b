/*
 * Moves the Revit spaces behind the grid's selected rows into a zone, creating that zone first
 * when only a name is given. The name-based overload builds a new zone on the first selected
 * space's level and phase. It adds that zone to the caller's list when the name is new, then hands
 * off to the zone-based overload. That overload detaches each space from its current zone and
 * attaches all of them to the target in one call. It then deletes each former zone left empty,
 * unless it is the default zone, and drops it from the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands
{
    public class SetZone
    {


        private void ChangeSpaceZone(Zone zone, ref List<Zone> zones, DataGridView dgElements, UIApplication uiApp)
        {
            // Selecting several cells in the same row yields that row only once, because of
            // Distinct.
            var rows = dgElements.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct().ToList();
            var zonesInUse = new List<Zone>();
            // Gathers every resolved space so they can all be added to the target zone together
            // after the loop.
            var siteSpace = new SpaceSet();
            foreach (var row in rows)
            {
                var id = new ElementId(System.Convert.ToInt32(row.Cells["Id"].Value));
                var space = NordeMex.ElementUtils.CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, id) as Space;
                if (space == null)
                    continue;

                siteSpace.Insert(space);
                var spaceSet = new SpaceSet();
                spaceSet.Insert(space);

                // Any exception while detaching is swallowed, so the space is still added to the
                // target zone.
                try
                {
                    // Each former zone is recorded once, matched by the comparer, so it is checked
                    // for emptiness only once.
                    if (!zonesInUse.Contains(space.Zone, NordeMex.ElementUtils.ElementComparer<Zone>.Instance))
                        zonesInUse.Add(space.Zone);
                    space.Zone.RemoveSpaces(spaceSet);
                }
                catch (System.Exception)
                {
                }
            }

            zone.AddSpaces(siteSpace);

            foreach (var localZ in zonesInUse.Select(zn => zn))
            {
                // Only former zones that are now empty and are not the default zone get deleted.
                if (localZ != null && localZ.Spaces.Size == 0 && !localZ.IsDefaultZone)
                {
                    // Matching uses the integer id; Single throws when the list holds none or more
                    // than one match.
                    var z = zones.Where(zn => zn.Id.IntegerValue == localZ.Id.IntegerValue).Single();
                    zones.Remove(z);
                    NordeMex.ElementUtils.DocumentUtils.DeleteElement(uiApp.ActiveUIDocument.Document, localZ);

                }
            }
        }




        private void ChangeSpaceZone(string newZoneName, DataGridView dgElements, ref List<Zone> zones, UIApplication uiApp)
        {
            var rows = dgElements.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct().ToList();
            // Only the first selected row supplies the level and phase for the new zone.
            if (rows.Count > 0)
            {
                var row = rows.First();

                var id = new ElementId(System.Convert.ToInt32(row.Cells["Id"].Value));
                var space = NordeMex.ElementUtils.CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, id) as Space;
                if (space == null)
                    return;
            
                // The new zone takes its phase from the space's phase parameter.
                id = NordeMex.ElementUtils.ParameterUtils.GetParameter(space, BuiltInParameter.ROOM_PHASE).AsElementId();
                var phase = NordeMex.ElementUtils.CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, id) as Phase;
                var zone = uiApp.ActiveUIDocument.Document.Create.NewZone(NordeMex.ElementUtils.LevelUtils.Level(space), phase);
                zone.Name = newZoneName;
                // The new zone is cached only when no zone with the same name is already listed.
                if (!zones.Any(x => x.Name == newZoneName))
                {
                    zones.Add(zone);
                }

                ChangeSpaceZone(zone, ref zones, dgElements, uiApp);
            }
        }
    }
}
