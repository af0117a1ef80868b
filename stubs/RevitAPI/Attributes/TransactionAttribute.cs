// Stand-in for the host's Autodesk.Revit.Attributes.TransactionAttribute (Revit): how the host wraps
// an external command in transactions.
using System;

namespace Autodesk.Revit.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }

        public TransactionMode Mode { get; private set; }
    }
}
