// Stand-in for Autodesk.Revit.DB.HostObjAttributes: the type of a host object, with its compound
// structure.
namespace Autodesk.Revit.DB
{
    public class HostObjAttributes : ElementType
    {
        private CompoundStructure structure;

        public CompoundStructure GetCompoundStructure()
        {
            return structure;
        }

        // Stand-in only: the type's layers (a test gives them).
        public void SetCompoundStructure(CompoundStructure structure)
        {
            this.structure = structure;
        }
    }
}
