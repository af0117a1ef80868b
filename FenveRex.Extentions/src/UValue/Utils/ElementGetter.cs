/*
 * Collects Revit elements from every document that DocumentUtils returns for the active document.
 * It either fills instance state with elements and their categories, or returns a list of distinct
 * category, family and type names. Ceilings, structural foundations and walls are kept only when
 * CheckForValidType accepts them; every other category passes unchecked. An exception aborts at
 * most the current document or element, and the rest continue. Use an instance by calling
 * GetAllCategoriesAndElements and then reading ModelCategories and ModelElements; before the first
 * call both properties are null.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.UValue.Utils
{
    public class ElementGetter
    {
        private UIApplication _uiApp;
        /// <summary>
        /// True collects element instances; false collects element types. Either way, only elements
        /// that do not depend on a view are collected.
        /// </summary>
        private bool _fromModelData;
        /// <summary>
        /// Keyed by category name. When several documents share a category name, the first Category
        /// object seen is the one kept.
        /// </summary>
        private Dictionary<string, Category> _categories;
        /// <summary>
        /// Holds every accepted element, one entry per element even when its category repeats, so
        /// it can be much longer than the category map.
        /// </summary>
        private List<Element> _elements;

        public Dictionary<string, Category> ModelCategories
        {
            get { return _categories; }
        }

        public List<Element> ModelElements
        {
            get { return _elements; }
        }

        public ElementGetter(UIApplication uiApp, bool fromModelData)
        {
            this._uiApp = uiApp;
            this._fromModelData = fromModelData;
        }

        /// <summary>
        /// Passing -1 means no category filter. Any other value becomes an ElementId filter; for
        /// example, (int)BuiltInCategory.OST_Walls collects only walls. Each call discards the
        /// previous results.
        /// </summary>
        public void GetAllCategoriesAndElements(int categotyID = -1)
        {
            List<Document> docs = DocumentUtils.GetAllDocuments(this._uiApp.ActiveUIDocument.Document);
            // New collections on each call keep results from piling up across calls.
            this._categories = new Dictionary<string, Category>();
            this._elements = new List<Element>();

            if (docs != null && docs.Count > 0)
            {
                foreach (Document doc in docs)
                {
                    // An exception ends work on this document only. Elements already added from it
                    // stay in the results, and the loop moves on to the next document.
                    try
                    {
                        if (null == doc) continue;

                        FilteredElementCollector col = new FilteredElementCollector(doc);
                        if (categotyID != -1) col.OfCategoryId(new ElementId(categotyID));

                        IList<Element> elements = null;
                        if (this._fromModelData)
                        {
                            elements =
                                col.WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();
                        }
                        else
                        {
                            elements =
                               col.WhereElementIsElementType().WhereElementIsViewIndependent().ToElements();
                        }

                        foreach (Element e in elements)
                        {
                            
                            if (null == e) continue; 

                            if (e.Category != null)
                            {
                                    var ok = true;

                                    // Only these three categories need the type check. For any
                                    // other category ok stays true.
                                    if (e.Category.Id.IntegerValue == 
                                        (int)BuiltInCategory.OST_Ceilings ||
                                        e.Category.Id.IntegerValue ==
                                        (int)BuiltInCategory.OST_StructuralFoundation ||
                                        e.Category.Id.IntegerValue ==
                                        (int)BuiltInCategory.OST_Walls)
                                    {
                                        ok = CheckForValidType(e, ok);
                                    }

                                    if (ok)
                                    {
                                        // Only the first category with a given name is stored, so
                                        // duplicates across documents do not throw.
                                        if (!this._categories.ContainsKey(e.Category.Name))
                                        {
                                            this._categories.Add(e.Category.Name, e.Category);
                                        }

                                        this._elements.Add(e);
                                    }
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Always collects instances, not types, from all documents. It returns one row for each
        /// distinct category, family and type name triple, built fresh on each call. An exception
        /// while collecting a document skips the rest of that document. An exception on one element
        /// skips only that element.
        /// </summary>
        public static List<ElementCategoryFamilyType> GetAllModelCategoriesFamiliesAndTypes(UIApplication uiApp)
        {
            List<Document> docs = DocumentUtils.GetAllDocuments(uiApp.ActiveUIDocument.Document);
            List<ElementCategoryFamilyType> res = new List<ElementCategoryFamilyType>();

            if (docs != null && docs.Count > 0)
            {
                foreach (Document doc in docs)
                {
                    if (doc != null)
                    {
                        FilteredElementCollector col = new FilteredElementCollector(doc);

                        IList<Element> elements = null;

                        try
                        {
                            elements = col.WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();
                            if (elements != null && elements.Count > 0)
                            {
                                foreach (Element e in elements)
                                {
                                    if (e != null && e.Category != null)
                                    {
                                        bool ok = true;

                                        // Applies the same filter as GetAllCategoriesAndElements
                                        // for ceilings, structural foundations and walls.
                                        if (e.Category.Id.IntegerValue ==
                                        (int)BuiltInCategory.OST_Ceilings ||
                                        e.Category.Id.IntegerValue ==
                                        (int)BuiltInCategory.OST_StructuralFoundation ||
                                        e.Category.Id.IntegerValue ==
                                        (int)BuiltInCategory.OST_Walls)
                                        {
                                            ok = CheckForValidType(e, ok);
                                        }

                                        if (ok)
                                        {
                                            try
                                            {
                                                string categoryName = e.Category.Name;
                                                string familyName = string.Empty;
                                                string typeName = string.Empty;
                                                string typeParameter = string.Empty;
                                                Space space = null;

                                                // Fills the family and type names through ref
                                                // parameters. typeParameter and space are filled but
                                                // not used afterwards.
                                                ElementInfoUtils.GetFamilyAndTypeInfo(
                                                    e,
                                                    ref familyName,
                                                    ref typeName,
                                                    ref typeParameter,
                                                    ref space);

                                                bool newRow = true;

                                                if (res != null)
                                                {
                                                    try
                                                    {
                                                        // Uses a linear scan over the rows kept so far, so
                                                        // cost grows with the square of the distinct rows.
                                                        // The compare ignores case: "Walls / Basic Wall /
                                                        // Generic" and "walls / basic wall / generic" count
                                                        // as one row.
                                                        foreach (ElementCategoryFamilyType eCFT in res)
                                                        {
                                                            if (eCFT.elementCategory.ToLower().Equals(
                                                                categoryName.ToLower()) &&
                                                                eCFT.familyType.ToLower().Equals(
                                                                typeName.ToLower())
                                                                && eCFT.familyName.ToLower().Equals(
                                                                familyName.ToLower()))
                                                            {
                                                                newRow = false;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        // An exception during the scan is treated as a
                                                        // duplicate, so the element adds no row.
                                                        newRow = false;
                                                    }
                                                }
                                                else
                                                {
                                                    newRow = false;
                                                }

                                                if (newRow)
                                                {
                                                    res.Add(new ElementCategoryFamilyType(
                                                        categoryName,
                                                        familyName,
                                                        typeName
                                                        ));
                                                }
                                            }
                                            catch
                                            { }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Returns the incoming ok for categories other than the three below. The ceiling and wall
        /// branches can only turn ok false. The foundation branch sets it from IsFoundationSlab
        /// alone, ignoring the input. Any exception returns false.
        /// </summary>
        public static bool CheckForValidType(Element element, bool ok)
        {
            try
            {
                // A type id whose integer value is -1 is the invalid id, meaning the element has
                // no separate type. The branches below then read the element itself as the type.
                ElementId eIDType = element.GetTypeId();
                Element type = CollectorUtils.GetElement(element.Document, eIDType);

                if (element.Category.Id.IntegerValue ==
                    (int)BuiltInCategory.OST_Ceilings)
                {
                    // If no type element comes back, the element itself is tested. This covers
                    // ceiling types gathered when collecting element types.
                    if (null == type)
                    {
                        type = element;
                    }

                    // A ceiling is accepted only if its type is a HostObjAttributes that has a
                    // compound structure.
                    if (type is HostObjAttributes)
                    {
                        HostObjAttributes hType = type as HostObjAttributes;
                        CompoundStructure hTypeCS = hType.GetCompoundStructure();
                        if (null == hTypeCS)
                        {
                            ok = false;
                        }
                    }
                    else
                    {
                        ok = false;
                    }
                }
                else if (element.Category.Id.IntegerValue ==
                    (int)BuiltInCategory.OST_StructuralFoundation)
                {
                    FloorType fType = null;

                    // For an instance, the floor type comes from the element cast to Floor. For an
                    // element with no type id, the element is cast to FloorType. Either way, a
                    // failed cast leaves fType null and the result is false.
                    if (eIDType.IntegerValue != -1)
                    {
                        Floor f = element as Floor;
                        if (null != f &&
                            f.FloorType != null)
                        {
                            fType = f.FloorType;
                        }
                    }
                    else
                    {
                        fType = element as FloorType;
                    }
                    // For example, a foundation slab type gives true even when false was passed
                    // in.
                    if (fType != null && fType.IsFoundationSlab)
                    {
                        ok = true;
                    }
                    else
                    {
                        ok = false;
                    }
                }
                else if (element.Category.Id.IntegerValue ==
                    (int)BuiltInCategory.OST_Walls)
                {
                    WallType tType = null;

                    // An instance that is not a Wall, or has no WallType, is rejected. A
                    // type-level element is cast to WallType.
                    if (eIDType.IntegerValue != -1)
                    {
                        Wall w = element as Wall;
                        if (null != w &&
                            w.WallType != null)
                        {
                            tType = w.WallType;
                        }
                        else
                        {
                            ok = false;
                        }
                    }
                    else
                    {
                        tType = element as WallType;
                    }

                    // Only basic walls pass. A curtain or stacked wall type gives false; for
                    // example, a curtain wall instance is rejected here.
                    if (tType == null ||
                        tType.Kind != WallKind.Basic)
                    {
                        ok = false;
                    }
                }
            }
            catch
            {
                return false;
            }
            return ok;
        }
    }
}
