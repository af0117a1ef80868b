// Stand-in for Autodesk.Revit.DB.Material: a material.
namespace Autodesk.Revit.DB
{
    public class Material : Element
    {
        // The structural asset (a PropertySetElement) that gives the material's density; none by default.
        public ElementId StructuralAssetId { get; set; } = ElementId.InvalidElementId;
    }
}
