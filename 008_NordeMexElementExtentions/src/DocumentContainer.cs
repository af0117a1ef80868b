namespace NordeMex.ElementExtentions
{
    using System.IO;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    /// <summary>
    /// Holds the running application for a tool and the transaction the tool keeps open on the
    /// active project document.
    /// </summary>
    public class DocumentContainer
    {
        private Transaction _transaction;

        public DocumentContainer(UIApplication uiApp)
        {
            this.UiApp = uiApp;
        }

        public UIApplication UiApp { get; private set; }

        public Document CurrentProjectDocument
        {
            get { return this.UiApp.ActiveUIDocument.Document; }
        }

        public string CurrentProjectFileNameWithoutExtension
        {
            get
            {
                Document document = this.CurrentProjectDocument;
                return string.IsNullOrEmpty(document.PathName) ? document.Title : Path.GetFileNameWithoutExtension(document.PathName);
            }
        }

        /// <summary>
        /// Starts a transaction on the current project document; the preprocessor, when given,
        /// handles the failures the transaction posts.
        /// </summary>
        public void StartTransaction(string transactionName, IFailuresPreprocessor failuresPreprocessor = null)
        {
            this._transaction = new Transaction(this.CurrentProjectDocument, transactionName);
            if (failuresPreprocessor != null)
            {
                FailureHandlingOptions options = this._transaction.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(failuresPreprocessor);
                this._transaction.SetFailureHandlingOptions(options);
            }
            this._transaction.Start();
        }

        /// <summary>
        /// Commits the open transaction, or rolls it back when rollback is set; dispose also lets
        /// the transaction go. Does nothing when no transaction is open.
        /// </summary>
        public void CommitTransaction(bool rollback = false, bool dispose = false)
        {
            if (this._transaction == null)
            {
                return;
            }
            if (this._transaction.GetStatus() == TransactionStatus.Started)
            {
                if (rollback)
                {
                    this._transaction.RollBack();
                }
                else
                {
                    this._transaction.Commit();
                }
            }
            if (dispose)
            {
                this._transaction.Dispose();
                this._transaction = null;
            }
        }
    }
}
