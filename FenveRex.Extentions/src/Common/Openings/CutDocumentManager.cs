using Application = Autodesk.Revit.Creation.Application;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.ElementExtentions.StorageClasses;
using System.Linq;
using FenveRex.Extentions.CutOpening;
using FenveRex.Extentions.CutOpening.PersistenceData;

namespace FenveRex.Extentions.Common.Openings
{
    /// <summary>
    /// Tracks the active project document together with every other document returned by
    /// DocumentInfo.GetAllDocumentsInformation for it.
    /// </summary>
    public class CutDocumentManager
    {
        private UIApplication _uiApp;
        private Application appCreate;
        private UIDocument uiDocument;
        private Document currentProjectDocument;

        public UIApplication uiApp { get { return _uiApp; } set { _uiApp = value; } }
        public UIApplication UiApp { get { return _uiApp; } set { _uiApp = value; } }
        /// <summary>
        /// Title of the project document, the name that the pairs keep in RvtFileName.
        /// </summary>
        public string CurrentProjectFileName => currentProjectDocument != null ? currentProjectDocument.Title : null;
        public Application AppCreate { get { return appCreate; } set { appCreate = value; } }
        public UIDocument UIDocument { get { return uiDocument; } set { uiDocument = value; } }
        public Document CurrentProjectDocument { get { return currentProjectDocument; } set { currentProjectDocument = value; } }
        public List<Document> AllDocuments => allDocumentsInfo.Select(x => x.document).ToList();

        private List<DocumentInfo> allDocumentsInfo = new List<DocumentInfo>();

        public List<DocumentInfo> AllDocumentsInfo { get { return allDocumentsInfo; } set { allDocumentsInfo = value; } }
        /// <summary>
        /// Selects entries whose instance is not null, the same filter as LinkedDocuments, so the
        /// two lists describe the same entries.
        /// </summary>
        public List<DocumentInfo> LinkedDocumentsInfo => allDocumentsInfo.Where(x => x.instance != null).Select(y => y).ToList();
        public List<Document> LinkedDocuments => allDocumentsInfo.Where(x => x.instance != null).Select(y => y.document).ToList();


        public CutDocumentManager(UIApplication uiApp)
        {
            this.uiApp = uiApp;
            appCreate = uiApp.Application.Create;
            uiDocument = uiApp.ActiveUIDocument;
            // Reads ActiveUIDocument twice, so this throws if no document is open in the UI.
            currentProjectDocument = uiApp.ActiveUIDocument.Document;
            allDocumentsInfo = DocumentInfo.GetAllDocumentsInformation(currentProjectDocument, false, false, true);
        }

        /// <summary>
        /// includeDocumentInstances also takes the link instances that were copied and pasted.
        /// </summary>
        public CutDocumentManager(UIApplication uiApp, bool includeDocumentInstances) : this(uiApp)
        {
            allDocumentsInfo = DocumentInfo.GetAllDocumentsInformation(currentProjectDocument, includeDocumentInstances, false, true);
        }

        private Transaction transaction;

        public void StartTransaction(string name)
        {
            transaction = new Transaction(currentProjectDocument, name);
            transaction.Start();
        }

        public void CommitTransaction()
        {
            if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
            {
                transaction.Commit();
            }
            transaction = null;
        }

        public void RegenerateDocument()
        {
            currentProjectDocument.Regenerate();
        }

        /// <summary>
        /// The opening of the pair, looked up by its unique id first and its id second.
        /// </summary>
        public Element GetOpening(ElementPair pair)
        {
            if (pair == null)
                return null;
            Element opening = null;
            if (!string.IsNullOrEmpty(pair.GUID))
                opening = CollectorUtils.GetElement(AllDocuments, pair.GUID);
            if (opening == null && pair.Id > 0)
                opening = CollectorUtils.GetElement(AllDocuments, pair.Id);
            return opening;
        }

        /// <summary>
        /// The window or door that cuts the pair's host (structural pairs).
        /// </summary>
        public Element GetWindowDoor(ElementPair pair)
        {
            Element element = GetPipe(pair);
            return ElementPair.IsWindowDoor(element) ? element : null;
        }

        /// <summary>
        /// The cutting element of the pair (pipe, duct, tray, window...), looked up in its own file
        /// when the pair names one.
        /// </summary>
        public Element GetPipe(ElementPair pair)
        {
            if (pair == null || pair.CuttingElement == null)
                return null;
            return GetPairElement(pair.CuttingElement);
        }

        public Element GetHost(ElementPair pair)
        {
            if (pair == null || pair.HostElement == null)
                return null;
            return GetPairElement(pair.HostElement);
        }

        private Element GetPairElement(HostElement info)
        {
            List<Document> documents = AllDocuments;
            if (!string.IsNullOrEmpty(info.RvtFileName))
            {
                List<Document> named = documents.Where(d => d != null && d.Title == info.RvtFileName).ToList();
                if (named.Count > 0)
                    documents = named;
            }
            Element element = null;
            if (!string.IsNullOrEmpty(info.GUID))
                element = CollectorUtils.GetElement(documents, info.GUID);
            if (element == null && info.Id > 0)
                element = CollectorUtils.GetElement(documents, info.Id);
            return element;
        }

        /// <summary>
        /// The link instance through which the pair's cutting element is seen.
        /// </summary>
        public Element GetRVTInstanceForCuttingElement(ElementPair pair)
        {
            if (pair == null || pair.CuttingElement == null || string.IsNullOrWhiteSpace(pair.CuttingElement.LinkedDocInstancesGUID))
                return null;
            DocumentInfo info = allDocumentsInfo.FirstOrDefault(x => x.instance != null && x.instance.UniqueId == pair.CuttingElement.LinkedDocInstancesGUID);
            return info != null ? info.instance : null;
        }

        /// <summary>
        /// Attaches the opening, the cutting element and the host found in the documents to each
        /// pair (and to their sub-pairs).
        /// </summary>
        public void CollectElementsForOpeningElementPairs(List<ElementPair> pairs)
        {
            if (pairs == null)
                return;
            foreach (ElementPair pair in pairs)
            {
                if (pair == null)
                    continue;
                pair.oElement = GetOpening(pair);
                if (pair.CuttingElement != null)
                    pair.CuttingElement.oElement = GetPipe(pair);
                if (pair.HostElement != null)
                    pair.HostElement.oElement = GetHost(pair);
                if (pair.SubElementPairs != null && pair.SubElementPairs.Count > 0)
                    CollectElementsForOpeningElementPairs(pair.SubElementPairs);
            }
        }

        /// <summary>
        /// As CollectElementsForOpeningElementPairs; the cutting element must be a window or door.
        /// </summary>
        public void CollectElementsForStructuralOpeningElementPairs(List<ElementPair> pairs)
        {
            if (pairs == null)
                return;
            foreach (ElementPair pair in pairs)
            {
                if (pair == null)
                    continue;
                pair.oElement = GetOpening(pair);
                if (pair.CuttingElement != null)
                    pair.CuttingElement.oElement = GetWindowDoor(pair);
                if (pair.HostElement != null)
                    pair.HostElement.oElement = GetHost(pair);
            }
        }

        /// <summary>
        /// Elements of every document that carry an IFC GUID (imported IFC elements).
        /// </summary>
        public List<Element> GetIfcElements()
        {
            List<Element> result = new List<Element>();
            foreach (Document doc in AllDocuments)
            {
                if (doc == null)
                    continue;
                foreach (Element el in new FilteredElementCollector(doc).WhereElementIsNotElementType())
                {
                    if (!string.IsNullOrEmpty(ParameterUtils.GetParameterValueString(el, BuiltInParameter.IFC_GUID)))
                        result.Add(el);
                }
            }
            return result;
        }

        /// <summary>
        /// The windows and doors of every document that are not nested in another family, each with
        /// the document (and link instance) it comes from.
        /// </summary>
        public static List<ElementAndDocumentInformation> GetAllProjectNotNestedWindowsAndDoors(List<DocumentInfo> documentsInfo)
        {
            List<ElementAndDocumentInformation> result = new List<ElementAndDocumentInformation>();
            if (documentsInfo == null)
                return result;
            foreach (DocumentInfo info in documentsInfo)
            {
                if (info == null || info.document == null)
                    continue;
                foreach (Element el in new FilteredElementCollector(info.document).OfClass(typeof(FamilyInstance)))
                {
                    FamilyInstance fi = el as FamilyInstance;
                    if (fi != null && fi.SuperComponent == null && ElementPair.IsWindowDoor(fi))
                        result.Add(new ElementAndDocumentInformation(fi, info));
                }
            }
            return result;
        }

        /// <summary>
        /// Outer diameter of a round cutting element (pipe, round duct, conduit); null for others.
        /// </summary>
        public static double? GetPipeOuterDiameter(Element element)
        {
            if (element == null)
                return null;
            double? d = ParameterUtils.GetParameterValue(element, BuiltInParameter.RBS_PIPE_OUTER_DIAMETER) as double?;
            if (!d.HasValue)
                d = ParameterUtils.GetParameterValue(element, BuiltInParameter.RBS_CURVE_DIAMETER_PARAM) as double?;
            if (!d.HasValue)
                d = ParameterUtils.GetParameterValue(element, BuiltInParameter.RBS_CONDUIT_OUTER_DIAM_PARAM) as double?;
            return d;
        }

        /// <summary>
        /// Inner diameter of a round cutting element; a round duct has no wall, so its inner
        /// diameter is its diameter.
        /// </summary>
        public static double? GetPipeInnerDiameter(Element element)
        {
            if (element == null)
                return null;
            double? d = ParameterUtils.GetParameterValue(element, BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM) as double?;
            if (!d.HasValue)
                d = ParameterUtils.GetParameterValue(element, BuiltInParameter.RBS_CURVE_DIAMETER_PARAM) as double?;
            if (!d.HasValue)
                d = ParameterUtils.GetParameterValue(element, BuiltInParameter.RBS_CONDUIT_INNER_DIAM_PARAM) as double?;
            return d;
        }

        /// <summary>
        /// The opening family type for a shape: the instances of a round opening have the diameter
        /// parameter (D), those of a rectangular one the width (b) and height (h) parameters, which
        /// the insertion sets. A type shows its instance parameters on an instance: one is placed in a
        /// sub-transaction of the open transaction for the look, and rolled back.
        /// </summary>
        public static FamilySymbol GetOpeningSymbolByOpeningShape(Document doc, OpeningShape shape)
        {
            foreach (Element el in new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)))
            {
                FamilySymbol fs = el as FamilySymbol;
                if (fs == null || fs.Category == null || !GlobalParametersOpenings.openingCategories.Contains(fs.Category.Id.IntegerValue))
                    continue;
                using (var probe = new SubTransaction(doc))
                {
                    probe.Start();
                    try
                    {
                        FamilyInstance instance = doc.Create.NewFamilyInstance(XYZ.Zero, fs, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        bool round = instance.LookupParameter(GlobalParametersOpenings.D_ParameterName) != null;
                        bool rectangular = instance.LookupParameter(GlobalParametersOpenings.b_ParameterName) != null && instance.LookupParameter(GlobalParametersOpenings.h_ParameterName) != null;
                        if ((shape == OpeningShape.Round && round) || (shape == OpeningShape.Rectangle && rectangular))
                            return fs;
                    }
                    catch { }
                    finally
                    {
                        probe.RollBack();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Categories of the elements that cut (ducts, pipes, trays, conduits) and of the elements
        /// they cut (walls, floors, roofs, ceilings, foundations, framing, columns).
        /// </summary>
        public HashSet<int> CuttingCategories => GlobalParametersOpenings.predefinedCategoriesCutting;
        public HashSet<int> HostCategories => GlobalParametersOpenings.PredefinedHostCategoriesToCut();

        public bool IsValidCuttingElement(Element element)
        {
            return element != null && element.Category != null && CuttingCategories.Contains(element.Category.Id.IntegerValue);
        }

        public bool IsValidHost(Element element)
        {
            return element != null && element.Category != null && HostCategories.Contains(element.Category.Id.IntegerValue);
        }

        /// <summary>
        /// The tracked document with this title (as a clash report names it, with or without the
        /// file extension); the project document when none has it.
        /// </summary>
        public Document GetDocumentByTitleOrDefault(string title)
        {
            if (!string.IsNullOrWhiteSpace(title))
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(title.Trim());
                foreach (Document doc in AllDocuments)
                {
                    if (doc != null && (doc.Title == title.Trim() || System.IO.Path.GetFileNameWithoutExtension(doc.Title) == name))
                        return doc;
                }
            }
            return currentProjectDocument;
        }

        /// <summary>
        /// The cutting element with this id in its own document, else in any tracked document.
        /// </summary>
        public Element GetPipeFromPipeDocumentOrFallback(ElementId id, Document pipeDocument)
        {
            return GetFromDocumentOrFallback(id, pipeDocument, IsValidCuttingElement);
        }

        public Element GetHostFromHostDocumentOrFallback(ElementId id, Document hostDocument)
        {
            return GetFromDocumentOrFallback(id, hostDocument, IsValidHost);
        }

        private Element GetFromDocumentOrFallback(ElementId id, Document document, System.Func<Element, bool> isValid)
        {
            if (id == null)
                return null;
            Element element = document != null ? CollectorUtils.GetElement(document, id) : null;
            if (element != null && isValid(element))
                return element;
            foreach (Document doc in AllDocuments)
            {
                element = doc != null ? CollectorUtils.GetElement(doc, id) : null;
                if (element != null && isValid(element))
                    return element;
            }
            return null;
        }

        public Element GetElement(int id)
        {
            // Looks the id up across all tracked documents, so the same integer id may match an
            // element in more than one of them.
            return CollectorUtils.GetElement(AllDocuments, id);
        }

        /// <summary>
        /// Treats an element as linked when its document path differs from the project path; any
        /// exception, or a null element, gives false.
        /// </summary>
        public bool IsElementLinked(Element element)
        {
            try
            {
                if (element != null && (element.Document != null && element.Document.PathName != this.CurrentProjectDocument.PathName))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }
    }
}
