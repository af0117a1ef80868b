/*
 * Looks up hosts, pipes and openings across a list of documents by element id, by GUID string or
 * by ElementPair. For each document in list order, it returns the first element whose category is
 * in the matching category set from GlobalParametersOpenings. Null documents are skipped. Errors
 * are caught, and not-found and failure both return null. The ElementPair overloads for host and
 * pipe defer to CutOpeningDocumentManager, and those for openings defer to the id search.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using NordeMex.ElementUtils;

using FenveRex.Extentions.Common.Openings.Serialization;

using Document = Autodesk.Revit.DB.Document;
using FenveRex.Extentions.CutOpening.PersistenceData;

namespace FenveRex.Extentions.Common.Openings
{
    public static class CommonCutOpening
    {


        /// <summary>
        /// Returns the first element with this id whose category is a host category to cut, or
        /// null.
        /// </summary>
        public static Element GetHost(int hostId, List<Document> allDocuments)
        {
            Element host = null;

            HashSet<int> hostCats = GlobalParametersOpenings.PredefinedHostCategoriesToCut();

            foreach (Document doc in allDocuments)
            {
                if (doc == null)
                    continue;

                Element el = CollectorUtils.GetElement(doc, hostId);
                // The try wraps only the category test, so an error there moves on to the next
                // document instead of ending the search.
                try
                {
                    if (el != null && el.Category != null && hostCats.Contains(el.Category.Id.IntegerValue))
                    {
                        host = el;
                        // The first match wins. If the same id is a host in two documents, the
                        // earlier one in the list is returned.
                        break;
                    }

                }
                catch
                {
                    continue;
                }


            }

            return host;
        }
        public static Element GetHost(ElementPair elPair, List<Document> allDocuments)
        {
            try
            {
                return CutOpeningDocumentManager.GetHost(elPair, allDocuments);
            }
            catch
            {
                return null;
            }
        }


        public static Element GetPipe(int pipeId, List<Document> allDocuments)
        {
            // Unlike GetHost(int), one try wraps the whole loop, so an exception in any document
            // ends the search and returns null.
            try
            {
                ElementId elId = new ElementId(pipeId);

                foreach (Document doc in allDocuments)
                {
                    if (doc == null)
                        continue;

                    Element el = CollectorUtils.GetElement(doc, elId);
                    // Only elements in the predefined cutting categories count as pipes; an
                    // element of another category with this id is passed over.
                    if (el != null && el.Category != null && GlobalParametersOpenings.predefinedCategoriesCutting.Contains(el.Category.Id.IntegerValue))
                    {
                        return el;

                    }
                }

            }
            catch
            {
            }
            return null;
        }

        public static Element GetPipe(string pipeGUID, List<Document> allDocuments)
        {
            try
            {
               

                foreach (Document doc in allDocuments)
                {
                    if (doc == null)
                        continue;

                    // Same search as GetPipe(int), but with the lookup keyed by the GUID string.
                    Element el = CollectorUtils.GetElement(doc, pipeGUID);
                    if (el != null && el.Category != null && GlobalParametersOpenings.predefinedCategoriesCutting.Contains(el.Category.Id.IntegerValue))
                    {
                        return el;

                    }
                }

            }
            catch
            {
            }
            return null;
        }

        public static Element GetHost(string hostGUID, List<Document> allDocuments)
        {
            try
            {
                // The host category set is built once, before the loop, and reused for each
                // document.
                HashSet<int> hostCats = GlobalParametersOpenings.PredefinedHostCategoriesToCut();

                foreach (Document doc in allDocuments)
                {
                    if (doc == null)
                        continue;

                    Element el = CollectorUtils.GetElement(doc, hostGUID);
                    if (el != null && el.Category != null && hostCats.Contains(el.Category.Id.IntegerValue))
                    {
                        return el;

                    }
                }

            }
            catch
            {
            }
            return null;
        }

        public static Element GetPipe(ElementPair elPair, List<Document> allDocuments)
        {
            try
            {
                return CutOpeningDocumentManager.GetPipe(elPair, allDocuments);
            }
            catch
            {
            }
            return null;
        }


        public static Element GetOpening(ElementPair cutOut, List<Document> allDocuments)
        {
            try
            {
                // Only the pair's Id is used, so this searches exactly like GetOpening(int).
                return GetOpening(cutOut.Id, allDocuments);
            }
            catch
            {
            }
            return null;
        }

        public static Element GetOpening(int openingId, List<Document> allDocuments)
        {
            try
            {

                ElementId elId = new ElementId(openingId);

                foreach (Document doc in allDocuments)
                {
                    if (doc == null)
                        continue;

                    Element el = CollectorUtils.GetElement(doc, elId);
                    // An element counts as an opening only when its category is in
                    // openingCategories.
                    if (el != null && el.Category != null && GlobalParametersOpenings.openingCategories.Contains(el.Category.Id.IntegerValue))
                    {
                        return el;

                    }
                }

            }
            catch
            {
            }
            return null;
        }


        /// <summary>
        /// By default, expands the current document into the document list given by DocumentUtils
        /// and searches it. When getAllDocumetsFromDocumet is false, only the current document is
        /// read, and the element is returned without any category check.
        /// </summary>
        public static Element GetOpening(ElementPair rvtOpening, Document currentDoc, bool getAllDocumetsFromDocumet = true)
        {
            try
            {
                if (getAllDocumetsFromDocumet)
                {
                    List<Document> allDocuments = DocumentUtils.GetAllDocuments(currentDoc, true);
                    return GetOpening(rvtOpening, allDocuments);
                }
                else
                {
                    return CollectorUtils.GetElement(currentDoc, rvtOpening.Id);
                }

            }
            catch
            {
            }
            return null;
        }
    }
}
