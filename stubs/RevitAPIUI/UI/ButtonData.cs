// Stand-in for the host's Autodesk.Revit.UI.ButtonData (Revit): what a button is made from.
namespace Autodesk.Revit.UI
{
    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name) { Text = text; }

        public string Text { get; set; }
    }
}
