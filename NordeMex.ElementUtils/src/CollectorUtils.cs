/*
 * Wraps Revit FilteredElementCollector queries in static helpers that find elements, element
 * types, families, symbols, views, categories and spatial elements in a Document, and sometimes
 * across the documents DocumentUtils.GetAllDocuments returns. Each method builds its own collector
 * from the Document, View or Element it is given, so the methods share no state and can be called
 * in any order. Many lookups catch exceptions and return null, an empty collection or false
 * instead of throwing, and some log the exception through DebugUtils.WriteLine first. Larger
 * helpers reuse the small ones, for example GetElementAsFamilyInstance going through GetElement
 * and the *Set builders going through the list collectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeMex.DebugUtilities;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using NordeMex.Utilities;
using NordeMex.Geometry;
using Ac.Mui;

namespace NordeMex.ElementUtils
{
    /// <summary>
    /// Has no fields. Because it is a static class, it can hold the GetObjectType extension method.
    /// Callers must check for null results, because most failures end in a catch block rather than
    /// reaching them as exceptions.
    /// </summary>
    public static class CollectorUtils
    {
        /// <summary>
        /// Reading UniqueId is the probe: if the element can still be accessed, the same instance
        /// is returned. If the read throws, for example for a null or invalidated element, the
        /// exception is logged and null is returned. The uid local exists only to force that read.
        /// </summary>
        public static Element CheckElementDestruction(Element element)
        {
            try
            {
                string uid = element.UniqueId;
                return element;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" CheckElementDestruction(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// The list is passed by ref so the method can filter the caller's variable in place
        /// through IsDestroyed. If RemoveAll throws (a null list, for instance), the caller's
        /// variable is replaced with a new empty list, so afterwards it is never null.
        /// </summary>
        public static void CheckElementListForDestroyesElements(ref List<Element> elements)
        {
            try
            {
                elements.RemoveAll(x => IsDestroyed(x));
            }
            catch
            {
                elements = new List<Element>();
            }
        }

        /// <summary>
        /// Checks if the element is destroyed and should not be addressed at.
        /// True if is destroyed.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool IsDestroyed(Element element)
        {
            // Any exception while reading Id counts as destroyed, so a null element also returns
            // true. Example: IsDestroyed(null) throws NullReferenceException on element.Id and
            // lands in the catch, giving true. An element whose Id reads normally returns false.
            try
            {
                ElementId id = element.Id;
            }
            catch
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With justInActiveDocument true, only the given document is scanned. Otherwise the
        /// documents come from DocumentUtils.GetAllDocuments. A null list from that call throws in
        /// the foreach, and the outer catch turns it into null. Null therefore means failure, while
        /// an empty set means nothing qualified.
        /// </summary>
        public static HashSet<Element> GetAllElementFromModel(Document document, bool justInActiveDocument)
        {
            try
            {
                List<Document> documents = new List<Document>();
                if (justInActiveDocument)
                {
                    documents.Add(document);
                }
                else
                {
                    documents = DocumentUtils.GetAllDocuments(document);
                }

                HashSet<Element> elements = new HashSet<Element>();
                foreach (Document doc in documents)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    // Only instances that are not view-specific are scanned. Element types and
                    // view-owned elements are removed before the per-element rules run.
                    IList<Element> elems = collector.WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();
                    foreach (Element element in elems)
                    {
                        // The phase is read for every element before the checks, so the first rule
                        // can accept elements whose category has no material quantities but that
                        // do report a phase.
                        var phase = PhaseUtils.GetPhase(element);
                        // First rule: the element needs a category and at least one parameter, and
                        // then either material quantities on its category or a phase. The continue
                        // then skips the location test, so an element is never evaluated twice.
                        if (element.Category != null && 0 < ParameterUtils.ParametersSet(element).Size)
                        {
                            if (element.Category.HasMaterialQuantities || phase != null)
                            {
                                elements.Add(element);
                                continue;
                            }
                        }
                        // Second rule, reached by elements the first rule rejected: keep the
                        // element if its Location is a LocationPoint or a LocationCurve. Example:
                        // an element with no category but a LocationCurve is still added here. An
                        // element with only a plain Location base object is not.
                        if (element.Location != null)
                        {
                            LocationPoint lp = null;
                            LocationCurve lc = null;

                            try
                            {
                                lp = element.Location as LocationPoint;
                            }
                            catch { }

                            try
                            {
                                lc = element.Location as LocationCurve;
                            }
                            catch { }

                            // At least one of the two casts must succeed. The as casts yield null
                            // for other Location kinds instead of throwing.
                            if (lc != null || lp != null)
                            {
                                elements.Add(element);
                            }
                        }
                    }
                }
                // Returned as a HashSet, so an element reached twice is stored once, according to
                // Element equality.
                return elements;
            }
            catch
            {}
            return null;
        }

        /// <summary>
        /// Retrieves the element by it's element id
        /// null if mission
        /// </summary>
        /// <param name="oDocument"> 
        /// The element stored in the document
        /// </param>        
        /// <param name="elementId">
        /// Element Id
        /// </param>
        /// <returns></returns>
        public static Element GetElement(Document oDocument, ElementId elementId)
        {
            // Thin wrapper: any exception from Document.GetElement, such as a null document or
            // null id, becomes a null result without logging.
            try
            {
                return oDocument.GetElement(elementId);
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Retrieves the element by it's element id
        /// null if mission
        /// </summary>
        /// <param name="oDocument"> 
        /// The element stored in the document
        /// </param>        
        /// <param name="id">
        /// int element Id
        /// </param>
        /// <returns></returns>
        public static Element GetElement(Document oDocument, int id)
        {
            try
            {
                // Builds an ElementId from the integer before the lookup. Exceptions from the
                // construction or the lookup are logged and give null.
                ElementId elementId = new ElementId(id);
                return oDocument.GetElement(elementId);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElement(Document oDocument, int id)  ", ex);
            }

            return null;
        }

        public static Element GetElement(UIDocument oDocument, int id)
        {
            try
            {
                ElementId elementId = new ElementId(id);
                // Goes through the UIDocument's Document and the ElementId overload. Failures
                // inside that overload return null silently, while a null UIDocument throws here
                // and is logged.
                return GetElement(oDocument.Document, elementId);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElement(Document oDocument, int id)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Retrieves the element by it's reference
        /// null if mission
        /// </summary>
        /// <param name="document"> 
        /// The element stored in the document
        /// </param>        
        /// <param name="r">
        /// Reference
        /// </param>
        /// <returns></returns>
        public static Element GetElement(Document document, Reference r)
        {
            try
            {
                // Resolves a Reference, typically from a user pick, to its element. Failures are
                // logged with a fixed message and return null.
                return document.GetElement(r);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Retrieves the element by it's element id
        /// null if mission
        /// </summary>
        /// <param name="uiApp"> 
        /// The element stored in the document
        /// </param>        
        /// <param name="id">
        /// int element Id
        /// </param>
        /// <returns></returns>
        public static Element GetElement(
            UIApplication uiApp,
            int id)
        {
            // No try block here: a null ActiveUIDocument throws to the caller. Errors during the
            // lookup itself are still caught in the Document overload.
            return GetElement(uiApp.ActiveUIDocument.Document, id);
        }

        /// <summary>
        /// Retrieves the element by it's unique id
        /// null if mission
        /// </summary>
        /// <param name="oDocument"> 
        /// The element stored in the document
        /// </param>        
        /// <param name="uid"> 
        /// Unique id
        /// </param>        
        /// <returns></returns>
        public static Element GetElement(Document oDocument, string uid)
        {
            try
            {
                // Looks up by UniqueId string. A failed lookup is logged and gives null.
                return oDocument.GetElement(uid);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElement(Document oDocument, string uid)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Retrieves the element by it's unique id
        /// null if mission
        /// </summary>
        /// <param name="documents">
        /// The documents collection stored to use it
        /// </param>
        /// <param name="uid"> 
        /// Unique id
        /// </param>        
        /// <returns></returns>
        public static Element GetElement(List<Document> documents, string uid)
        {
            try
            {
                // Documents are searched in list order and the first hit is returned. If the same
                // unique id appears in several documents, the earliest one wins. A null list
                // throws in the foreach, and the exception is logged as null.
                foreach (Document doc in documents)
                {
                    Element element = GetElement(doc, uid);
                    if (element != null) return element;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElement(Document oDocument, string uid)  ", ex);
            }
            return null;

        }

        public static Element GetElement(IEnumerable<Document> documents, int id)
        {
            Element RetElement = null;
            try
            {
                // The same first-match search by integer id. The loop breaks on the first non-null
                // result. Example: documents [A, B] where only B holds id 42: A's lookup returns
                // null, so B is tried and its element is returned. Any exception, including a null
                // sequence, is swallowed and returns what was found so far.
                foreach (Document Doc in documents)
                {
                    RetElement = GetElement(Doc, id);
                    if (RetElement != null)
                        break;
                }
            }
            catch { }
            return RetElement;
        }

        /// <summary>
        /// Retrieves the FamilyInstance by it's element id
        /// null if mission
        /// </summary>
        /// <param name="oDocument"> 
        /// The FamilyInstance stored in the document
        /// </param>        
        /// <param name="id">
        /// int element Id
        /// </param>
        /// <returns></returns>
        public static FamilyInstance GetElementAsFamilyInstance(Document oDocument, int id)
        {
            FamilyInstance RetValue = null;

            // A missing element is null, fails both type tests and falls through to null. A Panel
            // is also accepted. The plain assignment compiles because Panel converts to
            // FamilyInstance.
            Element element = GetElement(oDocument, id);

            if (element is FamilyInstance)
                RetValue = element as FamilyInstance;
            else if (element is Panel)
            {
                Panel panel = element as Panel;
                RetValue = panel;
            }
            else
                RetValue = null;
            return RetValue;
        }

        /// <summary>
        /// Finds an view specific element in the doument with a given unique ID
        /// </summary>
        /// <param name="objView"></param>
        /// <param name="uid"></param>
        /// <returns> 
        /// If element found the Element otherwise null
        /// <returns>
        public static Element GetElement(View objView, string uid)
        {
            System.Collections.IEnumerator enm = null;

            // Only elements owned by the view pass ElementOwnerViewFilter. UniqueId is compared
            // exactly and the first match is returned. There is no try block, so a null view
            // throws to the caller.
            FilteredElementCollector collector = new FilteredElementCollector(objView.Document);
            ElementOwnerViewFilter viewfilter = new ElementOwnerViewFilter(objView.Id);

            enm = collector.WherePasses(viewfilter).GetEnumerator();
            while (enm.MoveNext())
            {
                Element curr = enm.Current as Element;
                if (curr.UniqueId == uid)
                {
                    return curr;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects element in the document with filter criteria
        /// <param name="doc"></param>
        /// <param name="bic"></param>
        /// <param name="name"></param>
        /// </summary>
        /// <returns> 
        /// If element found the Element otherwise null
        /// <returns>
        public static T GetElementByName<T>(Document doc, BuiltInCategory bic, string name) where T : Element
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);

                // OfCategory and OfClass narrow the collector object in place, so their return
                // values need not be kept before ToElements.
                collector.OfCategory(bic).OfClass(typeof(T));

                // First throws InvalidOperationException when no element has the name. The catch
                // turns that, and any collector error, into default(T), which is null for Element
                // types. The name comparison is exact and case-sensitive.
                return collector.ToElements().Cast<T>().First(x => x != null && x.Name == name);
            }
            catch { }
            return default(T);
        }

        /// <summary>
        /// Collects element in the document with filter criteria
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// </summary>
        /// <returns> 
        /// If element found the Element otherwise null
        /// <returns>
        public static T GetElementByName<T>(Document doc, string name) where T : Element
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);

                // This overload filters by class only, so it searches every element of type T in
                // the document regardless of category. Its error handling is the same as the
                // overload above.
                collector.OfClass(typeof(T));

                return collector.ToElements().Cast<T>().First(x => x != null && x.Name == name);
            }
            catch
            { }
            return default(T);
        }

        /// <summary>
        /// Collects element in the document with filter criteria
        /// <param name="document"></param>
        /// </summary>
        /// <returns> 
        /// The elements found, null on failure
        /// <returns>
        public static List<T> GetElementsOfClass<T>(Document document)
        {
            try
            {
                // T has no Element constraint. If typeof(T) is not a class OfClass accepts, the
                // call throws, and the method logs and returns null.
                Type oElementType = typeof(T);

                List<T> eleCollection = new List<T>();

                FilteredElementCollector oCollector =
                    new FilteredElementCollector(document);

                // Only instances pass WhereElementIsNotElementType. Cast<T> then converts each
                // collected element, and a conversion failure also ends in the catch.
                oCollector.OfClass(oElementType).WhereElementIsNotElementType();
                eleCollection = oCollector.Cast<T>().ToList();
                return eleCollection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementTypesOfClass(Document document, Category category)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Collects element in the document with filter criteria
        /// <param name="document"></param>
        /// </summary>
        /// <returns> 
        /// The element types found, null on failure
        /// <returns>
        public static List<T> GetElementTypesOfClass<T>(Document document)
        {
            try
            {
                Type oElementType = typeof(T);
                List<T> eleCollection = new List<T>();
                FilteredElementCollector oCollector = new FilteredElementCollector(document);

                // Mirror of GetElementsOfClass<T>, but WhereElementIsElementType keeps only the
                // type elements of T.
                oCollector.OfClass(oElementType).WhereElementIsElementType();
                eleCollection = oCollector.Cast<T>().ToList();

                return eleCollection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementTypesOfClass(Document document, Category category)  ", ex);
            }
            return null;
        }

        public static Element GetElementSingleOfCategory(Document document, Category category)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                // Matches by the Category's Id. A null category throws and is logged.
                // FirstOrDefault returns null when the category has no instances instead of
                // throwing.
                collector.OfCategoryId(category.Id)
                         .WhereElementIsNotElementType();
                return collector.FirstOrDefault<Element>();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", ex);
            }

            return null;
        }

        public static Element GetElementSingleOfCategory(Document document, BuiltInCategory category)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);

                // Same first-instance lookup keyed by BuiltInCategory. The result is whichever
                // instance the collector yields first, so do not rely on which element it is.
                collector.OfCategory(category)
                                 .WhereElementIsNotElementType();
                return collector.FirstOrDefault<Element>();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", ex);
            }
            return null;
        }

        public static List<Element> GetElementsOfCategory(Document document, Category category, List<ElementId> excludingIds = null)
        {
            try
            {
                List<Element> collection = new List<Element>();
                FilteredElementCollector collector = new FilteredElementCollector(document);

                // Excluding is applied only for a non-empty list, so passing null or an empty list
                // simply means nothing is excluded.
                if (excludingIds != null && excludingIds.Count > 0)
                {
                    collector.Excluding(excludingIds);
                }
                collector.OfCategoryId(category.Id)
                     .WhereElementIsNotElementType();

                // Instances only. The category filter is applied after the exclusion, and the
                // order of these narrowing calls does not change which elements pass.
                collection = collector.ToList();
                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", ex);
            }
            return null;
        }

        public static List<Element> GetElementsOfCategory(Document document, BuiltInCategory category)
        {
            try
            {
                List<Element> collection = new List<Element>();
                FilteredElementCollector collector = new FilteredElementCollector(document);

                collector.OfCategory(category)
                         .WhereElementIsNotElementType();

                collection = collector.ToList();
                // The list is already materialized by ToList, so disposing the collector here does
                // not affect the returned elements.
                collector.Dispose();

                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", ex);
            }
            return null;
        }

        public static List<Element> GetElementTypesOfCategory(Document document, BuiltInCategory category)
        {
            try
            {
                List<Element> collection = new List<Element>();
                FilteredElementCollector collector = new FilteredElementCollector(document);

                collector.OfCategory(category)
                         .WhereElementIsElementType();

                // Same query as GetElementsOfCategory but restricted to type elements, for example
                // the family types of a category rather than its placed instances.
                collection = collector.ToList();

                collector.Dispose();

                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", ex);
            }
            return null;
        }

        public static bool CheckElementsOfCategory(Document document, BuiltInCategory category)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);

                collector.OfCategory(category)
                         .WhereElementIsNotElementType();

                // Existence test: stops at the first instance instead of building a list. Returns
                // false both for an empty category and for any exception.
                Element element = collector.FirstOrDefault();
                if (element != null)
                    return true;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", ex);
            }
            return false;
        }

        public static List<Element> GetElementsOfCategoryClass(Document document, Type type)
        {
            try
            {
                List<Element> collection = new List<Element>();
                FilteredElementCollector collector = new FilteredElementCollector(document);

                // Collects instances of the given class. A type that OfClass rejects throws and is
                // logged as null.
                collector.OfClass(type)
                         .WhereElementIsNotElementType();

                collection = collector.ToList();
                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", ex);
            }
            return null;
        }

        public static List<Element> GetElementsOfClass(Document document, Type type)
        {
            try
            {
                List<Element> collection = new List<Element>();
                FilteredElementCollector collector = new FilteredElementCollector(document);

                // Instances of the given Element class. The result is null on failure and an empty
                // list when the document has none.
                collector
                    .OfClass(type)
                    .WhereElementIsNotElementType();

                collection = collector.ToList();
                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", ex);
            }
            return null;
        }

        public static List<Element> GetElementTypesOfClass(Document document, Type type)
        {
            try
            {
                List<Element> collection = new List<Element>();
                FilteredElementCollector collector = new FilteredElementCollector(document);

                // Type elements of the given class. GetWallTypes and GetDimensionTypes build on
                // this method.
                collector.OfClass(type)
                         .WhereElementIsElementType();

                collection = collector.ToList();
                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementTypesOfClass(Document document, Category category)  ", ex);
            }
            return null;
        }

        public static ElementType GetObjectType(this Element element)
        {
            try
            {
                // Extension method. It reads the type id and fetches that element. The direct cast
                // throws when the fetched element is not an ElementType, and that exception is
                // caught. A null element also ends in the catch. Both cases return null.
                var typeid = element.GetTypeId();
                return (ElementType)GetElement(element.Document, typeid);
            }
            catch { }
            return null;
        }

        public static List<Element> GetElementTypes(Document document, ElementFilter elementFilter)
        {
            try
            {
                List<Element> collection = new List<Element>();
                FilteredElementCollector collector = new FilteredElementCollector(document);

                // Any ElementFilter can be passed. Only type elements that pass it are returned.
                collector.WherePasses(elementFilter)
                         .WhereElementIsElementType();

                collection = collector.ToList();
                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementTypesOfClass(Document document, Category category)  ", ex);
            }
            return null;
        }

        public static List<Element> GetElementsByBoundingBoxXYZ(Element element, bool excludeMainElement)
        {
            try
            {
                // Reading UniqueId first makes an inaccessible element fail before the collector
                // is built. It also supplies the id used to skip the element itself.
                string uid = element.UniqueId;

                // Candidates come from
                // FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ. With
                // excludeMainElement the source element is dropped by UniqueId match, so the list
                // holds only other elements.
                FilteredElementCollector collector = FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(element, true);

                List<Element> collection = new List<Element>();
                foreach (Element e in collector)
                {
                    if (excludeMainElement)
                    {
                        if (e.UniqueId == uid)
                            continue;
                    }
                    collection.Add(e);
                }
                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsByBoundingBoxXYZ(Element element, bool excludeMainElement)  ", ex);
            }

            return null;
        }

        public static List<FamilyInstance> GetFamilyInstancesByBoundingBoxXYZ(Element element, bool excludeMainElement, ElementFilter filter = null)
        {
            try
            {
                string uid = element.UniqueId;

                FilteredElementCollector collector = FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(element, true);
                // The class filter and the optional filter below apply to the same collector, so
                // both must pass. The result therefore contains only FamilyInstance objects.
                collector
                    .OfClass(typeof(FamilyInstance));

                if (filter != null)
                {
                    collector.WherePasses(filter);
                }

                List<FamilyInstance> collection = new List<FamilyInstance>();
                // The foreach casts each collected element to FamilyInstance. This holds because
                // OfClass(FamilyInstance) already ran on this collector.
                foreach (FamilyInstance e in collector)
                {
                    if (excludeMainElement)
                    {
                        if (e.UniqueId == uid)
                            continue;
                    }
                    collection.Add(e);
                }
                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsByBoundingBoxXYZ(Element element, bool excludeMainElement)  ", ex);
            }

            return null;
        }

        public static FamilySymbol GetFamilySymbolBySymbolNameFamilyNameAndCategory(Document document, string symbolName, string familyName = "", Category category = null)
        {
            // A null document or an empty symbolName returns null without querying.
            if (!string.IsNullOrEmpty(symbolName) && document != null)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    if (category == null)
                    {
                        collector = collector
                                        .OfClass(typeof(FamilySymbol));
                    }
                    else
                    {
                        try
                        {
                            BuiltInCategory bic = BuiltInCategory.INVALID;
                            // The category's integer id must be a defined BuiltInCategory value.
                            // Otherwise, or if reading the category throws, the method returns
                            // null rather than searching every category.
                            if (GetBuiltInCategoryFromEnum(category.Id.IntegerValue, ref bic))
                            {
                                collector = collector
                                                .OfCategory((BuiltInCategory)bic)
                                                .OfClass(typeof(FamilySymbol));
                            }
                            else
                                return null;
                        }
                        catch { return null; }

                    }

                    // Type names are matched exactly, and Distinct drops repeated entries. The
                    // query is lazy, so Count and the loop below each enumerate the collector
                    // again.
                    IEnumerable<Element> symbols = collector
                                .Where(element => element.Name == symbolName)
                                .Distinct();

                    if (symbols != null && symbols.Count() > 0)
                    {
                        // With no family name, the first name match is returned, whatever family
                        // it belongs to. Example: symbolName "Type 1" present in two families
                        // returns the one the collector yields first.
                        if (string.IsNullOrEmpty(familyName))
                            return symbols.FirstOrDefault() as FamilySymbol;

                        foreach (var s in symbols)
                        {
                            if (s != null)
                            {
                                FamilySymbol fs = s as FamilySymbol;

                                // With a family name, both the type name and Family.Name must
                                // match. This is an exact, case-sensitive string comparison.
                                if (fs != null && fs.Family != null && fs.Family.Name.Equals(familyName))
                                {
                                    return fs;
                                }
                            }
                        }
                    }
                }
                catch { return null; }
            }

            return null;
        }

        public static FamilySymbol GetFamilySymbolBySymbolNameAndFamilyName(Document document, string symbolName, string familyName)
        {
            // Both names are required here, unlike the overload above where familyName may be
            // empty. A missing name or null document returns null.
            if (!string.IsNullOrEmpty(symbolName) && !string.IsNullOrEmpty(familyName) && document != null)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    collector = collector
                                    .OfClass(typeof(FamilySymbol));


                    IEnumerable<Element> symbols = collector
                                .Where(element => element.Name == symbolName)
                                .Distinct();

                    if (symbols != null && symbols.Count() > 0)
                    {
                        foreach (var s in symbols)
                        {
                            if (s != null)
                            {
                                FamilySymbol fs = s as FamilySymbol;

                                if (fs != null && fs.Family != null && fs.Family.Name.Equals(familyName))
                                {
                                    // The collector is disposed on both the found path and the
                                    // not-found path below. An exception path skips disposal and
                                    // returns null.
                                    collector.Dispose();

                                    return fs;
                                }
                            }
                        }
                    }
                    collector.Dispose();
                }
                catch { return null; }
            }
            return null;
        }

        public static List<Element> GetElementsByPointContains(Document document, XYZ point)
        {
            try
            {
                // The collector comes from
                // FilteredElementCollectorUtils.GetFilteredElementCollectorByPointContains. Its
                // elements are copied into a list so the caller gets a materialized result.
                FilteredElementCollector collector = FilteredElementCollectorUtils.GetFilteredElementCollectorByPointContains(document, point);

                List<Element> collection = new List<Element>();
                foreach (Element e in collector)
                {
                    collection.Add(e);
                }
                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsByPointContains(Document document, XYZ point)  ", ex);
            }

            return null;
        }

        public static List<Family> GetFamiliesByNameStart(Document document, string familyNameStart)
        {
            // Returns null, not an empty list, when the prefix is empty, when no family name
            // starts with it, or on failure. StartsWith uses the current culture's comparison.
            if (!string.IsNullOrEmpty(familyNameStart) && document != null)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(document);

                    collector = collector.OfClass(typeof(Family));

                    IEnumerable<Element> collectorLi = collector
                                .Where(element => element.Name.StartsWith(familyNameStart));

                    if (collectorLi != null && collectorLi.Count() > 0)
                    {
                        List<Family> families = new List<Family>();
                        foreach (Element e in collectorLi)
                        {
                            Family f = e as Family;
                            if (f != null)
                            {
                                families.Add(f);
                            }
                        }
                        return families;
                    }
                }
                catch { return null; }
            }
            return null;
        }

        public static HashSet<Element> GetElementsByTypeAndCategory(Document document, Type oType, BuiltInCategory oBuiltInCategory)
        {
            HashSet<Element> collection = new HashSet<Element>();

            ElementClassFilter elsfilt = new ElementClassFilter(oType);
            ElementCategoryFilter elcatfilt = new ElementCategoryFilter(oBuiltInCategory);
            // LogicalAndFilter requires both conditions: an element must be of the class and in
            // the category. There is no try block, so invalid arguments throw to the caller.
            LogicalAndFilter logandfilt = new LogicalAndFilter(elsfilt, elcatfilt);

            FilteredElementCollector collector = new FilteredElementCollector(document);

            System.Collections.IEnumerator enm = collector.WherePasses(logandfilt).GetEnumerator();
            while (enm.MoveNext())
            {
                Element curr = enm.Current as Element;
                collection.Add(curr);
            }
            return collection;
        }

        public static HashSet<Element> GetElementsByType(UIApplication uiApp, Type oType)
        {
            // Uses the active UI document. A null ActiveUIDocument throws here.
            return GetElementsByType(uiApp.ActiveUIDocument.Document, oType);
        }

        public static HashSet<Element> GetElementsByType(Document document, Type oType)
        {
            HashSet<Element> collection = new HashSet<Element>();

            // Class filter only, with no instance/type restriction, so type elements of the class
            // are included alongside instances.
            ElementClassFilter elsfilt = new ElementClassFilter(oType);

            FilteredElementCollector collector = new FilteredElementCollector(document);

            System.Collections.IEnumerator enm = collector.WherePasses(elsfilt).GetEnumerator();
            while (enm.MoveNext())
            {
                Element curr = enm.Current as Element;
                collection.Add(curr);
            }
            return collection;
        }

        public static List<Element> GetElementsFromDocument<T>(Document doc, Type type, bool checkArea = false)
        {
            try
            {
                List<Element> eleCollection = null;

                // When GetAllDocuments returns null, only the given document is searched.
                List<Document> documents = DocumentUtils.GetAllDocuments(doc);
                if (documents == null)
                {
                    documents = new List<Document>();
                    documents.Add(doc);
                }
                if (documents != null && documents.Count > 0)
                {
                    foreach (Document d in documents)
                    {
                        if (d != null)
                        {
                            // A failure inside one document is swallowed, so the remaining
                            // documents are still scanned.
                            try
                            {
                                FilteredElementCollector collector =
                                    new FilteredElementCollector(d);
                                // OfClass(type) selects candidates, and the e is T test then
                                // narrows them. T may therefore be a stricter subclass of type.
                                List<Element> elements = collector.OfClass(type).ToList();
                                List<int> ids = new List<int>();

                                if (elements != null && elements.Count > 0)
                                {
                                    foreach (Element e in elements)
                                    {
                                        if (e != null && e is T && !ids.Contains(e.Id.IntegerValue))
                                        {
                                            // The result list is created lazily, so the method
                                            // returns null, not an empty list, when no document
                                            // yields a match.
                                            if (eleCollection == null)
                                            {
                                                eleCollection = new List<Element>();
                                            }

                                            // With checkArea, Rooms and Spaces whose Area is below
                                            // 0.0001 are skipped, while other SpatialElement kinds
                                            // pass unchanged. Example: a Room reporting Area 0 is
                                            // left out, while a Room of 12.5 is kept.
                                            if (checkArea && e is SpatialElement)
                                            {
                                                if (e is Room)
                                                {
                                                    Room r = e as Room;
                                                    if (r != null && r.Area < 0.0001)
                                                    {
                                                        continue;
                                                    }
                                                }
                                                else if (e is Space)
                                                {
                                                    Space s = e as Space;
                                                    if (s != null && s.Area < 0.0001)
                                                    {
                                                        continue;
                                                    }
                                                }
                                            }
                                            eleCollection.Add(e);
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
                return eleCollection;
            }
            catch
            {
                return null;
            }
        }

        public static List<Element> GetAllModelElementsByElementType(Element elementType, Document doc)
        {
            List<Element> collectionModelsByType = null;
            try
            {
                ElementId typeId = ElementId.InvalidElementId;
                // Accepts either an instance or a type. For an instance the type id comes from
                // GetTypeId; for an ElementType its own Id is used. An instance without a type
                // yields InvalidElementId and an empty (null) result.
                if (!(elementType is ElementType))
                {
                    typeId = elementType.GetTypeId();
                }
                else
                {
                    typeId = elementType.Id;
                }
                if (typeId != ElementId.InvalidElementId)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    // For a FamilySymbol, FamilyInstanceFilter does the type matching, after the
                    // search is narrowed to the symbol's category.
                    if (elementType is FamilySymbol)
                    {
                        FamilyInstanceFilter filter = new FamilyInstanceFilter(doc, typeId);
                        IList<Element> collection =
                                             collector.WhereElementIsNotElementType()
                                             .OfCategoryId(elementType.Category.Id)
                                             .WherePasses(filter)
                                             .ToElements();
                        // If Element Type has elements
                        if (collection != null)
                        {
                            // List to hold Elements (-> collectionModelByType)
                            collectionModelsByType = new List<Element>();
                            collectionModelsByType.AddRange(collection);
                            // All collected elements are iterated and added to the collectionModelsByType
                        }
                    }
                    else
                    {
                        // Other kinds of type scan every instance in the argument's category and
                        // compare integer type ids one by one. Example: a WallType with id 300
                        // keeps only walls whose GetTypeId is 300.
                        IList<Element> collection =
                                          collector.WhereElementIsNotElementType()
                                          .OfCategoryId(elementType.Category.Id).ToElements();
                        // If Element Type has elements
                        if (collection != null)
                        {
                            // List to hold Elements (-> collectionModelByType)
                            collectionModelsByType = new List<Element>();
                            // All collected elements are iterated and added to the collectionModelsByType
                            foreach (Element element in collection)
                            {
                                if (element != null)
                                {
                                    ElementId elID = element.GetTypeId();
                                    // default(ElementId) is null, so this first clause is a null
                                    // check before IntegerValue is read.
                                    if (elID != default(ElementId) &&
                                        elID.IntegerValue == typeId.IntegerValue)
                                    {
                                        collectionModelsByType.Add(element);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception, such as a null Category on the argument, returns null rather than
                // a partly filled list.
                collectionModelsByType = null;
            }
            return collectionModelsByType;
        }

        public static Element GetElementByTypeAndNameFirst(UIApplication uiApp, Type type, string name)
        {
            return GetElementByTypeAndNameFirst(uiApp.ActiveUIDocument.Document, type, name);
        }

        public static Element GetElementByTypeAndNameFirst(Document doc, Type type, string name)
        {
            ElementClassFilter family = new ElementClassFilter(typeof(Family));

            FilteredElementCollector collector = new FilteredElementCollector(doc);

            // The collector walks Family elements and returns the first whose Name equals name
            // exactly. It returns null when none match. There is no try block.
            System.Collections.IEnumerator familyIterator = collector.WherePasses(family).GetElementIterator();

            while (familyIterator.MoveNext())
            {
                Element element = (Element)familyIterator.Current;
                if (element.Name == name)
                {
                    return element;
                }
            }
            return null;
        }

        public static List<Element> GetElementsFromScheduleViews<T>(Document doc, Type type)
        {
            try
            {
                List<Element> eleCollection = null;

                FilteredElementCollector collector = new FilteredElementCollector(doc);

                // First pass collects every View and keeps those whose ViewType is Schedule.
                List<Element> views = collector.OfClass(typeof(View)).ToList();
                List<int> ids = new List<int>();
                List<View> scheduleViews = new List<View>();

                foreach (Element e in views)
                {
                    if (e != null)
                    {
                        View v = e as View;
                        if (v != null)
                        {
                            if (v.ViewType == ViewType.Schedule)
                            {
                                scheduleViews.Add(v);
                            }
                        }
                    }
                }

                if (scheduleViews != null && scheduleViews.Count > 0)
                {
                    foreach (View v in scheduleViews)
                    {
                        if (v != null)
                        {
                            if (v.Id != null)
                            {
                                try
                                {
                                    // A collector constructed with a view id yields the elements
                                    // visible in that view, so each schedule contributes the
                                    // elements it lists.
                                    FilteredElementCollector collectorSingleView =
                                        new FilteredElementCollector(doc, v.Id);
                                    List<Element> elements = collectorSingleView.OfClass(type).ToList();

                                    if (elements != null && elements.Count > 0)
                                    {
                                        foreach (Element e in elements)
                                        {
                                            // ids records integer ids already added, so an element
                                            // shown in several schedules is returned once.
                                            // Elements must also be of class type and of T.
                                            if (e != null && e is T && !ids.Contains(e.Id.IntegerValue))
                                            {
                                                if (eleCollection == null)
                                                {
                                                    eleCollection = new List<Element>();
                                                }
                                                eleCollection.Add(e);
                                                ids.Add(e.Id.IntegerValue);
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
                }
                // Null when no schedule contributed an element. A failure in one schedule is
                // ignored, and the other schedules are still scanned.
                return eleCollection;
            }
            catch
            {
                return null;
            }
        }

        public static Family GetFamilyByName(Document document, string familyName)
        {
            Family family = null;
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                // Collects all families. Find returns the first with an exact name match, or null.
                // An empty document or an exception also returns null.
                List<Family> families = collector.OfClass(typeof(Family)).Cast<Family>().ToList();
                if (!CollectionUtils.IsNullOrEmpty<Family>(families))
                {
                    return families.Find(f => f.Name == familyName);
                }
            }
            catch { }
            return family;
        }

        public static List<FamilySymbol> GetFamilySymbols(Family family)
        {
            List<FamilySymbol> elements = null;
            try
            {
                // Null when the family is null or has no symbols. Otherwise the non-null symbols
                // are returned sorted by Name with the default string ordering.
                if (family != null && family.Symbols != null && family.Symbols.Size > 0)
                {
                    elements = new List<FamilySymbol>();
                    foreach (FamilySymbol fs in family.Symbols)
                    {
                        if (fs != null)
                        {
                            elements.Add(fs);
                        }
                    }
                    if (elements != null && elements.Count > 0)
                    {
                        elements = elements.OrderBy(x => x.Name).ToList();
                    }
                }
            }
            catch
            {


            }

            return elements;
        }

        public static List<Element> GetFamilySymbolsOfCategory(Document document, BuiltInCategory category)
        {
            try
            {
                List<Element> collection;
                FilteredElementCollector collector = new FilteredElementCollector(document);

                // Combines class, category and type-only filters, so only FamilySymbol types of
                // that category are returned. Failures are logged and give null.
                ICollection<Element> elements =
                    collector.OfClass(typeof(FamilySymbol))
                             .OfCategory(category)
                             .WhereElementIsElementType()
                             .ToElements();
                collection = elements.ToList();
                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the first reference plane with the given name, or null when none matches.
        /// </summary>
        public static ReferencePlane GetRefPlaneByName(string name, Document doc)
        {
            ReferencePlane refPlane = null;

            FilteredElementCollector refPlaneCollector = new FilteredElementCollector(doc);
            refPlaneCollector.OfClass(typeof(ReferencePlane));
            FilteredElementIterator iterator = refPlaneCollector.GetElementIterator();
            // There is no try block, so a null document throws. Reset places the iterator before
            // the first element so MoveNext starts at the beginning.
            iterator.Reset();

            while (iterator.MoveNext())
            {
                refPlane = iterator.Current as ReferencePlane;
                // Exact, case-sensitive match on the plane name. The first match is returned.
                if (refPlane.Name.Equals(name))
                {
                    return refPlane;
                }
            }

            return null;
        }

        public static FamilySymbol GetSymbolByStandardTypeName(FamilySymbol symbol, string standardTypeName)
        {
            FamilySymbol actualFs = null;
            try
            {
                // Searches the sibling types of the symbol's family. The loop does not break, so
                // if several types share the name, the last one in Symbols order is returned. Null
                // when none match, or when symbol is null and the access throws.
                Family family = symbol.Family;
                foreach (FamilySymbol fs in family.Symbols)
                {
                    if (fs.Name == standardTypeName)
                    {
                        actualFs = fs;
                    }
                }
            }
            catch
            {


            }

            return actualFs;
        }

        public static FamilySymbol GetFamilySymbolByName(string symbolName,
            IList<Element> familySymbolCollection)
        {
            FamilySymbol actualFs = null;

            // Compares each symbol's Family.Name with symbolName and keeps the last match. Items
            // that are not FamilySymbol are skipped. There is no try block.
            foreach (Element item in familySymbolCollection)
            {
                FamilySymbol fs = item as FamilySymbol;
                if (fs != null && fs.Family.Name == symbolName)
                {
                    actualFs = fs;
                }
            }
            return actualFs;
        }

        public static FamilySymbol GetFamilySymbolByNameAndFamilyName(string symbolName, string familyName,
            IList<Element> familySymbolCollection)
        {
            FamilySymbol actualFs = null;

            // Both the family name and the type name must match exactly. With duplicate matches
            // the last one in the collection wins.
            foreach (Element item in familySymbolCollection)
            {
                FamilySymbol fs = item as FamilySymbol;
                if (fs != null && fs.Family.Name == familyName && fs.Name == symbolName)
                {
                    actualFs = fs;
                }
            }
            return actualFs;
        }

        public static List<Element> GetElementsWithConcreteSharedParameter(Document doc, string parameterName, string parameterValue)
        {
            // Wraps the single value in a one-item list and delegates to the list overload.
            return GetElementsWithConcreteSharedParameter(doc, parameterName, new List<string>() { parameterValue });
        }

        public static List<Element> GetElementsWithConcreteSharedParameter(Document doc, string parameterName, List<string> parameterValues)
        {
            List<Element> foundElements = new List<Element>();

            try
            {
                if (parameterValues != null && parameterValues.Count > 0)
                {
                    // The parameter is resolved by name through SharedParameterUtils. If it cannot
                    // be found or has an invalid id, the method returns the empty list.
                    Parameter sharedParameter =
                        SharedParameterUtils.GetSharedParameterFromProject(doc, parameterName);

                    if (sharedParameter != null && sharedParameter.Id != ElementId.InvalidElementId)
                    {
                        ParameterValueProvider pvp = new ParameterValueProvider(sharedParameter.Id);
                        // One FilterStringEquals rule is built per value. The final false argument
                        // makes each comparison case-insensitive.
                        FilterStringRuleEvaluator fsre = new FilterStringEquals();
                        List<FilterRule> frs = new List<FilterRule>();
                        foreach (var value in parameterValues)
                        {
                            frs.Add(new FilterStringRule(pvp, fsre, value, false));
                        }

                        // Each rule runs its own collector, and the results are merged, so an
                        // element matches when its parameter equals any of the values. Example:
                        // values {"A","B"} return the elements holding A followed by those holding
                        // B.
                        foreach (var frRule in frs)
                        {
                            ElementParameterFilter epFilter = new ElementParameterFilter(frRule);
                            FilteredElementCollector collector = new FilteredElementCollector(doc);

                            List<Element> elements =
                                collector
                                .WhereElementIsNotElementType()
                                .WherePasses(epFilter)
                                .ToElements()
                                .ToList();

                            if (elements != null && elements.Count > 0)
                            {
                                // Entries with a null Id are dropped before merging, so the
                                // duplicate test below can read Id.IntegerValue safely.
                                foundElements.RemoveAll(x => x.Id == null);
                                if (elements != null && elements.Count > 0)
                                {
                                    // An element is added only if no element with the same integer
                                    // id is already present, so one element is never listed twice
                                    // across rules.
                                    elements.ForEach(delegate (Element x)
                                    { if (!foundElements.Any(f => f.Id.IntegerValue == x.Id.IntegerValue)) { foundElements.Add(x); } });
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // On an exception, whatever was merged before the failure is returned. The result is
            // never null.
            return foundElements;
        }

        public static void GetLinkedFilesAndOrWindowsDoors(
            UIApplication uiApp,
            out List<Element> selectedLinkedFiles,
            out List<Element> selectedWindowsDoors)
        {
            // Both lists are first read from the current selection, keeping only Revit link
            // instances in one and windows or doors in the other.
            selectedLinkedFiles =
                            SelectionUtils.GetElementsFromSelection(uiApp.ActiveUIDocument,
                            new List<int>()
                                {
                                    (int)BuiltInCategory.OST_RvtLinks
                                });
            selectedWindowsDoors =
                        SelectionUtils.GetElementsFromSelection(uiApp.ActiveUIDocument,
                            new List<int>()
                                {
                                    (int)BuiltInCategory.OST_Windows,
                                    (int)BuiltInCategory.OST_Doors
                                });
            // The user is prompted only when the selection contains neither kind. A successful
            // pick is added to the selection and both lists are read again. A cancelled pick
            // leaves both lists empty.
            if (selectedLinkedFiles.Count == 0 && selectedWindowsDoors.Count == 0)
            {
                SelectionFilter.LinkedFileDoorWindowSelectionFilter selectionFilter =
                    new SelectionFilter.LinkedFileDoorWindowSelectionFilter();
                Element elementRef =
                    SelectionUtils.PromptUserToSelectInModel(uiApp,
                        ObjectType.Element, selectionFilter, Localization.GetString("messageSelectFileOrElements"),
                        true);
                if (elementRef != null)
                {
                    uiApp.ActiveUIDocument.Selection.Elements.Add(elementRef);
                    selectedLinkedFiles =
                            SelectionUtils.GetElementsFromSelection(uiApp.ActiveUIDocument,
                            new List<int>()
                                {
                                    (int)BuiltInCategory.OST_RvtLinks
                                });

                    selectedWindowsDoors =
                            SelectionUtils.GetElementsFromSelection(uiApp.ActiveUIDocument,
                            new List<int>()
                                {
                                    (int)BuiltInCategory.OST_Windows,
                                    (int)BuiltInCategory.OST_Doors
                                });
                }
            }
        }

        public static List<Zone> GetZones(Document doc)
        {
            List<Zone> zones = new List<Zone>();

            try
            {
                // Zone instances come from GetElementsOfCategoryClass.
                List<Element> eleCollection = GetElementsOfCategoryClass(doc, typeof(Zone));
                if (eleCollection != null && eleCollection.Count > 0)
                {
                    foreach (Element e in eleCollection)
                    {
                        if (e is Zone)
                        {
                            Zone z = e as Zone;
                            // The default zone is left out, so only user zones are returned. A
                            // failure returns an empty list, not null.
                            if (!z.IsDefaultZone)
                            {
                                zones.Add(z);
                            }
                        }
                    }
                }
            }
            catch
            {
                zones = new List<Zone>();
            }
            return zones;
        }

        public static SpatialElement GetSpatialElementAtPoint(Document document, XYZ point, bool roomFirst)
        {
            try
            {
                // Candidates are spatial elements from the point-containment collector in
                // FilteredElementCollectorUtils.
                FilteredElementCollector collector =
                            FilteredElementCollectorUtils.GetFilteredElementCollectorByPointContains(document, point);
                collector.OfClass(typeof(SpatialElement));

                // An unbounded vertical line through the point (direction BasisZ) is tested
                // against each candidate. Only candidates with Area of at least 0.00001 that
                // SpatialElementUtils.FindIntersectionsMethod4SpatialElement reports as
                // intersected are kept.
                Line line = LineUtils.NewLineUnbound(point, XYZ.BasisZ);
                List<SpatialElement> foundElements = new List<SpatialElement>();

                foreach (var r in collector)
                {
                    SpatialElement se = r as SpatialElement;
                    if (se != null && se.Area >= 0.00001)
                    {
                        List<Face> intFace = null;
                        List<XYZ> intersectionPoints =
                            SpatialElementUtils.FindIntersectionsMethod4SpatialElement(line, se, ref intFace);
                        if (intersectionPoints != null && intersectionPoints.Count > 0)
                        {
                            foundElements.Add(se);
                        }
                    }
                }

                // A single match is returned directly. Otherwise a unique element of the preferred
                // kind is picked.
                if (foundElements.Count == 1)
                {
                    return foundElements[0];
                }
                else
                {
                    // With roomFirst, a unique Room among the matches wins; otherwise a unique
                    // Space wins. Example: matches {Room, Space} with roomFirst false return the
                    // Space.
                    if (roomFirst)
                    {
                        var possibleRooms = foundElements.Select(item => new { item, room = item as Room })
                                                      .Where(t => t.room != null)
                                      .Select(t => t.item);
                        if (possibleRooms.Count() == 1)
                        {
                            return possibleRooms.First();
                        }
                    }
                    else
                    {
                        var possibleSpaces = foundElements.Select(item => new { item, room = item as Space })
                                                      .Where(t => t.room != null)
                                      .Select(t => t.item);
                        if (possibleSpaces.Count() == 1)
                        {
                            return possibleSpaces.First();
                        }
                    }

                    // Final check: if exactly one Room is among the matches, it is returned. With
                    // no matches, or with several of each kind, the method returns null.
                    var spaces = foundElements.Select(item => new { item, room = item as Room })
                                                  .Where(t => t.room != null)
                                  .Select(t => t.item);
                    if (spaces.Count() == 1)
                    {
                        return spaces.First();
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetSpatialElementAtPoint(Document document, XYZ point, bool roomFirst)  ", ex);
            }

            return null;
        }

        public static List<SpatialElement> GetSpatialElementsAtPoint(
            Document document,
            XYZ point, double distanceUp = 2.0)
        {
            List<SpatialElement> elements = new List<SpatialElement>();
            try
            {
                // distanceUp, default 2.0, is passed unchanged to
                // FilteredElementCollectorUtils.GetFilteredElementCollectorByPoint.
                FilteredElementCollector collector =
                            FilteredElementCollectorUtils.GetFilteredElementCollectorByPoint(document, point, distanceUp);
                collector
                    .OfClass(typeof(SpatialElement))
                    .WhereElementIsNotElementType();

                foreach (var r in collector)
                {
                    SpatialElement se = r as SpatialElement;
                    if (se != null)
                    {
                        elements.Add(se);
                    }
                }

                // Returns the list built so far on failure as well, so the result is never null,
                // though it may be empty.
                return elements;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetSpatialElementsAtPoint(Document document, XYZ point, double distanceUp = 2.0)  ", ex);
            }
            return elements;
        }

        public static List<SpatialElement> GetSpatialElementsInDocument(Document doc, BuiltInCategory roomSpaceCategory, bool checkForArea)
        {
            List<SpatialElement> spatialElements = null;
            try
            {
                FilteredElementCollector collector =
                            new FilteredElementCollector(doc);
                // Cast<SpatialElement> throws if the category yields something that is not a
                // SpatialElement. The catch then returns null.
                spatialElements =
                    collector
                    .OfCategory(roomSpaceCategory)
                    .Cast<SpatialElement>().ToList();

                if (spatialElements != null && spatialElements.Count > 0)
                {
                    // With checkForArea, only elements with Area of at least 0.0001 are kept. If
                    // none qualify, the unfiltered list is kept rather than returning an empty
                    // one.
                    if (checkForArea)
                    {
                        List<SpatialElement> withArea = new List<SpatialElement>();
                        foreach (var spatialElement in spatialElements)
                        {
                            if (spatialElement != null && spatialElement.Area >= .0001)
                            {
                                withArea.Add(spatialElement);
                            }
                        }
                        if (withArea != null && withArea.Count > 0)
                        {
                            spatialElements = withArea;
                        }
                    }
                }
            }
            catch
            {
                spatialElements = null;
            }
            return spatialElements;
        }

        public static List<Element> GetViewElements(View view)
        {
            List<Element> eleCollection = null;
            try
            {
                ElementId viewId = view.Id;
                FilteredElementCollector collector = new FilteredElementCollector(view.Document);

                // ElementOwnerViewFilter keeps elements owned by the view, such as its
                // annotations. Null is returned on failure.
                ElementOwnerViewFilter viewfilter = new ElementOwnerViewFilter(viewId);

                eleCollection = collector.WherePasses(viewfilter).ToList();
                return eleCollection;
            }
            catch { }
            return eleCollection;
        }

        public static List<Element> GetElementsOfViewViewSpecific(View view)
        {
            try
            {
                int viewId = view.Id.IntegerValue;
                FilteredElementCollector collector =
                        new FilteredElementCollector(view.Document);
                // OwnedByView plus a second check on ViewSpecific and OwnerViewId. Only elements
                // whose owner view id equals this view's integer id are returned.
                collector.OwnedByView(view.Id)
                                 .WhereElementIsNotElementType();

                List<Element> collection = new List<Element>();
                foreach (Element e in collector)
                {
                    if (e != null)
                        if (e.ViewSpecific)
                        {
                            if (e.OwnerViewId != null && e.OwnerViewId.IntegerValue == viewId)
                            {
                                collection.Add(e);
                            }
                        }
                }
                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfViewViewSpecific(View view)  ", ex);
            }
            return null;
        }

        public static List<Element> GetElementsOfView(View view)
        {
            try
            {
                // A collector built with the view id yields the instances visible in that view.
                // The as conversion gives null if the materialized list is not a List<Element>.
                FilteredElementCollector collector =
                        new FilteredElementCollector(view.Document, view.Id);

                return collector.WhereElementIsNotElementType().ToElements() as List<Element>;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfViewViewSpecific(View view)  ", ex);
            }
            return null;
        }

        public static List<View> GetAllAssemblyViews(AssemblyInstance assembly)
        {
            List<View> assemblyViews = new List<View>();

            try
            {
                if (assembly != null)
                {

                    FilteredElementCollector collector =
                              new FilteredElementCollector(assembly.Document);
                    // Every view instance in the assembly's document is checked. Views whose
                    // AssociatedAssemblyInstanceId equals the assembly's Id are collected.
                    collector
                        .OfClass(typeof(View))
                        .WhereElementIsNotElementType()
                        ;

                    foreach (View element in collector)
                    {
                        if (element != null)
                        {
                            // A view that throws while reading its assembly id is skipped instead
                            // of aborting the scan. A null assembly returns an empty list.
                            try
                            {
                                if (element.AssociatedAssemblyInstanceId == assembly.Id)
                                {
                                    assemblyViews.Add(element);
                                }
                            }
                            catch
                            {


                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfViewViewSpecific(View view)  ", ex);
            }
            return assemblyViews;
        }

        public static List<Element> GetViewsBelongingToView(View view)
        {
            int viewIdInt;
            try
            {
                viewIdInt = view.Id.IntegerValue;

                FilteredElementCollector collector =
                                           new FilteredElementCollector(view.Document);

                // Viewer elements are collected, View objects are skipped, and elements that can
                // be hidden in the view are kept only when they are not hidden in it and are not
                // the view itself.
                collector.OfCategory(BuiltInCategory.OST_Viewers)
                                 .WhereElementIsNotElementType();

                List<Element> collection = new List<Element>();
                foreach (Element e in collector)
                {
                    if (e != null)
                        if (!(e is View))
                        {
                            try
                            {
                                if (e.CanBeHidden(view) && e.Id != view.Id && !e.IsHidden(view))
                                {
                                    collection.Add(e);
                                }
                            }
                            catch
                            {


                            }
                        }
                }
                return collection;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetElementsOfViewViewSpecific(View view)  ", ex);
            }
            return null;
        }

        public static List<View> GetViewTemplatesInDocument(Document doc)
        {
            List<View> templates = new List<View>();

            try
            {
                FilteredElementCollector col = new FilteredElementCollector(doc).
                    OfClass(typeof(View));

                // Only views with IsTemplate set are returned. A failure returns whatever was
                // gathered, never null.
                foreach (View element in col)
                {
                    if (element != null)
                    {
                        if (element.IsTemplate)
                        {
                            templates.Add(element);
                        }
                    }
                }
            }
            catch
            {

            }
            return templates;
        }

        public static List<View> GetAllDocumentViews(Document doc)
        {
            List<View> views = null;

            try
            {
                FilteredElementCollector col = new FilteredElementCollector(doc);
                // Every View is returned, templates included. Null on failure.
                views =
                    col.OfClass(typeof(View)).Cast<View>().ToList();

            }
            catch
            {
                views = null;
            }
            return views;
        }

        /// <summary>
        /// Gets the View by it's name and type.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="viewName">Name of the view.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <returns></returns>
        public static View GetView(Document document, string viewName, ViewType viewType)
        {
            try
            {
                // Goes through GetElementsOfClass, so only view instances are searched. A null
                // result there throws in Select and is logged.
                List<Element> views = GetElementsOfClass(document, typeof(View));
                List<Element> possibleViews =
                    views.Select(item => new { item, view = item as View })
                         .Select(b => new
                         {
                             ml = b,
                             vt = b.view == null ? ViewType.Undefined : b.view.ViewType
                         })
                         .Select(bl => new { ml = bl, vn = (bl.ml.view == null ? null : bl.ml.view.Name) }).Where(b => b.ml.vt == viewType && b.vn == viewName).Select(b => b.ml.ml.item).ToList();

                // Exactly one view must match both name and type. Zero matches or several
                // same-named views of that type return null.
                if (possibleViews.Count == 1)
                {
                    return possibleViews.FirstOrDefault() as View;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Gets the ViewFamilyType by it's view family.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="viewFamily">View Type.</param>
        /// <returns></returns>
        public static ViewFamilyType GetViewFamilyType(Document document, ViewFamily viewFamily)
        {
            ViewFamilyType viewFamilyType = null;
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.OfClass(typeof(ViewFamilyType));

                // The first ViewFamilyType whose ViewFamily equals the argument is returned, or
                // null when none exists.
                IEnumerable<ViewFamilyType> viewFamilyTypes =
                    collector
                    .Select(elem => new { elem, vftype = elem as ViewFamilyType })
                    .Where(b => b.vftype.ViewFamily == viewFamily)
                    .Select(b => b.vftype);

                viewFamilyType = viewFamilyTypes.FirstOrDefault();
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine("  GetViewFamilyType(Document document, ViewFamily viewFamily)", e);
            }
            return viewFamilyType;
        }

        /// <summary>
        /// Get a view from the document with a specific name.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static View GetViewByName(string name, Document doc)
        {
            View refView = null;

            // Same iterator pattern as GetRefPlaneByName: the first exact, case-sensitive name
            // match among all views. There is no try block.
            FilteredElementCollector viewCollector = new FilteredElementCollector(doc);
            viewCollector.OfClass(typeof(View));
            FilteredElementIterator iterator = viewCollector.GetElementIterator();
            iterator.Reset();

            while (iterator.MoveNext())
            {
                refView = iterator.Current as View;
                if (refView.Name.Equals(name))
                {
                    return refView;
                }
            }

            return null;
        }

        public static View GetView3D(Document doc, bool notTemplate = false)
        {
            View v = null;

            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);

                ICollection<Element> viewCol = collector.
                    OfClass(typeof(View)).ToElements();

                // With notTemplate false, the first View3D is returned even if it is a template.
                // With true, templates are skipped and the first non-template 3D view is returned.
                // Null when none exists.
                foreach (View element in viewCol)
                {
                    if (element != null)
                    {
                        if (element is View3D)
                        {
                            if (!notTemplate)
                            {
                                v = element;
                                break;
                            }
                            if (!element.IsTemplate)
                            {
                                v = element;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {


            }

            return v;
        }

        public static Category GetCategory(Document document, int categoryId)
        {
            try
            {
                // Converts the integer through GetBuiltInCategory, which gives INVALID for unknown
                // ids. An exception from get_Item returns null.
                BuiltInCategory builtIn = GetBuiltInCategory(categoryId);
                return (document.Settings.Categories).get_Item(builtIn);
            }
            catch
            { }
            return null;
        }

        public static BuiltInCategory GetBuiltInCategory(int BuiltInCategoryId)
        {
            // Linear scan of every enum value. The first value equal to the integer is returned,
            // otherwise INVALID.
            Array builtInCategories = Enum.GetValues(typeof(BuiltInCategory));

            foreach (BuiltInCategory category in builtInCategories)
            {
                if (BuiltInCategoryId == (int)category)
                {
                    return category;
                }
            }
            return BuiltInCategory.INVALID;
        }

        public static Category GetCategoryFromBuiltInCategoryId(Document document, int categoryId)
        {
            Category categoryFinal = null;
            try
            {
                BuiltInCategory builtIn = BuiltInCategory.INVALID;
                // The category is looked up only when the id is a defined BuiltInCategory.
                // Otherwise, or on an exception, null is returned.
                if (GetBuiltInCategoryFromEnum(categoryId, ref builtIn))
                {
                    categoryFinal =
                        (document.Settings.Categories).get_Item(builtIn);
                }
            }
            catch { }
            return categoryFinal;
        }

        public static bool GetBuiltInCategoryFromEnum(int builtInCategoryId, ref BuiltInCategory retrievedBuiltInCategory)
        {
            bool success = false;

            try
            {
                // Enum.IsDefined guards the conversion. The name is then parsed back into the ref
                // argument. Example: an id not in the enum returns false and leaves the ref
                // argument unchanged.
                if (Enum.IsDefined(typeof(BuiltInCategory), builtInCategoryId))
                {
                    string categoryName = Enum.GetName(typeof(BuiltInCategory), builtInCategoryId);
                    if (Enum.TryParse(categoryName, out retrievedBuiltInCategory))
                    {
                        success = true;
                    }
                }
            }
            catch
            { }

            return success;
        }

        public static Dictionary<string, Category> GetAllCategories(Document document, bool justInActiveDocument)
        {
            try
            {
                // Documents are chosen as in GetAllElementFromModel: only the given one, or those
                // from DocumentUtils.GetAllDocuments.
                List<Document> documents = new List<Document>();
                if (justInActiveDocument)
                {
                    documents.Add(document);
                }
                else
                {
                    documents = DocumentUtils.GetAllDocuments(document);
                }

                Dictionary<string, Category> categoryDictionary =
                    new Dictionary<string, Category>();

                foreach (Document doc in documents)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);

                    IList<Element> elems = collector.WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                    foreach (Element element in elems)
                    {
                        var phase = PhaseUtils.GetPhase(element);
                        // Uses the same category, parameter and material-or-phase rule as
                        // GetAllElementFromModel. Here, though, a qualifying element only
                        // contributes its category, keyed by Category.Name.
                        if (element.Category != null && 0 < ParameterUtils.ParametersSet(element).Size)
                        {
                            if (element.Category.HasMaterialQuantities || phase != null)
                            {
                                // The first category seen for a name is kept, so later categories
                                // with the same name do not replace it and do not cause
                                // duplicate-key exceptions.
                                if (!categoryDictionary.ContainsKey(element.Category.Name))
                                {
                                    categoryDictionary.Add(element.Category.Name, element.Category);
                                }
                            }
                        }
                    }
                }

                // The dictionary is rebuilt from the pairs sorted by key with the default string
                // comparer, so it is filled in name order.
                categoryDictionary =
                    new Dictionary<string, Category>(
                        categoryDictionary
                        .OrderBy(kv => kv.Key)
                        .ToDictionary(k => k.Key, k => k.Value));
                return categoryDictionary;
            }
            catch
            { }

            return null;
        }

        public static Dictionary<string, Category> GetAllCategories(
            HashSet<int> categories,
            Document document, bool isElementType)
        {
            List<Element> elements = new List<Element>();
            // Always searches all documents (justInActiveDocument false). The collected elements
            // are discarded, and only the category dictionary is returned.
            return GetAllCategories(categories, document, false, isElementType, ref elements);
        }

        public static Dictionary<string, Category> GetAllCategories(
            HashSet<int> categories,
            Document document, bool justInActiveDocument,
            bool isElementType, ref List<Element> elements)
        {
            try
            {
                List<Document> documents = new List<Document>();
                if (justInActiveDocument)
                {
                    documents.Add(document);
                }
                else
                {
                    documents = DocumentUtils.GetAllDocuments(document);
                }

                Dictionary<string, Category> categoryDictionary =
                    new Dictionary<string, Category>();
                // The ref list is replaced, not appended to, so any previous contents are lost.
                elements = new List<Element>();

                foreach (Document doc in documents)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);

                    IList<Element> elems = null;
                    // isElementType chooses whether the type elements or the instances of each
                    // document are scanned. Both paths skip view-specific elements.
                    if (!isElementType)
                    {
                        elems = collector.WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();
                    }
                    else
                    {
                        elems = collector.WhereElementIsElementType().WhereElementIsViewIndependent().ToElements();
                    }

                    foreach (Element element in elems)
                    {
                        // An element is kept when its category's integer id is in the requested
                        // set. Every such element goes into the ref list, while each category name
                        // is added once.
                        if (element != null && element.Category != null && categories.Contains(element.Category.Id.IntegerValue))
                        {
                            if (!categoryDictionary.ContainsKey(element.Category.Name))
                            {
                                categoryDictionary.Add(element.Category.Name, element.Category);
                            }
                            elements.Add(element);
                        }
                    }
                }

                return categoryDictionary;
            }
            catch
            { }

            // On failure the method returns null, and the ref list holds whatever was collected
            // before the exception.
            return null;
        }

        public static List<Element> GetCategoryElementsFromDocument(Document document, int categoryId)
        {
            List<Element> elements = null;
            // The id must map to a defined BuiltInCategory. Otherwise the method returns null
            // without querying.
            Category c = GetCategoryFromBuiltInCategoryId(document, categoryId);
            if (c != null)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    collector.OfCategoryId(c.Id).WhereElementIsNotElementType();
                    // Returns null, not an empty list, when the category has no instances. Count
                    // enumerates the collector once before the loop enumerates it again.
                    if (collector != null && collector.Count() > 0)
                    {
                        elements = new List<Element>();
                        foreach (Element e in collector)
                        {
                            try
                            {
                                if (e != null)
                                {
                                    elements.Add(e);
                                }
                            }
                            catch (Exception ex)
                            {
                                DebugUtils.WriteLine(" GelCategoryElementsFromDocument(Document document, int categoryId) ", ex);
                            }
                        }
                    }
                    if (collector != null)
                    {
                        collector.Dispose();
                    }
                }
                catch
                { }
            }
            return elements;
        }

        public static List<Element> GetElementsNotElementType(Document document, ElementMulticategoryFilter filter)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                return collector.WherePasses(filter).WhereElementIsNotElementType().ToList();
            }
            catch
            { }
            return null;
        }

        public static List<Material> GetMaterials(Element element)
        {
            // GetMaterialIds(false) excludes paint materials. Only materials assigned through the
            // element's geometry or type are returned.
            ICollection<ElementId> matId = element.GetMaterialIds(false);
            return GetMaterials(element.Document, matId);
        }

        public static List<Material> GetMaterials(Document document, ICollection<ElementId> materialsId)
        {
            List<Material> materials = new List<Material>();
            try
            {
                foreach (ElementId elementId in materialsId)
                {
                    // Invalid ids are skipped, and lookups that are not Material objects are
                    // dropped. Any exception returns the materials found so far.
                    if (elementId != ElementId.InvalidElementId)
                    {
                        Material m = GetElement(document, elementId) as Material;
                        if (m != null)
                        {
                            materials.Add(m);
                        }
                    }
                }
            }
            catch { }
            return materials;
        }

        public static List<Element> GetTitleBlocksInstances(Document document)
        {
            // Placed title block instances via GetElementsOfCategory. Null on failure.
            return GetElementsOfCategory(document, BuiltInCategory.OST_TitleBlocks);
        }

        public static List<FamilySymbol> GetTitleBlocksFamilySymbols(Document document)
        {
            List<FamilySymbol> familySymbolList = new List<FamilySymbol>();
            // Title block types are read by category, and only the FamilySymbol ones are kept. The
            // result is never null.
            var titleBlockTypes = GetElementTypesOfCategory(document, BuiltInCategory.OST_TitleBlocks);
            if (titleBlockTypes != null && titleBlockTypes.Count > 0)
            {
                titleBlockTypes.ForEach(x =>
                {
                    if (x != null && x is FamilySymbol)
                    {
                        familySymbolList.Add(x as FamilySymbol);
                    }
                });
            }
            return familySymbolList;
        }

        public static FamilySymbolSet GetTitleBlocksFamilySymbolSet(Document document)
        {
            // Converts the list into a FamilySymbolSet for APIs that take that collection type.
            FamilySymbolSet familySymbolSet = new FamilySymbolSet();
            var titleBlockTypes = GetTitleBlocksFamilySymbols(document);
            titleBlockTypes.ForEach(x =>
            {
                familySymbolSet.Insert(x);
            });

            return familySymbolSet;
        }

        public static List<TextNoteType> CollectAllTextNoteTypes(Document document)
        {
            List<TextNoteType> textNoteTypes = new List<TextNoteType>();
            FilteredElementCollector collector =
                new FilteredElementCollector(document);
            // There is no try block: the direct cast throws if a non-TextNoteType ever comes
            // through, which OfClass rules out. Contains prevents the same object from being added
            // twice.
            var eleCol = collector.OfClass(typeof(TextNoteType));
            IList<Element> elementSet = eleCol.ToElements();
            foreach (Element e in elementSet)
            {
                var textNoteType = (TextNoteType)e;
                if (!textNoteTypes.Contains(textNoteType))
                {
                    textNoteTypes.Add(textNoteType);
                }
            }

            return textNoteTypes;
        }

        public static TextNoteTypeSet GetTextNoteTypeSet(Document document)
        {
            // Any failure while inserting returns the set as filled so far, never null.
            TextNoteTypeSet textNoteTypeSet = new TextNoteTypeSet();
            try
            {
                var allTextNoteTypes = CollectAllTextNoteTypes(document);
                if (allTextNoteTypes != null && allTextNoteTypes.Count > 0)
                {
                    allTextNoteTypes.ForEach(x =>
                    {
                        if (x != null && x != null)
                        {
                            textNoteTypeSet.Insert(x);
                        }
                    });
                }
            }
            catch
            {


            }
            return textNoteTypeSet;
        }

        public static List<WallType> GetWallTypes(Document document)
        {
            List<WallType> wallTypes = new List<WallType>();
            // Type elements of WallType via GetElementTypesOfClass. Non-WallType or null entries
            // are skipped.
            var elements = GetElementTypesOfClass(document, typeof(WallType));
            if (elements != null && elements.Count > 0)
            {
                elements.ForEach(x =>
                {
                    if (x != null && x is WallType)
                    {
                        wallTypes.Add(x as WallType);
                    }
                });
            }
            return wallTypes;
        }

        public static WallTypeSet GetWallTypeSet(Document document)
        {
            // Builds a WallTypeSet from GetWallTypes. An empty list gives an empty set.
            WallTypeSet wallTypeSet = new WallTypeSet();
            var wallTypes = GetWallTypes(document);
            if (wallTypes != null && wallTypes.Count > 0)
            {
                wallTypes.ForEach(x =>
                {
                    wallTypeSet.Insert(x);
                });
            }
            return wallTypeSet;
        }

        public static List<TrussType> GetTrussTypes(Document document)
        {
            List<TrussType> trussTypes = new List<TrussType>();
            // Casts a fixed integer to a BuiltInCategory to read that category's types. Only the
            // TrussType entries are returned.
            var elements = GetElementTypesOfCategory(document, (BuiltInCategory)(-2009600));
            if (elements != null && elements.Count > 0)
            {
                elements.ForEach(x =>
                {
                    if (x != null && x is TrussType)
                    {
                        trussTypes.Add(x as TrussType);
                    }
                });
            }
            return trussTypes;
        }

        public static TrussTypeSet GetTrussTypeSet(Document document)
        {
            // Builds a TrussTypeSet from GetTrussTypes. It is empty when the category has no truss
            // types.
            TrussTypeSet trussTypeSet = new TrussTypeSet();
            var trussTypes = GetTrussTypes(document);
            if (trussTypes != null && trussTypes.Count > 0)
            {
                trussTypes.ForEach(x =>
                {
                    trussTypeSet.Insert(x);
                });
            }
            return trussTypeSet;
        }

        public static List<DimensionType> GetDimensionTypes(Document document)
        {
            List<DimensionType> wallTypes = new List<DimensionType>();
            // DimensionType elements via GetElementTypesOfClass, with null and other entries
            // skipped.
            var elements = GetElementTypesOfClass(document, typeof(DimensionType));
            if (elements != null && elements.Count > 0)
            {
                elements.ForEach(x =>
                {
                    if (x != null && x is DimensionType)
                    {
                        wallTypes.Add(x as DimensionType);
                    }
                });
            }
            return wallTypes;
        }

        public static DimensionTypeSet GetDimensionTypeSet(Document document)
        {
            // Builds a DimensionTypeSet from GetDimensionTypes, in the same pattern as
            // GetWallTypeSet.
            DimensionTypeSet wallTypeSet = new DimensionTypeSet();
            var wallTypes = GetDimensionTypes(document);
            if (wallTypes != null && wallTypes.Count > 0)
            {
                wallTypes.ForEach(x =>
                {
                    wallTypeSet.Insert(x);
                });
            }
            return wallTypeSet;
        }
    }

}
