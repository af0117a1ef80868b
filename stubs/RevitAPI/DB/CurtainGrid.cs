// Stand-in for Autodesk.Revit.DB.CurtainGrid: the grid of a curtain wall or system: its panels and
// mullions are the panels and mullions the host holds; its grid lines and cells are kept here.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurtainGrid
    {
        private readonly Element host;

        // Stand-in only: the grid of a host element.
        public CurtainGrid(Element host)
        {
            this.host = host;
        }

        // Stand-in only: the grid lines across U and along V, and the cells between them.
        public List<ElementId> UGridLineIds { get; } = new List<ElementId>();

        public List<ElementId> VGridLineIds { get; } = new List<ElementId>();

        public List<CurtainCell> Cells { get; } = new List<CurtainCell>();

        public ICollection<ElementId> GetPanelIds()
        {
            return host.Document.Elements.OfType<Panel>().Where(p => p.Host != null && p.Host.Id == host.Id).Select(p => p.Id).ToList();
        }

        public ICollection<ElementId> GetMullionIds()
        {
            return host.Document.Elements.OfType<Mullion>().Where(m => m.Host != null && m.Host.Id == host.Id).Select(m => m.Id).ToList();
        }

        public ICollection<ElementId> GetUGridLineIds()
        {
            return UGridLineIds.ToList();
        }

        public ICollection<ElementId> GetVGridLineIds()
        {
            return VGridLineIds.ToList();
        }

        public ICollection<CurtainCell> GetCurtainCells()
        {
            return Cells.ToList();
        }
    }
}
