/*
 * Wraps Revit Transaction start, commit, rollback and status reads so that failures are logged
 * through DebugUtils instead of thrown. Start returns null on failure. Commit acts only on a
 * started transaction and rolls back if the commit fails. GetStatus reports Error when the status
 * can't be read.
 */
using System;
using Autodesk.Revit.DB;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Autodesk.Revit.UI.Selection;
using FenveRex.UnitUtilities;
using NordeMex.DebugUtilities;
using NordeMex.Utilities;
using NordeMex.ElementUtils;
using Tallenex.Mui;
using FenveRex.Extentions.Utilities.RevitDialogs;
using Autodesk.Revit.UI.Events;
using NordeMex.Geometry;

namespace FenveRex.Extentions.Utilities
{
    public class TransactionUtilities
    {
        /// <summary>
        /// КОГДА подтранзакция принудительно завершается после возникновения ошибки, план 
        ///  инструкций, которые были добавлены в транзакцию, не обязательно аннулируется. 
        ///  Чтобы гарантировать такую аннулировку в этом случае, транзакция должна быть непосредственно 
        ///  активной, когда другие транзакции завершились неудачей и быть аннулированной таким же 
        ///  методом, как вышеупомянутые.
        /// </summary>
        public static void RollBack(Transaction transaction)
        {
            // A rollback that throws, including for a null or already finished transaction, is
            // only logged.
            try
            {
                transaction.RollBack();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("  RollBack(Transaction transaction)  ", ex);
            }
        }

        public static void Commit(Transaction transaction)
        {
            try
            {
                // Null transactions and those not in Started state are skipped silently, so
                // calling Commit twice is harmless.
                if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
                {
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // If Commit throws, the transaction is rolled back before the error is logged.
                RollBack(transaction);
                DebugUtils.WriteLine("  Commit(Transaction transaction)  ", ex);
            }
        }

        /// <summary>
        /// Returns a started transaction, or null when construction or Start throws, so callers
        /// must check for null before using it.
        /// </summary>
        public static Transaction Start(Document document, string name)
        {
            Transaction t;
            try
            {
                t = new Transaction(document, name);
                t.Start();
                return t;
            }
            catch (Exception ex)
            {
               DebugUtils.WriteLine(" Start(Document document, string name)    ", ex);
            }
            return null;
        }

        public static TransactionStatus GetStatus(Transaction transaction)
        {
            try
            {

                return transaction.GetStatus();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetStatus(Transaction transaction)  ", ex);
            }

            // Any exception while reading the status, a null transaction included, is reported as
            // TransactionStatus.Error.
            return TransactionStatus.Error;

        }

    }
}
