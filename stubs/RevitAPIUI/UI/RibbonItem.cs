// Stand-in for the host's Autodesk.Revit.UI.RibbonItem (Revit): an item on a ribbon panel.
namespace Autodesk.Revit.UI
{
    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ToolTip = data.ToolTip;
        }

        public string Name { get; private set; }
        public string ToolTip { get; set; }
    }
}
