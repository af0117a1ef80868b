// Stand-in for Autodesk.Revit.DB.Domain (Revit): the domain of a connector (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum Domain
    {
        DomainUndefined = 0,
        DomainHvac = 1,
        DomainElectrical = 2,
        DomainPiping = 3,
        DomainCableTrayConduit = 4
    }
}
