// Stand-in for the host's Autodesk.Revit.DB.FailuresAccessor (Revit): the failures a transaction
// posted, handed to its failures preprocessor when it commits; a deleted warning leaves the list.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FailuresAccessor
    {
        private readonly string _transactionName;
        private readonly List<FailureMessageAccessor> _messages;

        internal FailuresAccessor(string transactionName, IEnumerable<FailureMessageAccessor> messages)
        {
            _transactionName = transactionName;
            _messages = new List<FailureMessageAccessor>(messages);
        }

        public string GetTransactionName() { return _transactionName; }

        public IList<FailureMessageAccessor> GetFailureMessages() { return new List<FailureMessageAccessor>(_messages); }

        // The stand-in resolves no failure, so none has had a resolution tried.
        public IList<FailureResolutionType> GetAttemptedResolutionTypes(FailureMessageAccessor failure) { return new List<FailureResolutionType>(); }

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            if (failure.GetSeverity() != FailureSeverity.Warning)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The failure is not a warning.");
            _messages.Remove(failure);
        }
    }
}
