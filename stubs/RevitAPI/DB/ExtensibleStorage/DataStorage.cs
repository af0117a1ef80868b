// Stand-in for Autodesk.Revit.DB.ExtensibleStorage.DataStorage: an element of the document that
// exists only to hold entities.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class DataStorage : Element
    {
        public static DataStorage Create(Document document)
        {
            document.EnsureModifiable();
            return document.AddElement(new DataStorage());
        }
    }
}
