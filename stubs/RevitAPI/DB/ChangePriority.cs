// Stand-in for the host's Autodesk.Revit.DB.ChangePriority (Revit): the order in which updaters
// run (values as the host documents them).
namespace Autodesk.Revit.DB
{
    public enum ChangePriority
    {
        GridsLevelsReferencePlanes = 0,
        Masses = 1,
        FloorsRoofsStructuralWalls = 2,
        Structure = 3,
        InteriorWalls = 4,
        DoorsOpeningsWindows = 5,
        MEPFixtures = 6,
        RoomsSpacesZones = 7,
        MEPCalculations = 8,
        FreeStandingComponents = 9,
        Connections = 10,
        Rebar = 11,
        MEPAccessoriesFittingsSegmentsWires = 12,
        MEPSystems = 13,
        Views = 14,
        DetailComponents = 15,
        Annotations = 16
    }
}
