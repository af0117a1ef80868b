/*
 * Enumerates CNC element kinds; the capitalised names alias the lowercase members, while Wall and
 * CharacteristicsPoint get values of their own.
 */
using RevitAPI = Autodesk.Revit.DB;

namespace NordeMex.ElementUtils.StorageClasses
{
    public enum CNCElementType
    {
        none, chord, web, plate, hole, stud, log,
        None = none, Undefined = none, Beam = chord, Plate = plate, Stud = stud, SimpleLog = log, Wall, CharacteristicsPoint
    }

}
