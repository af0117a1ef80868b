// Stand-in for the host's Autodesk.Revit.Exceptions.ModificationOutsideTransactionException (Revit):
// thrown when the model is changed while no transaction is open.
namespace Autodesk.Revit.Exceptions
{
    public class ModificationOutsideTransactionException : InvalidOperationException
    {
        public ModificationOutsideTransactionException()
            : base("Attempt to modify the model outside of transaction.") { }
    }
}
