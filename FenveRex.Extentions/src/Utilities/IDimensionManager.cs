using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// The dimensions (width and height, in the host's units) of the elements a job inserts, read
    /// and written apart from the classes that count them, and the type of a family that has the
    /// dimensions wanted.
    /// </summary>
    public interface IDimensionManager
    {
        double GetWidthAPI(Element element);

        double GetHeightAPI(Element element);

        void SetWidthAPI(Element element, double valueAPI);

        void SetHeightAPI(Element element, double valueAPI);

        FamilySymbol FindFamilySymbolInFamily(FamilySymbol initialFs, double requiredWidthAPI, double requiredHeightAPI);
    }
}
