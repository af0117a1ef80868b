/*
 * Keeps one shared Revit Transaction and its failure handling options in static fields, so
 * separate code can start, commit and roll back the same transaction. Transaction must be assigned
 * before any call, because each method does nothing while it is null. Every method swallows
 * exceptions, so a Start or Commit that fails gives the caller no sign.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;

namespace FenveRex.Extentions.InsertElements
{
    public static class GlobalTransaction
    {
        private static Transaction _transaction;
        private static FailureHandlingOptions failOpt;

        public static FailureHandlingOptions FailOpt
        {
            get { return GlobalTransaction.failOpt; }
            set { GlobalTransaction.failOpt = value; }
        }

        public static Transaction Transaction
        {
            get { return GlobalTransaction._transaction; }
            set { GlobalTransaction._transaction = value; }
        }
        
        public static void StartTransaction()
        {
            if (_transaction != null)
            {
                try
                {
                    _transaction.Start();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Commits and then starts the same transaction again, so later changes still run inside an
        /// open transaction.
        /// </summary>
        public static void CommitTransaction()
        {
            if (_transaction != null)
            {
                try
                {
                    _transaction.Commit();
                    _transaction.Start();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Commits without restarting, leaving no open transaction afterwards.
        /// </summary>
        public static void CommitOnlyTransaction()
        {
            if (_transaction != null)
            {
                try
                {
                    _transaction.Commit();
                }
                catch
                {
                }
            }
        }

        public static void CommitTransactionWallPlus()
        {
            if (_transaction != null)
            {
                try
                {
                    // The inner catch lets the restart run even when the commit throws.
                    try
                    {
                        _transaction.Commit();
                    }
                    catch { }
                    _transaction.Start();
                    // Options are applied again after each Start, so the restarted transaction
                    // uses the stored FailOpt.
                    if (FailOpt != null)
                        _transaction.SetFailureHandlingOptions(FailOpt);
                }
                catch
                {
                }
            }
        }

        public static void RollBackTransaction()
        {
            if (_transaction != null)
            {
                try
                {
                    _transaction.RollBack();
                }
                catch
                {
                }
            }
        }
    }
}
