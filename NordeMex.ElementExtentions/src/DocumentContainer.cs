namespace NordeMex.ElementExtentions
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using NordeMex.ElementUtils;

    /// <summary>
    /// Holds the running application for a tool and the transaction the tool keeps open on the
    /// active project document.
    /// </summary>
    public class DocumentContainer
    {
        private Transaction _transaction;
        private SubTransaction _subTransaction;

        public DocumentContainer(UIApplication uiApp)
        {
            this.UiApp = uiApp;
        }

        /// <summary>
        /// With readAllDocumentsInfo, reads at once the project document and its linked documents
        /// (AllDocumentsInfo).
        /// </summary>
        public DocumentContainer(UIApplication uiApp, bool readAllDocumentsInfo)
            : this(uiApp)
        {
            if (readAllDocumentsInfo)
            {
                this.AllDocumentsInfo = DocumentInfo.GetAllDocumentsInformation(this.CurrentProjectDocument, false);
            }
        }

        public UIApplication UiApp { get; private set; }

        public UIDocument ActiveUiDocument
        {
            get { return this.UiApp.ActiveUIDocument; }
        }

        public SelElementSet SelectedElementSet
        {
            get { return this.ActiveUiDocument.Selection.Elements; }
        }

        /// <summary>
        /// The linked documents and, last, the project document, as read when the container was
        /// made with readAllDocumentsInfo; null otherwise.
        /// </summary>
        public List<DocumentInfo> AllDocumentsInfo { get; private set; }

        /// <summary>
        /// The documents of AllDocumentsInfo, or, where that was not read, those that the project
        /// shows now.
        /// </summary>
        public List<Document> AllDocuments
        {
            get { return (this.AllDocumentsInfo ?? DocumentInfo.GetAllDocumentsInformation(this.CurrentProjectDocument, false)).Select(info => info.document).ToList(); }
        }

        public DisplayUnit DisplayUnitSystem
        {
            get { return this.CurrentProjectDocument.DisplayUnitSystem; }
        }

        public bool DocumentIsCurrentDocument(Document document)
        {
            return document != null && document.Equals(this.CurrentProjectDocument);
        }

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

        /// <summary>
        /// Starts a sub-transaction inside the open transaction of the current project document.
        /// </summary>
        public void StartSubTransaction()
        {
            this._subTransaction = new SubTransaction(this.CurrentProjectDocument);
            this._subTransaction.Start();
        }

        /// <summary>
        /// Commits the open sub-transaction, or rolls it back when rollback is set; dispose also
        /// lets it go. Does nothing when no sub-transaction is open.
        /// </summary>
        public void CommitSubTransaction(bool rollback = false, bool dispose = false)
        {
            if (this._subTransaction == null)
            {
                return;
            }
            if (this._subTransaction.GetStatus() == TransactionStatus.Started)
            {
                if (rollback)
                {
                    this._subTransaction.RollBack();
                }
                else
                {
                    this._subTransaction.Commit();
                }
            }
            if (dispose)
            {
                this._subTransaction.Dispose();
                this._subTransaction = null;
            }
        }

        public void RegenerateDocument()
        {
            DocumentRefreshUtils.RegenerateDocument(this.CurrentProjectDocument);
        }

        public void RegenerateWithRefreshActiveView()
        {
            DocumentRefreshUtils.RegenerateWithRefreshActiveView(this.ActiveUiDocument);
        }

        public void RefreshActiveView()
        {
            DocumentRefreshUtils.RefreshActiveView(this.ActiveUiDocument);
        }
    }
}
