/*
 * Helpers around Revit SubTransaction that log exceptions instead of throwing. Start returns null
 * on failure. Commit only commits a started sub-transaction and rolls back if the commit throws.
 */
using System;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// The SubTransaction has to be started and commited in same Process
    /// </summary>
    public class SubTransactionUtilities
	{
		public static void RollBack(SubTransaction subTransaction)
		{
			try
			{
				subTransaction.RollBack();
			}
			catch (Exception ex)
			{
                DebugUtils.WriteLine("  RollBack(SubTransaction subTransaction)  ", ex);
			}
		}

        public static void Commit(SubTransaction subTransaction)
		{
			try
			{
				// A null or not-started sub-transaction is silently skipped.
				if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
				{
					subTransaction.Commit();
				}
			}
			catch (Exception ex)
			{
				// A failed commit is rolled back first and then logged. A failing rollback is
				// logged as well.
				RollBack(subTransaction);
                DebugUtils.WriteLine("  Commit(SubTransaction subTransaction)  ", ex);
            }
        }

        public static SubTransaction Start(Document document)
        {
            try
            {
                SubTransaction subTransaction = new SubTransaction(document);
                subTransaction.Start();
				return subTransaction;
			}
            catch (Exception ex)
            {
                DebugUtils.WriteLine("     ", ex);
            }
            // Reached only when creating or starting the sub-transaction threw, so callers must
            // check for null.
            return null;
        }
    }
}
