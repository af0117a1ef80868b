// Stand-in for Autodesk.Revit.Creation.FamilyInstanceCreationData: the data for creating one family instance in a batch.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class FamilyInstanceCreationData
    {
    }
}
