// Stand-in for the host's Autodesk.Revit.DB.FailureDefinitionId (Revit): the id of a kind of
// failure, a GUID.
using System;

namespace Autodesk.Revit.DB
{
    public class FailureDefinitionId
    {
        public FailureDefinitionId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
