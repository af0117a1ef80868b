/*
 * Looks up pipes, host elements and openings across several Revit documents. Instance methods
 * search the base class's AllDocuments, and static overloads search a list the caller passes in.
 * Most lookups are handed to CommonCutOpening, and a thrown exception comes back as null. For
 * ElementPair lookups, the stored GUID is tried first and the integer id is the fallback. The
 * static GetHost(int, ...) scans the documents itself and accepts only floors, walls, structural
 * framing or roofs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Openings.Serialization;
using System.Collections.Generic;
using FenveRex.Extentions.CutOpening.PersistenceData;

namespace FenveRex.Extentions.Common.Openings
{
    public class CutOpeningDocumentManager : CutDocumentManager
    {
        #region Constructors
        public CutOpeningDocumentManager(UIApplication uiApp) : base(uiApp)
        {
        }
        #endregion  
       
        #region Methods
        /// <summary>
        /// A null result means either that no document held the element or that the lookup threw,
        /// because the exception is swallowed.
        /// </summary>
        public Element GetPipe(int pipeId)
        {
            try
            {
                return CommonCutOpening.GetPipe(pipeId, AllDocuments);
            }
            catch
            { }
            return null;
        }

        public Element GetPipe(ElementPair elPair)
        {
            try
            {
                // The GUID is preferred. The integer id is used when the GUID is empty or
                // whitespace, or when the GUID lookup returns null. For example, GUID "" goes
                // straight to the id lookup.
                if (!string.IsNullOrWhiteSpace(elPair.CuttingElement.GUID))
                {
                    var el = CommonCutOpening.GetPipe(elPair.CuttingElement.GUID, AllDocuments);
                    if (el != null)
                        return el;
                }
                return CommonCutOpening.GetPipe(elPair.CuttingElement.Id, AllDocuments);
            }
            catch
            { }
            return null;
        }
        /// <summary>
        /// Same GUID-then-id order as the instance overload, but it needs no manager instance
        /// because the caller supplies the documents.
        /// </summary>
        public static Element GetPipe(ElementPair elPair, List<Document> allDocuments)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(elPair.CuttingElement.GUID))
                {
                    var el = CommonCutOpening.GetPipe(elPair.CuttingElement.GUID, allDocuments);
                    if (el != null)
                        return el;
                }
                return CommonCutOpening.GetPipe(elPair.CuttingElement.Id, allDocuments);
            }
            catch
            { }
            return null;
        }

        public Element GetHost(int hostId)
        {
            try
            {
                return CommonCutOpening.GetHost(hostId, AllDocuments);
            }
            catch
            { }
            return null;
        }
        /// <summary>
        /// Mirrors GetPipe(ElementPair) but reads HostElement instead of CuttingElement.
        /// </summary>
        public Element GetHost(ElementPair elPair)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(elPair.HostElement.GUID))
                {
                    var el = CommonCutOpening.GetHost(elPair.HostElement.GUID, AllDocuments);
                    if (el != null)
                        return el;
                }
                return CommonCutOpening.GetHost(elPair.HostElement.Id, AllDocuments);
            }
            catch
            { }
            return null;
        }
        public static Element GetHost(ElementPair elPair, List<Document> allDocuments)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(elPair.HostElement.GUID))
                {
                    var el = CommonCutOpening.GetHost(elPair.HostElement.GUID, allDocuments);
                    if (el != null)
                        return el;
                }
                return CommonCutOpening.GetHost(elPair.HostElement.Id, allDocuments);
            }
            catch
            { }
            return null;
        }

        public Element GetOpening(int openingId)
        {
            try
            {
                return CommonCutOpening.GetOpening(openingId, AllDocuments);
            }
            catch
            { }
            return null;
        }
        /// <summary>
        /// The whole pair is passed on, so CommonCutOpening decides which of its stored identifiers
        /// to use.
        /// </summary>
        public Element GetOpening(ElementPair cutOut)
        {
            try
            {
                return CommonCutOpening.GetOpening(cutOut, AllDocuments);
            }
            catch
            { }
            return null;
        }
        /// <summary>
        /// Walks the documents in list order and returns the first element with this id whose
        /// category is one of the four accepted ones. A non-empty file also requires the document's
        /// Title to equal it, and linkedFile reports which branch matched.
        /// </summary>
        public static Element GetHost(int hostId, List<Document> allDocuments, out bool linkedFile, string file = "")
        {
            // Set before the try so the out parameter has a value on every path, including a
            // swallowed exception.
            linkedFile = false;
            try
            {
                // The same integer id can name different elements in different documents, so the
                // list order decides which one is returned.
                ElementId hostElementId = new ElementId(hostId);

                foreach (var doc in allDocuments)
                {
                    if (doc != null)
                    {
                        // Null documents are skipped by the check above, so a list holding nulls
                        // is still searched past them.
                        var hostEl = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, hostElementId);
                        if (!string.IsNullOrEmpty(file))
                        {
                            // An element without a category is skipped, so documents later in the
                            // list are still checked.
                            if (hostEl != null && hostEl.Category != null && doc.Title == file && (hostEl.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors ||
                                hostEl.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls ||
                                hostEl.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming ||
                                hostEl.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs))
                            {
                                linkedFile = true;
                                return hostEl;
                            }
                        }
                        else
                        {
                            // Without a file name, any document can supply the host, and
                            // linkedFile stays false.
                            if (hostEl != null && hostEl.Category != null && (hostEl.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors ||
                                hostEl.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls ||
                                hostEl.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming ||
                                hostEl.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs))
                            {
                                linkedFile = false;
                                return hostEl;
                            }
                        }
                    }
                }
            }
            catch
            { }
            return null;
        }
        #endregion

        /// <summary>
        /// Forwards to the base class's implementation.
        /// </summary>
        public List<Element> GetIfcElements()
        {
            return base.GetIfcElements();
        }
    }
}
