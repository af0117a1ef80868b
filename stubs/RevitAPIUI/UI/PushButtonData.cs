// Stand-in for the host's Autodesk.Revit.UI.PushButtonData (Revit): a push button that runs the
// external command className from assemblyName.
namespace Autodesk.Revit.UI
{
    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }
}
