// Stand-in for the host's Autodesk.Revit.DB.FailureHandlingOptions (Revit): how a transaction
// handles the failures it posts.
namespace Autodesk.Revit.DB
{
    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor FailuresPreprocessor { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            FailuresPreprocessor = preprocessor;
            return this;
        }

        internal bool ClearAfterRollback { get; private set; }

        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback)
        {
            ClearAfterRollback = clearAfterRollback;
            return this;
        }
    }
}
