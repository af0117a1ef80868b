// Stand-in for Autodesk.Revit.DB.ViewFamilyType: the type of a view, naming its view family.
namespace Autodesk.Revit.DB
{
    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; set; }
    }
}
