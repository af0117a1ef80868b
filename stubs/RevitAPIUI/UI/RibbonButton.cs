// Stand-in for the host's Autodesk.Revit.UI.RibbonButton (Revit).
namespace Autodesk.Revit.UI
{
    public abstract class RibbonButton : RibbonItem
    {
        protected RibbonButton(ButtonData data) : base(data) { }
    }
}
