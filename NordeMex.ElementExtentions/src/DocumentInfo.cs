/*
 * Pairs Revit documents with the link instances that place them in a host document, so that points
 * and vectors can be moved between host and link coordinates. The list builders walk the host's
 * link instances and key them by the name of their type. They match those keys against the titles
 * of documents open in the application, and the host itself is added with a null instance. Lookup
 * helpers find an entry by document path or by instance UniqueId, then apply that instance's
 * transform or its inverse. Many members catch exceptions and return null, an empty result or the
 * unchanged input instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.ElementUtils;
using NordeMex.DebugUtilities;

namespace NordeMex.ElementExtentions
{
    public class DocumentInfo
    {
        /// <summary>
        /// Copied from document.Title once, in the constructor; it is not refreshed if document is
        /// reassigned later.
        /// </summary>
        public string documentTitle { set; get; }       
        public Document document { set; get; }
        /// <summary>
        /// Null marks the host document itself; every Of* conversion then returns its input
        /// unchanged.
        /// </summary>
        public Instance instance { set; get; }

        /// <summary>
        /// document must be non-null because its Title is read here; instance may be null for the
        /// host.
        /// </summary>
        public DocumentInfo(Document document, Instance instance)
        {
            this.document = document;
            this.instance = instance;
            documentTitle = document.Title;
        }


        /// <summary>
        /// With includeCurrentDoc set, the host entry (null instance) goes first or last depending
        /// on currentDocFirst; linked entries are in the order of the application's open documents.
        /// </summary>
        public static List<DocumentInfo> GetAllDocumentsInformation(Document document, bool includeCopyPastedLinkInstances = false, 
                                                                    bool currentDocFirst = false, bool includeCurrentDoc = true)
        {
            try
            {
                List<DocumentInfo> documentsInformation = new List<DocumentInfo>();
                if (includeCurrentDoc)
                {
                    // The host is added here only when it must come first; the last-position case
                    // is handled after the links are appended.
                    if (currentDocFirst)
                    {
                        documentsInformation.Add(new DocumentInfo(document, null));
                    }
                }
                // Without copy-pasted links, only the first instance found per type name is kept;
                // with them, every distinct instance gets its own entry, so one document can
                // appear several times.
                if (!includeCopyPastedLinkInstances)
                {
                    documentsInformation.AddRange(GetLinkedDocumentsInformation(document));
                }
                else
                {
                    documentsInformation.AddRange(GetLinkedDocumentsInformationIncludeCopyPastedLinks(document));
                }
                if (includeCurrentDoc && !currentDocFirst)
                {
                    documentsInformation.Add(new DocumentInfo(document, null));
                }
                return documentsInformation;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetAllDocumentsInformation(Document document)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Two-argument form: always includes the host, always appended after the linked entries.
        /// </summary>
        public static List<DocumentInfo> GetAllDocumentsInformation(Document document, bool includeCopyPastedLinkInstances = false)
        {
            try
            {
                List<DocumentInfo> documentsInformation = new List<DocumentInfo>();

                // The list is replaced by the builder's result, and the host entry is then
                // appended to that returned list.
                if (!includeCopyPastedLinkInstances)
                {
                    documentsInformation = GetLinkedDocumentsInformation(document);
                }
                else
                {
                    documentsInformation = GetLinkedDocumentsInformationIncludeCopyPastedLinks(document);
                }
                documentsInformation.Add(new DocumentInfo(document, null));
                return documentsInformation;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetAllDocumentsInformation(Document document)  ", ex);
            }
            return null;
        }

        #region Instance Return entities


        /// <summary>
        /// Returns the element's location point in host coordinates. For an element from a linked
        /// document found in the list, the point is mapped through the instance transform;
        /// otherwise it is returned in its own document's coordinates.
        /// </summary>
        public static XYZ GetLocationPointPoint(Element element, List<DocumentInfo> linkedDocumentInformation)
        {
            XYZ point = NordeMex.Geometry.LocationUtils.GetLocationPointPoint(element);
            try
            {
                if (linkedDocumentInformation != null)
                {
                    /// Identify the source revit document instance the element
                    DocumentInfo sourceRevitDocument = GetLinkedDocument(linkedDocumentInformation, element);
                    if (sourceRevitDocument != null)
                    {
                        /// Get the transformation of the instance           
                        var tran = sourceRevitDocument.instance.GetTransform();
                        // Example: an instance translating by (10,0,0) maps a link point (1,2,3)
                        // to (11,2,3) in the host.
                        point = tran.OfPoint(point);
                    }

                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return point;
        }

        #endregion

        #region Instance

        /// <summary>
        /// Maps a host-coordinate point into this link's own coordinates by applying the inverse of
        /// the instance transform; with a translation of (10,0,0), (11,2,3) becomes (1,2,3).
        /// Returns null if the transform call throws.
        /// </summary>
        public XYZ OfPointInInstance(XYZ point)
        {
            try
            {
                if (instance == null)
                {
                    return point;
                }
                Transform tran = instance.GetTransform().Inverse;
                return tran.OfPoint(point);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// OfVector ignores the translation part, so under a pure translation a direction such as
        /// (1,0,0) is returned unchanged; only rotation affects it.
        /// </summary>
        public XYZ OfVectorInInstance(XYZ vector)
        {
            try
            {
                if (instance == null)
                {
                    return vector;
                }
                Transform tran = instance.GetTransform().Inverse;
                return tran.OfVector(vector);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// The forward direction of OfPointInInstance: link coordinates to host coordinates, using
        /// the instance transform as is.
        /// </summary>
        public XYZ OfPointInMainDocument(XYZ point)
        {
            try
            {
                if (instance == null)
                {
                    return point;
                }
                Transform tran = instance.GetTransform();
                return tran.OfPoint(point);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        public XYZ OfVectorInMainDocument(XYZ vector)
        {
            try
            {
                if (instance == null)
                {
                    return vector;
                }
                Transform tran = instance.GetTransform();
                return tran.OfVector(vector);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        #endregion


        /// <summary>
        /// Finds the entry whose document has the same PathName as doc. Entries with a null
        /// instance are skipped, so the host entry is never returned, and null means no linked
        /// match.
        /// </summary>
        public static DocumentInfo GetLinkedDocument(List<DocumentInfo> linkedDocuments, Document doc)
        {
            try
            {
                if (linkedDocuments == null) return null;
                if (doc == null) return null;
                foreach (DocumentInfo linkedDocument in linkedDocuments)
                {
                    if (linkedDocument.instance == null) continue;
                    if (linkedDocument.document.PathName == doc.PathName)
                    {
                        return linkedDocument;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetLinkedDocuments(List<LinkedDocumentInformation> linkedDocuments)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// element must be non-null; its Document is dereferenced before the lookup's null checks
        /// run.
        /// </summary>
        public static DocumentInfo GetLinkedDocument(List<DocumentInfo> linkedDocuments, Element element)
        {
            return GetLinkedDocument(linkedDocuments, element.Document);
        }


        /// <summary>
        /// Find all the linked documents with their instances
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public static List<DocumentInfo> GetLinkedDocumentsInformation(Document document)
        {
            /////// Get the linked documents
            Dictionary<string, Instance> linkedInstances = new Dictionary<string, Instance>();

            // Type names serve as the key because the dictionary overload later compares them with
            // the titles of open documents.
            foreach (Instance linkInstance in DocumentUtils.GetLinkedDocumentsInstances(document))
            {
                ElementId eleTypeId = linkInstance.GetTypeId();
                if (eleTypeId != null)
                {
                    // If the type lookup does not yield an ElementType, reading its Name throws,
                    // and the empty catch below silently skips that instance.
                    ElementType eleType = CollectorUtils.GetElement(document, eleTypeId) as ElementType;

                    try
                    {
                        // Later instances sharing a type name are ignored, so each linked document
                        // gets at most one instance here.
                        if (!linkedInstances.ContainsKey(eleType.Name))
                        {
                            linkedInstances.Add(eleType.Name, linkInstance);
                        }                       
                    }
                    catch (Exception ex)
                    {
                    }
                }                
            }
            return GetLinkedDocumentsInformation(document, linkedInstances);
        }

        /// <summary>
        /// Same walk as GetLinkedDocumentsInformation, but it keeps every instance per type name,
        /// which gives one entry per placement.
        /// </summary>
        public static List<DocumentInfo> GetLinkedDocumentsInformationIncludeCopyPastedLinks(Document document)
        {
            /////// Get the linked documents
            Dictionary<string, List<Instance>> linkedInstances = new Dictionary<string, List<Instance>>();

            foreach (Instance linkInstance in DocumentUtils.GetLinkedDocumentsInstances(document))
            {
                ElementId eleTypeId = linkInstance.GetTypeId();
                if (eleTypeId != null)
                {
                    ElementType eleType = CollectorUtils.GetElement(document, eleTypeId) as ElementType;

                    try
                    {
                        if (!linkedInstances.ContainsKey(eleType.Name))
                        {
                            linkedInstances.Add(eleType.Name, new List<Instance>() { linkInstance });
                        }
                        else
                        {
                            // Duplicates are rejected by element Id, so an instance enumerated
                            // twice is only stored once.
                            if (!linkedInstances[eleType.Name].Any(x => x.Id == linkInstance.Id))
                            {
                                linkedInstances[eleType.Name].Add(linkInstance);
                            }                            
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            return GetLinkedDocumentsInformation(document, linkedInstances);
        }

        /// <summary>
        /// Only documents currently open in the application can be returned; a link key with no
        /// open document whose title equals it yields no entry.
        /// </summary>
        public static List<DocumentInfo> GetLinkedDocumentsInformation(Document document, Dictionary<string, Instance> linkedInstances)
        {
            List<DocumentInfo> linkedDocumentInformation = new List<DocumentInfo>();
            foreach (Document doc in document.Application.Documents)
            {
                if (linkedInstances.ContainsKey(doc.Title))
                {
                    linkedDocumentInformation.Add(new DocumentInfo(doc, linkedInstances[doc.Title]));                    
                }                
            }
            return linkedDocumentInformation;
        }

        /// <summary>
        /// Emits one DocumentInfo per instance in the list for a matching title, all sharing the
        /// same Document.
        /// </summary>
        public static List<DocumentInfo> GetLinkedDocumentsInformation(Document document, Dictionary<string, List<Instance>> linkedInstances)
        {
            List<DocumentInfo> linkedDocumentInformation = new List<DocumentInfo>();
            foreach (Document doc in document.Application.Documents)
            {
                if (linkedInstances.ContainsKey(doc.Title))
                {
                    foreach (var inst in linkedInstances[doc.Title])
                    {
                        linkedDocumentInformation.Add(new DocumentInfo(doc, inst));
                    }
                    
                }
            }
            return linkedDocumentInformation;
        }

        /// <summary>
        /// Returns the first instance placing elementDoc in currentDoc, or null when there is none
        /// or when anything throws; the exception is discarded without logging.
        /// </summary>
        public static Instance GetDocumentInstance(Document currentDoc, Document elementDoc)
        {
            try
            {
                List<DocumentInfo> linkedDocumentsInformation = GetLinkedDocumentsInformation(currentDoc, NordeMex.ElementUtils.DocumentUtils.GetLinkedDocumentsFromLinkElements(NordeMex.ElementUtils.DocumentUtils.GetLinkedDocumentsInstances(currentDoc), currentDoc));

                if (linkedDocumentsInformation != null && linkedDocumentsInformation.Count > 0)
                {
                    // GetLinkedDocumentEPP returns every placement in list order, so index 0 is
                    // the first matching placement.
                    List<DocumentInfo> elementDocInfo = GetLinkedDocumentEPP(linkedDocumentsInformation, elementDoc);
                    if (elementDocInfo != null && elementDocInfo.Count > 0)
                    {
                        return elementDocInfo[0].instance;
                    }
                }
            }
            catch {}
            return null;
        }

        /// <summary>
        /// Recovers the linked Document from one of its instances by rebuilding the host's list and
        /// comparing UniqueIds. Only the one instance kept per type name can match, so other
        /// placements of the same link give null.
        /// </summary>
        public static Document GetLinkedDocument(Instance inst)
        {
            try
            {
                Document hostDoc = inst.Document;
                List<DocumentInfo> linkedDocumentsInformation = GetLinkedDocumentsInformation(hostDoc);
                string instId = inst.UniqueId;
                foreach (DocumentInfo linkedDocInfo in linkedDocumentsInformation)
                {
                    if (linkedDocInfo.instance.UniqueId == instId)
                    {
                        return linkedDocInfo.document;
                    }
                }

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Collects every placement whose document shares elementDocument's PathName, skipping
        /// entries without an instance.
        /// </summary>
        public static List<DocumentInfo> GetLinkedDocumentEPP(List<DocumentInfo> linkedDocuments, Document elementDocument)
        {
            List<DocumentInfo> placements = new List<DocumentInfo>();
            try
            {
                // The early null return applies only when both arguments are null. If just one is
                // null, the loop throws, the exception is logged and the list built so far is
                // returned.
                if (linkedDocuments == null && elementDocument == null) return null;
                foreach (DocumentInfo linkedDocument in linkedDocuments)
                {
                    if (linkedDocument.instance == null) continue;
                    if (linkedDocument.document.PathName == elementDocument.PathName)
                    {
                        placements.Add(linkedDocument);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetLinkedDocuments(List<LinkedDocumentInformation> linkedDocuments)  ", ex);
            }
            return placements;
        }

        /// <summary>
        /// As with the single-result overload, element is dereferenced before any null check.
        /// </summary>
        public static List<DocumentInfo> GetLinkedDocumentEPP(List<DocumentInfo> linkedDocuments, Element element)
        {
            return GetLinkedDocumentEPP(linkedDocuments, element.Document);
        }

        /// <summary>
        /// Looks up an entry by the UniqueId of its link instance; host entries without an instance
        /// are skipped.
        /// </summary>
        public static DocumentInfo GetLinkedDocument(List<DocumentInfo> linkedDocuments, string instanceUniqueId)
        {
            try
            {
                if (linkedDocuments == null) return null;
                foreach (DocumentInfo linkedDocument in linkedDocuments)
                {
                    if (linkedDocument.instance == null) continue;
                    if (linkedDocument.instance == null) continue;
                    if (linkedDocument.instance.UniqueId == instanceUniqueId)
                    {
                        return linkedDocument;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetLinkedDocuments(List<LinkedDocumentInformation> linkedDocuments)  ", ex);
            }
            return null;
        }



        /// <summary>
        /// Rewrites point in place from host coordinates into linkedDocument's coordinates. If no
        /// matching link is found, or any step throws, point is left unchanged.
        /// </summary>
        public static void TransformPointToLinkedDocument(Document doc, Document linkedDocument, ref XYZ point)
        {
            try
            {
                List<DocumentInfo> linkedDocs = null;
                try
                {
                    // Arguments: no copy-pasted links, host first, host excluded. The result
                    // therefore holds only linked entries, with one instance per type name.
                    linkedDocs = GetAllDocumentsInformation(doc, false, true, false);
                }
                catch
                {
                    linkedDocs = null;
                }
                if (linkedDocs != null && linkedDocument != null && linkedDocument.Title != null)
                {
                    foreach (NordeMex.ElementExtentions.DocumentInfo linkedDoc in linkedDocs)
                    {
                        if (linkedDoc.document != null && linkedDoc.instance != null)
                        {
                            // Titles are compared case-insensitively, unlike the PathName and key
                            // matches elsewhere in this class, which are exact.
                            if (linkedDocument.Title.ToLower() == linkedDoc.documentTitle.ToLower())
                            {
                                Transform transformation = linkedDoc.instance.GetTransform();
                                if (transformation == null)
                                {
                                    // Each of these checks ends the search at the first title
                                    // match, so no later entry with the same title is tried.
                                    break;
                                }
                                if (transformation.Origin == null)
                                {
                                    break;
                                }
                                // The inverse maps host coordinates into the link, as in
                                // OfPointInInstance.
                                point = transformation.Inverse.OfPoint(point);
                                break;
                            }
                        }
                    }
                }

            }
            catch
            {

            }
        }
   }
}
