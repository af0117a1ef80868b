// Stand-in for the host's Autodesk.Revit.ApplicationServices.ProductType (Revit): which product runs
// (Application.Product); the stand-in is the full product.
namespace Autodesk.Revit.ApplicationServices
{
    public enum ProductType
    {
        Unknown,
        Revit,
        MEP,
        Architecture,
        Structure,
        LT
    }
}
