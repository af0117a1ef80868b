// Stand-in for the host's Autodesk.Revit.DB.BuiltInFailures (Revit): the ids of the host's own kinds of failure, by
// group (only the one that the add-in names). The GUID is the stand-in's own.
using System;

namespace Autodesk.Revit.DB
{
    public static class BuiltInFailures
    {
        public static class FamilyFailures
        {
            // A family type cannot be made (e.g. a duplicated type whose values the family refuses).
            public static FailureDefinitionId CannotMakeTypeCB { get; } = new FailureDefinitionId(new Guid("6a0f3b7e-2d61-4c8b-9a53-0f1e7c2d4b11"));
        }
    }
}
