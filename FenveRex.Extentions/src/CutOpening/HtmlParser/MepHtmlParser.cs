/*
 * Reads a report saved as HTML and turns its table rows into pairs, each holding a cutting element
 * and the host it meets. ReadHtml loads the file into a WinForms WebBrowser and pumps messages
 * until the page is ready. CheckForHTMLFormat then looks at the cell at child index 2 of the rows
 * to decide whether that column holds hosts or cutting elements. Next, CollectRelatedElementPairs
 * parses the two element cells of each row, resolves the elements through the shared
 * CutDocumentManager and builds the pairs with AddElementPair. Last, ReadHtml stores the level
 * name and elevation on each pair whose element is in a cutting category. LoadHtml must run before
 * wbData is read, and every lookup relies on CutDocuments.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Openings;
using FenveRex.Extentions.CutOpening.PersistenceData;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementUtils;
using NordeMex.Global;
using NordeMex.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Application = System.Windows.Forms.Application;
using Document = Autodesk.Revit.DB.Document;
using ElementChangeType = FenveRex.Extentions.Common.Openings.ElementChangeType;
using Element = Autodesk.Revit.DB.Element;
using MessageBox = System.Windows.Forms.MessageBox;

namespace FenveRex.Extentions.CutOpening.HtmlParser
{
    public class MepHtmlParser
    {
        /// <summary>
        /// Supplies the documents, the element lookups and the host and cutting category id sets
        /// that every parsing step uses. ReadHtml returns false without parsing while this or its
        /// AllDocuments is null.
        /// </summary>
        public CutDocumentManager CutDocuments;
        /// <summary>
        /// Browser holding the loaded report; LoadHtml or SetWebBrowser assigns it, and ReadHtml
        /// reads its Document once loading is done.
        /// </summary>
        WebBrowser wbData;
        /// <summary>
        /// Set by each ReadHtml call that passes the format check: true when cutting elements are
        /// read from child index 2 and hosts from child index 1.
        /// </summary>
        public bool isLinkedInverseDoc;

        public MepHtmlParser(CutDocumentManager docManager)
        {
            CutDocuments = docManager;
        }

        /// <summary>
        /// Builds a new CutDocumentManager from the running application instead of sharing an
        /// existing one.
        /// </summary>
        public MepHtmlParser(UIApplication uiApp)
        {
            CutDocuments = new CutDocumentManager(uiApp);
        }

        /// <summary>
        /// Navigation runs asynchronously, so the page is not ready when this returns; ReadHtml
        /// waits on ReadyState before reading the document.
        /// </summary>
        public void LoadHtml(string fullFilePath)
        {
            wbData = new WebBrowser();
            wbData.Url = new System.Uri(fullFilePath);
        }

        /// <summary>
        /// A browser set here is replaced by a new one whenever OpenHtmlDocument calls LoadHtml
        /// with a non-blank path.
        /// </summary>
        public void SetWebBrowser(WebBrowser wbData)
        {
            this.wbData = wbData;
        }

        /// <summary>
        /// If the extension matches neither of the two extension constants, the file is copied to
        /// isolated storage as tmp.html and that copy is loaded instead. The ref parameter hands
        /// the copied path back to the caller. Returns false only when the copy cannot be found
        /// afterwards.
        /// </summary>
        bool OpenHtmlDocument(ref string fullFilePath)
        {
            string extension = Path.GetExtension(fullFilePath);
            // Only the file's extension is lowercased before the comparison; the constants are
            // compared as they are.
            if (extension.ToLower() != GlobalConstants.FileExtention_HTM &&
                extension.ToLower() != GlobalConstants.FileExtention_HTML)
            {

                //Copy to isolated storage
                fullFilePath = ApplicationData.CopyFile2IsolatedStorage(fullFilePath, "tmp.html");
                if (!InputOutputUtilities.FileExists(fullFilePath)) return false;
            }
            if (!string.IsNullOrWhiteSpace(fullFilePath))
            {
                LoadHtml(fullFilePath);
            }
            return true;
        }

        /// <summary>
        /// Returns true only when at least one pair was collected. Once the format check passes,
        /// relatedPairs is replaced by the collected list even if that list is empty. When the
        /// file, the manager or the format check fails, relatedPairs is left untouched.
        /// </summary>
        public bool ReadHtml(ref List<ElementPair> relatedPairs, string fullFilePath)
        {
            if (InputOutputUtilities.FileExists(fullFilePath)
                && CutDocuments != null
                && CutDocuments.AllDocuments != null
                && OpenHtmlDocument(ref fullFilePath))
            {
                // The document is read after DoEvents has run until the page is loaded, or for at
                // most a minute where the browser never loads it.
                try
                {
                    var loadUntil = System.DateTime.Now.AddMinutes(1);
                    while (wbData.ReadyState != WebBrowserReadyState.Complete && System.DateTime.Now < loadUntil)
                        Application.DoEvents();
                }
                catch { }
                // The document is read whether or not loading finished within the minute.
                var htmlDoc = wbData.Document;
                var htmlElems = htmlDoc.GetElementsByTagName("tr");

                bool isLinkedReversed = false;
                bool isValidData = false;
                // isValidData stays false unless some row held, at child index 2, an element of a
                // host or cutting category, so a report with no recognisable element is rejected
                // with a message.
                isLinkedReversed = CheckForHTMLFormat(htmlElems, ref isValidData);
                if (!isValidData)
                {
                    MessageBox.Show(Mui.Localization.GetString("messageInterferenceCheckDataHasInvalidElementsPro"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

                isLinkedInverseDoc = isLinkedReversed;
                // For example, when CheckForHTMLFormat found a host at child 2, the pipe is read
                // from child 1 and the host from child 2; when it found a cutting element there,
                // the two indices swap.
                int pipeColumnIndex = 1;
                int hostColumnIndex = 2;
                //but as default as there are always first pipe documents then host document. but is linked to the other document is another file kind than the actual document. so we need to reverse it
                if (isLinkedReversed)
                {
                    pipeColumnIndex = 2;
                    hostColumnIndex = 1;
                }
                relatedPairs = CollectRelatedElementPairs(htmlElems, pipeColumnIndex, hostColumnIndex);
                if (!CollectionUtils.IsNullOrEmpty(relatedPairs))
                {
                    foreach (var pair in relatedPairs)
                    {
                        if (pair != null && pair.CuttingElement != null)
                        {
                            // A failure while resolving a pipe or its level is swallowed for that
                            // pair alone, so the other pairs still get their levels.
                            try
                            {
                                var pipe = CutDocuments.GetPipe(pair);
                                // Only pairs whose resolved element is in a cutting category get
                                // LevelName and LevelElementElevetion; the others keep their
                                // defaults.
                                if (pipe != null && pipe.Category != null && pipe.Category.Id != null &&
                                    CutDocuments.CuttingCategories.Contains(pipe.Category.Id.IntegerValue))
                                {
                                    var level = LevelUtils.GetLevel(pipe);
                                    if (level != null)
                                    {
                                        pair.LevelName = level.Name;
                                        pair.LevelElementElevetion = level.Elevation;
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Creates a list of Pairs from the html file.
        /// </summary>
        /// <param name="htmlTableRowElems">the html file</param>
        List<ElementPair> CollectRelatedElementPairs(HtmlElementCollection htmlTableRowElems, int pipeColumnIndex, int hostColumnIndex)
        {
            // Each row yields at most one pair, marked as an addition, and a row that fails
            // parsing or lookup is skipped silently. The result is never null but can be empty.
            List<ElementPair> elementPairs = new List<ElementPair>();

            foreach (var tableRow in htmlTableRowElems)
            {
                HtmlElement tableRowElem = (HtmlElement)tableRow;
                // Rows without both the pipe and host cells, such as title rows, are skipped.
                if (tableRowElem.Children.Count <= System.Math.Max(pipeColumnIndex, hostColumnIndex)) continue;
                var idColumnCell = tableRowElem.Children[pipeColumnIndex];

                if (idColumnCell.InnerText != null)
                {
                    // Worked example: the cell text "A.rvt : B : C 123" splits on colons into
                    // three parts. The last part, trimmed to "C 123", splits on spaces into "C"
                    // and "123", which gives id 123. If the last part has any other number of
                    // space-separated tokens, or the second token is not an integer, the row is
                    // skipped.
                    string[] idCell = idColumnCell.InnerText.Split(':');
                    if (idCell.Length > 1)
                    {
                        string tmpIdString = idCell[idCell.Length - 1].Trim();

                        string[] idString = tmpIdString.Split(' ');
                        int id;
                        if (idString.Length == 2 && int.TryParse(idString[1], out id))
                        {
                            ElementId pipeId = new ElementId(id);

                            // The host cell is split the same way. GetHostId reads its id from the
                            // last part, and gives null on a format mismatch.
                            string[] hostCell = tableRowElem.Children[hostColumnIndex].InnerText.Split(':');
                            string[] pipeCell = tableRowElem.Children[pipeColumnIndex].InnerText.Split(':');
                            // The text before the first colon, with any trailing space still in
                            // it, is passed as the document title.
                            Document pipeDoc = CutDocuments.GetDocumentByTitleOrDefault(pipeCell[0]);
                            Document hostDoc = CutDocuments.GetDocumentByTitleOrDefault(hostCell[0]);
                            Element pipe = CutDocuments.GetPipeFromPipeDocumentOrFallback(pipeId, pipeDoc);
                            ElementId hostId = GetHostId(hostCell);
                            Element host = CutDocuments.GetHostFromHostDocumentOrFallback(hostId, hostDoc);
                            // Both elements must resolve. AddElementPair can still reject the row
                            // when the last part of the host cell does not have two tokens.
                            if (pipe != null && host != null)
                            {
                                ElementPair addedPair = AddElementPair(pipe, host, hostCell);
                                if (addedPair != null)
                                {
                                    addedPair.PairStateType = ElementChangeType.Add;
                                    elementPairs.Add(addedPair);
                                }
                            }
                        }
                    }
                }
            }
            return elementPairs;
        }

        /// <summary>
        /// Used to override the default index. index was 1 and now switched with host index.
        /// </summary>
        /// <returns>false if the third column holds a host element, otherwise true.</returns>
        bool CheckForHTMLFormat(HtmlElementCollection htmlElems, ref bool htmlWasChecked)
        {
            // Starts as reversed, and only a host found at child 2 clears it. Rows are scanned in
            // order, and the first row whose child-2 element is in a host or cutting category
            // decides the result and sets htmlWasChecked. Rows with fewer than three cells, rows
            // that fail parsing and rows that throw are skipped. When no row decides,
            // htmlWasChecked keeps the caller's value and true is returned.
            bool isReversed = true;
            foreach (var element in htmlElems)
            {
                var htmlElement = (HtmlElement)element;
                if (htmlElement != null && htmlElement.Children != null && htmlElement.Children.Count > 2)
                {
                    try
                    {
                        var pipeCell = htmlElement.Children[2];
                        bool isValid = false;
                        if (pipeCell.InnerText != null)
                        {
                            string[] pipeCellArray = pipeCell.InnerText.Split(':');
                            if (pipeCellArray.Length > 1)
                            {
                                string tmpIdString = pipeCellArray[pipeCellArray.Length - 1].Trim();

                                string[] idString = tmpIdString.Split(' ');
                                int id;
                                if (idString.Length == 2 && int.TryParse(idString[1], out id))
                                {
                                    Element element2Check = null;
                                    // The id is first looked up through the manager, but only when
                                    // the text before the first colon names a known document and
                                    // the element passes the cutting or host check. Otherwise
                                    // every document is searched for the id.
                                    var linkDoc = CutDocuments.GetDocumentByTitleOrDefault(pipeCellArray[0]);


                                    //as default we need the .IsValidPipe check because some families are only linked to other documents in the way like .IsValidCuttingElement does not recognize elementsl like cmp
                                    bool pipeDocFound = linkDoc != null && (element2Check = CutDocuments.GetElement(id)) != null && (CutDocuments.IsValidCuttingElement(element2Check) || CutDocuments.IsValidHost(element2Check));

                                    if (pipeDocFound)
                                    {
                                        if (element2Check != null && element2Check.Category != null && element2Check.Category.Id != null)
                                        {
                                            if (CutDocuments.HostCategories.Contains(element2Check.Category.Id.IntegerValue))
                                            {
                                                isReversed = false;
                                                isValid = true;
                                                htmlWasChecked = true;
                                                // This break leaves the row loop directly, because
                                                // no inner loop encloses it.
                                                break;
                                            }
                                            else if (CutDocuments.CuttingCategories.Contains(element2Check.Category.Id.IntegerValue))
                                            {
                                                isValid = true;
                                                htmlWasChecked = true;
                                                break;
                                            }
                                        }
                                    }

                                    else
                                    {
                                        if (CutDocuments.AllDocuments != null)
                                        {
                                            // The first document holding an element with this id
                                            // in a host or cutting category decides the result.
                                            // Elements of other categories are passed over and the
                                            // search goes on.
                                            foreach (var doc in CutDocuments.AllDocuments)
                                            {
                                                element2Check = CollectorUtils.GetElement(doc, id);

                                                if (element2Check != null && element2Check.Category != null && element2Check.Category.Id != null)
                                                {
                                                    if (CutDocuments.HostCategories.Contains(element2Check.Category.Id.IntegerValue))
                                                    {
                                                        isReversed = false;
                                                        isValid = true;
                                                        htmlWasChecked = true;
                                                        // This leaves only the document loop; the isValid
                                                        // check after the branches then ends the row loop.
                                                        break;
                                                    }
                                                    else if (CutDocuments.CuttingCategories.Contains(element2Check.Category.Id.IntegerValue))
                                                    {
                                                        isValid = true;
                                                        htmlWasChecked = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (isValid) break;
                    }
                    catch { }
                }
            }
            return isReversed;
        }


        /// <summary>
        /// Parses the id from the last colon-separated part, the same way as the pipe id. Returns
        /// null when that part is not exactly two space-separated tokens, when the second token is
        /// not an integer, or when an exception is thrown.
        /// </summary>
        static ElementId GetHostId(string[] hostCell)
        {
            ElementId elementId = null;
            try
            {
                string tmpIdString = hostCell[hostCell.Length - 1].Trim();

                string[] idString = tmpIdString.Split(' ');
                int id;
                if (idString.Length == 2 && int.TryParse(idString[1], out id))
                {
                    elementId = new ElementId(id);
                }
            }
            catch { }
            return elementId;
        }

        /// <summary>
        /// Creates a pair with the pipe and the host element.
        /// </summary>
        /// <param name="pipe">the pipe element.</param>
        /// <param name="host">The host which intersects with the pipe.</param>
        /// <param name="hostCell">The parts of the host cell.</param>
        /// <returns>The added pair.</returns>
        ElementPair AddElementPair(Element pipe, Element host, string[] hostCell)
        {
            // Returns null when either element is null, or after a warning box when the last part
            // of the host cell is not exactly two space-separated tokens.
            if (pipe != null && host != null)
            {
                //Read Host Infos.
                string tmpIdString = hostCell[hostCell.Length - 1].Trim();

                string[] idString = tmpIdString.Split(' ');
                if (idString.Length != 2)
                {
                    MessageBox.Show(Mui.Localization.GetString("messageWrongFormat"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }

                ElementPair elementPair = new ElementPair(pipe, host);
                // The cutting element's file name comes from the title of its own document, not
                // from the report text.
                elementPair.CuttingElement.RvtFileName = pipe.Document.Title;
                int index = 0;
                elementPair.CuttingElement.CutCategoryName = hostCell[index].Trim();
                // Worked example: a host cell split into five parts gives index 1, so
                // CutCategoryName becomes the second part. With four parts or fewer the index is 0
                // or below, and the first part, set just above, is kept.
                index = hostCell.Length - 1 - 3;// Host category name cell should be host file name -software name - host category -Element type -element Id

                if (index > 0)
                {
                    elementPair.CuttingElement.CutCategoryName = hostCell[index].Trim();

                }

                // The host's file name is assigned here only when the untrimmed first part
                // contains ".rvt".
                if (hostCell[0].Contains(".rvt"))
                {
                    elementPair.HostElement.RvtFileName = hostCell[0];
                }

                return elementPair;
            }
            return null;
        }




    }
}
