/*
 * Document-level helpers for a Revit session: naming a document's file, telling linked documents
 * and elements from the project by comparing PathName, finding open and linked documents, and
 * deleting elements. Linked documents are found by collecting link instances, taking their type
 * names and matching those against the Titles of documents open in the application;
 * GetAllDocuments and GetDocument build on that list. Every DeleteElement overload funnels into
 * Document.Delete and returns the ids it reports, or null on empty input or failure, and needs the
 * caller's open transaction.
 */
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NordeMex.ElementUtils
{
    public static class DocumentUtils
    {
        /// <summary>
        /// Workshared documents use the central model's file name, e.g. a central path ending in
        /// Tower.rvt gives Tower.rvt; if that fails or is blank, the local PathName is used, which
        /// is empty for an unsaved document.
        /// </summary>
        public static string GetDocFileName(Document document)
        {
            string result = string.Empty;
            try
            {
                if (document.IsWorkshared)
                {
                    try
                    {
                        ModelPath modelPath = document.GetWorksharingCentralModelPath();
                        if (modelPath != null)
                        {
                            string fileName = ModelPathUtils.ConvertModelPathToUserVisiblePath(modelPath);
                            if (!string.IsNullOrWhiteSpace(fileName))
                            {
                                result = Path.GetFileName(fileName);
                            }
                        }
                    }
                    catch
                    {
                        // A failed central-path lookup is not fatal; the fallback below still
                        // runs.
                        result = string.Empty;
                    }
                }
                else
                {
                    result = Path.GetFileName(document.PathName);
                }
                //based on what is on the document path name it forces the result to be the documnet
                if (string.IsNullOrWhiteSpace(result))
                {
                    result = Path.GetFileName(document.PathName);
                }
            }
            catch { }
            return result;
        }

        public static DisplayUnit GetDocumentDisplayUnits(Document doc)
        {
            if (doc != null)
            {
                return doc.DisplayUnitSystem;
            }
            // A null document yields the DisplayUnit value cast from 0.
            return 0;
        }

        /// <summary>
        /// A null UI document throws inside the try and gives false.
        /// </summary>
        public static bool IsElementLinked(this Element element, UIDocument uiDocument)
        {
            try
            {
                return IsElementLinked(element, uiDocument.Document);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Any document whose PathName differs from the project's counts as linked; two unsaved
        /// documents both have an empty PathName and count as not linked, and a null project
        /// document gives false.
        /// </summary>
        public static bool IsDocumentLinked(Document doc, Document projectDocument)
        {
            try
            {
                if (doc != null && doc.PathName != projectDocument.PathName)
                {
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Same PathName test on the element's owning document; a null element or document gives
        /// false.
        /// </summary>
        public static bool IsElementLinked(this Element element, Document projectDocument)
        {
            try
            {
                if (element != null &&
                    element.Document != null &&
                    element.Document.PathName != projectDocument.PathName)
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Determine whether a document is opened in Revit currently  - either in the UI or opened in the background
        /// </summary>
        public static bool IsDocumentOpenedInRevit(Document doc, string documentName)
        {
            try
            {
                if (doc != null)
                {
                    // Matches Title with or without the extension, e.g. Tower matches a document
                    // titled Tower or Tower.rvt, across every document the application has open.
                    string rvt = documentName + ".rvt";
                    foreach (Document d in doc.Application.Documents)
                    {
                        if (d.Title == documentName ||
                            d.Title == rvt)
                        {
                            return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// No null guard, so with no active UI document this throws; unsaved documents with empty
        /// paths compare equal.
        /// </summary>
        public static bool IsActiveUIDocument(UIApplication application, Document document)
        {
            return document.PathName == application.ActiveUIDocument.Document.PathName;
        }
        public static bool IsActiveUIDocument(Document documentMain, Document documentChild)
        {

            return documentChild.PathName == documentMain.PathName;
        }
        /// <summary>
        /// Searches the linked documents plus the given one, which is checked last, and returns the
        /// first exact PathName match or null.
        /// </summary>
        public static Document GetDocument(Document document, string documentPathName)
        {
            List<Document> docs = GetAllDocuments(document);
            foreach (Document doc in docs)
            {
                if (doc.PathName == documentPathName)
                {
                    return doc;
                }
            }
            return null;
        }
        /// <returns>To obtain linked file information from a Document, apply a filter to look for clsas = Instance (example) & category = OST_RvtLinks 
        /// </returns>
        public static List<Element> GetLinkedDocumentsInstances(Document document)
        {
            // The class filter keeps link instances and drops the link types that share the
            // OST_RvtLinks category.
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfCategory(BuiltInCategory.OST_RvtLinks).OfClass(typeof(Instance));
            return collector.ToElements().ToList();
        }
        /// <summary>
        /// Groups link instances by their link type's name, skipping non-link elements and
        /// instances already listed by Id; e.g. two instances of one link type give one key with
        /// two entries. If the type lookup returns null, reading Name throws and the catch skips
        /// that instance.
        /// </summary>
        public static Dictionary<string,List<Instance>> GetLinkedDocumentsFromLinkElements(IList<Element> linkElements,Document currentDocument)
        {
           
            Dictionary<string, List<Instance>> resultInstance = new Dictionary<string, List<Instance>>();
            if (linkElements != null)
            {
                foreach (Element elem in linkElements)
                {
                    if (elem != null &&
                       elem.Category != null &&
                       elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_RvtLinks)
                    {
                        if (elem is Instance)
                        {
                            Instance inst = elem as Instance;
                            ElementId typeId = inst.GetTypeId();
                            if (typeId != null)
                            {
                                var typeAsDocEl = CollectorUtils.GetElement(currentDocument, typeId) as ElementType;
                               
                                try
                                {
                                    if(!resultInstance.ContainsKey(typeAsDocEl.Name))
                                    {
                                        resultInstance.Add(typeAsDocEl.Name, new List<Instance>() { inst });
                                    }  
                                    else
                                    {
                                        var instancesList = resultInstance[typeAsDocEl.Name];
                                        if (!instancesList.Any(x => x.Id == inst.Id))
                                        {
                                            resultInstance[typeAsDocEl.Name].Add(inst);
                                        }
                                    }
                                   
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                }
            }
            return resultInstance;
        }

         /// <returns>To obtain linked file information from a Document, apply a filter to look for clsas = Instance (example) & category = OST_RvtLinks 
        /// </returns>
        public static List<Document> GetAllDocuments(Document document)
        {
            // The given document is appended after its linked documents, so it comes last.
            var linkedDocList = GetLinkedDocuments(document);
            linkedDocList.Add(document);
            return linkedDocList;
        }
        /// <returns>To obtain linked file information from a Document, apply a filter to look for clsas = Instance (example) & category = OST_RvtLinks 
        /// </returns>
        public static List<Document> GetAllDocuments(Document document,bool curentDocFirst)
        {
            var linkedDocList = GetLinkedDocuments(document);
            // True puts the given document at index 0, false puts it last.
            if (curentDocFirst)
                linkedDocList.Insert(0, document);
            else
                linkedDocList.Add(document);
            return linkedDocList;
        }
        /// <summary>
        /// To obtain linked file information from a Document, apply a filter to look for clsas = Instance (example) & category = OST_RvtLinks 
        /// </summary>
        public static List<Document> GetLinkedDocuments(Document document)
        {
            // Collects link type names, compared against document Titles below.
            List<string> linkedDocs = new List<string>();
            List<Element> instances = GetLinkedDocumentsInstances(document);
            foreach (Instance inst in instances)
            {
                ElementId typeId = inst.GetTypeId();
                if (typeId != null)
                {
                    // This method has no try, so a null lookup result throws to the caller on
                    // Name.
                    var typeAsDocEl = CollectorUtils.GetElement(document, typeId) as ElementType;
                    linkedDocs.Add(typeAsDocEl.Name);
                }
            }
            List<Document> resultDocs = new List<Document>();
            // Only documents open in the application can be returned; a link type name equal to no
            // open Title adds nothing, and each matching document appears once however many
            // instances point to it.
            foreach (Document doc in document.Application.Documents)
            {
                if (linkedDocs.Contains(doc.Title))
                {
                    resultDocs.Add(doc);
                }
            }
            return resultDocs;
        }

        /// <summary>
        /// Deletes from the element's own Document, not from any document the caller holds.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(this Element element)
        {
            try
            {
                if (element != null)
                    return DeleteElement(element.Document, element.Id);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        public static ICollection<ElementId> DeleteElement(Document document, Element element)
        {
            try
            {
                if (document != null && element != null)
                    return DeleteElement(document, element.Id);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Document.Delete returns the ids of everything it removed, which can include dependent
        /// elements; without an open transaction the thrown exception is logged and null returned.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(Document document, ElementId elementId)
        {
            try
            {
                if (document != null && elementId!=null)
                    return document.Delete(elementId);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        public static ICollection<ElementId> DeleteElement(Document document, ICollection<ElementId> elementIds)
        {
            try
            {
                // An empty collection returns null without calling Delete.
                if (document != null && elementIds != null && elementIds.Count>0)
                    return document.Delete(elementIds);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        public static ICollection<ElementId> DeleteElement(Document document, ElementSet elements)
        {
            try
            {
                if (document != null && elements != null && elements.Size>0)
                {
                    // Duplicates are dropped so each element's id is passed once.
                    List<ElementId> elementIds = new List<ElementId>();
                    foreach(Element el in elements)
                    {
                        if (el != null && el.Id != null && !elementIds.Contains(el.Id))
                        {
                            elementIds.Add(el.Id);
                        }
                    }
                    return DeleteElement(document, elementIds);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        public static ICollection<ElementId> DeleteElement(Document document, string uid)
        {
            try
            {
                // The uid string is resolved with CollectorUtils.GetElement, then deleted through
                // the element overload, which uses the element's own Document.
                Element el = CollectorUtils.GetElement(document, uid);
                if (el != null)
                {
                    return DocumentUtils.DeleteElement(el);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeleteElement(Document document, string uid)  ", ex);
            }
            return null;
        }
        public static ICollection<ElementId> DeleteElement(Document document, int id)
        {
            try
            {
                // Same path as the uid overload, with an integer id lookup.
                Element el = CollectorUtils.GetElement(document, id);
                if (el != null)
                {
                    return DocumentUtils.DeleteElement(el);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeleteElement(Document document, int id)  ", ex);
            }
            return null;
        }

        public static List<ElementId> DeleteElements(Document document, List<string> uids)
        {
            try
            {
                List<ElementId> result = new List<ElementId>();
                // Each uid is deleted separately with its failure swallowed, so the remaining uids
                // still run and their ids accumulate.
                foreach (string uid in uids)
                {
                    try
                    {
                        var ids = DeleteElement(document, uid);
                        if (ids != null)
                        {
                            foreach (ElementId id in ids)
                            {
                                result.Add(id);
                            }
                        }
                    }
                    catch { }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeleteElement(Document document, string uid)  ", ex);
            }
            // Null comes back only when the loop itself fails, e.g. for a null uids list.
            return null;
        }

        /// <summary>
        /// Ids are collected outside the try, so a null list throws to the caller; the deleted ids
        /// are discarded, and an empty list skips Delete.
        /// </summary>
        public static void DeleteElements(List<Element> elements, Document doc)
        {
            List<ElementId> ids = new List<ElementId>();
            foreach (Element elem in elements)
            {
                if(elem!=null)
                ids.Add(elem.Id);
            }
            try
            {
               
                DocumentUtils.DeleteElement(doc,ids);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeleteElements(List<Autodesk.Revit.DB.Element> elements, Autodesk.Revit.DB.Document doc)  ", ex);
            }

        }

        /// <summary>
        /// Same as the Element overload, except each id read is guarded on its own.
        /// </summary>
        public static void DeleteElements(List<FamilyInstance> elements, Document doc)
        {
            List<ElementId> ids = new List<ElementId>();
            foreach (FamilyInstance elem in elements)
            {
                   try
                    {
                    if(elem!=null)
                    ids.Add(elem.Id);
                    }
                    catch { }
            }
            try
            {

                DocumentUtils.DeleteElement(doc, ids);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeleteElements(List<Autodesk.Revit.DB.FamilyInstance> elements, Autodesk.Revit.DB.Document doc)  ", ex);
            }

        }
    }
}
