// Stand-in for the host's Autodesk.Revit.UI.RibbonItemData (Revit): what a ribbon item is made from.
namespace Autodesk.Revit.UI
{
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }

        public string Name { get; private set; }
        public string ToolTip { get; set; }
    }
}
