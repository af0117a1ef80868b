// Stand-in for Autodesk.Revit.DB.Family: a loaded family; its symbols are the family symbols of the
// document that name it.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
        public Category FamilyCategory { get; set; }

        public FamilyPlacementType FamilyPlacementType { get; set; }

        public Structure.StructuralMaterialType StructuralMaterialType { get; set; }

        public FamilySymbolSet Symbols
        {
            get
            {
                var set = new FamilySymbolSet();
                foreach (var symbol in Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this))
                    set.Insert(symbol);
                return set;
            }
        }
    }
}
