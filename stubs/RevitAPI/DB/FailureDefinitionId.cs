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

        // Two ids of the same kind of failure are equal.
        public override bool Equals(object obj) { return obj is FailureDefinitionId && ((FailureDefinitionId)obj).Guid == Guid; }
        public override int GetHashCode() { return Guid.GetHashCode(); }
        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) { return !(a == b); }
    }
}
