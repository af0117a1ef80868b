// Stand-in for Autodesk.Revit.DB.Plumbing.PipeSystemType (Revit): the system classification of a pipe
// connector (the host's numeric values; only the members the suite names).
namespace Autodesk.Revit.DB.Plumbing
{
    public enum PipeSystemType
    {
        UndefinedSystemType = 0,
        SupplyHydronic = 7,
        ReturnHydronic = 8,
        Sanitary = 16,
        Vent = 17,
        DomesticHotWater = 19,
        DomesticColdWater = 20,
        OtherPipe = 22,
        FireProtectWet = 23,
        FireProtectDry = 24,
        FireProtectPreaction = 25,
        FireProtectOther = 26
    }
}
