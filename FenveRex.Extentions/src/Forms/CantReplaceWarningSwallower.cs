/*
 * Implements a Revit failure preprocessor that rolls back the transaction if any failure message
 * has had three or more resolutions attempted (after showing a dialog) or is CannotMakeTypeCB;
 * otherwise processing continues.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Forms
{
    public class CantReplaceWarningSwallower : IFailuresPreprocessor
    {

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            IList<FailureResolutionType> attemptedResolutions = new List<FailureResolutionType>();
            IList<FailureMessageAccessor> failureMessageAccessors = new List<FailureMessageAccessor>();
            failureMessageAccessors = failuresAccessor.GetFailureMessages();
            var transactionName = failuresAccessor.GetTransactionName();
            foreach (var failureMessageAccessor in failureMessageAccessors)
            {
                attemptedResolutions = failuresAccessor.GetAttemptedResolutionTypes(failureMessageAccessor);
                // Messages are checked in order, and the first match returns at once, so later
                // messages are not examined.
                if (attemptedResolutions.Count >= 3)
                {
                    Autodesk.Revit.UI.TaskDialog.Show("Error", "Cannot resolve failures - transaction will be rolled back.");
                    return FailureProcessingResult.ProceedWithRollBack;
                }
                var failureId = failureMessageAccessor.GetFailureDefinitionId();
                // This rollback shows no dialog.
                if (failureId == BuiltInFailures.FamilyFailures.CannotMakeTypeCB)
                {
                    return FailureProcessingResult.ProceedWithRollBack;
                }
            }
            // This is also the result when there are no failure messages.
            return FailureProcessingResult.Continue;
        }
    }
}
