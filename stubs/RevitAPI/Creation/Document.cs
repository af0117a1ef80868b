// Stand-in for Autodesk.Revit.Creation.Document: the creation methods of a project document.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class Document
    {
    }
}
