// Stand-in for the host's Autodesk.Revit.DB.Settings (Revit): the document's settings, here its categories.
namespace Autodesk.Revit.DB
{
    public class Settings
    {
        internal Settings() { Categories = new Categories(); }

        public Categories Categories { get; private set; }
    }
}
