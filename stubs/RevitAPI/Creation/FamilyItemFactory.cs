// Stand-in for Autodesk.Revit.Creation.FamilyItemFactory (Revit API): creates elements in a family document.
namespace Autodesk.Revit.Creation
{
    public class FamilyItemFactory : ItemFactoryBase
    {
        internal FamilyItemFactory(Autodesk.Revit.DB.Document document) : base(document) { }
    }
}
