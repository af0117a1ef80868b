// Stand-in for the host's Autodesk.Revit.UI.PushButton (Revit): a button that runs an external command.
namespace Autodesk.Revit.UI
{
    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string AssemblyName { get; private set; }
        public string ClassName { get; private set; }
    }
}
