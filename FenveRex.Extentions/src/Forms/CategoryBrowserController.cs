using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// The category browser's controller: it follows the type chosen in the browser's list (the form registers
    /// itemSelected on the list's selection change) and keeps the naming of new types (ntn) that the browser's
    /// type-name configuration returns. The replace commands (the element browser's and the BID form's) initialize it
    /// with the picked elements and hand its replace members to the browser's OK button.
    /// </summary>
    public class CategoryBrowserController
    {
        public NewTypeNaming ntn;

        /// <summary>The types chosen in the browser's list (each item's Tag holds a type's id).</summary>
        public List<ElementId> SelectedTypeIds = new List<ElementId>();

        public void itemSelected(object sender, EventArgs e)
        {
            SelectedTypeIds.Clear();
            ListView lv = sender as ListView;
            if (lv == null)
                return;
            foreach (ListViewItem li in lv.SelectedItems)
            {
                if (li.Tag is ElementId)
                    SelectedTypeIds.Add((ElementId)li.Tag);
            }
        }

        /// <summary>The assembly type chosen in the assembly browser's list (CategoryBrowserFormAssemblyForm); the replaced
        /// windows are tied to it.</summary>
        public ElementId SelectedAssemblyId;

        public void SelectedAssemblyChanged(object sender, EventArgs e)
        {
            ListView lv = sender as ListView;
            if (lv != null && lv.SelectedItems.Count == 1 && lv.SelectedItems[0].Tag is ElementId)
                SelectedAssemblyId = (ElementId)lv.SelectedItems[0].Tag;
        }

        UIApplication _uiApp;
        ElementId _categoryId;
        List<int> _elementIds = new List<int>();
        Form _parentForm;
        bool _keepOldDimensions;

        /// <summary>Keeps the document, the browsed category and the picked elements whose type the OK button replaces.</summary>
        public void Initialize(UIApplication uiApp, ElementId categoryId, List<int> elementIds, Form parentForm)
        {
            _uiApp = uiApp;
            _categoryId = categoryId;
            _elementIds = elementIds ?? new List<int>();
            _parentForm = parentForm;
        }

        /// <summary>The browser's "keep old dimensions" check box: the new type takes the old type's width and height.</summary>
        public void cbKeepOldDimensionsCheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
                _keepOldDimensions = cb.Checked;
        }

        public void replaceWithSkylightCall(object sender, EventArgs e)
        {
            ReplaceType("Replace window");
        }

        public void replaceWithWindowCall(object sender, EventArgs e)
        {
            ReplaceType("Replace window");
        }

        public void replaceWithDoorCall(object sender, EventArgs e)
        {
            ReplaceType("Replace door");
        }

        /// <summary>Each picked curtain wall becomes a window of the chosen type, placed at the curtain wall's middle in
        /// the wall that holds it.</summary>
        public void replaceCurtainWallWithWindowCall(object sender, EventArgs e)
        {
            Document doc = _uiApp.ActiveUIDocument.Document;
            FamilySymbol symbol = SelectedTypeIds.Count > 0 ? doc.GetElement(SelectedTypeIds[0]) as FamilySymbol : null;
            if (symbol == null)
                return;
            using (Transaction t = new Transaction(doc, "Replace curtain wall"))
            {
                t.Start();
                foreach (int id in _elementIds)
                {
                    Wall curtain = doc.GetElement(new ElementId(id)) as Wall;
                    LocationCurve lc = curtain == null ? null : curtain.Location as LocationCurve;
                    if (lc == null)
                        continue;
                    XYZ middle = lc.Curve.Evaluate(0.5, true);
                    Wall host = null;
                    foreach (Element w in new FilteredElementCollector(doc).OfClass(typeof(Wall)))
                    {
                        LocationCurve wlc = w.Location as LocationCurve;
                        if (w.Id != curtain.Id && ((Wall)w).CurtainGrid == null && wlc != null && wlc.Curve.Distance(middle) < 1e-6)
                            host = (Wall)w;
                    }
                    if (host == null)
                        continue;
                    Level level = doc.GetElement(curtain.LevelId) as Level;
                    doc.Delete(curtain.Id);
                    FamilyInstance fi = doc.Create.NewFamilyInstance(middle, symbol, host, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    if (_keepOldDimensions)
                        KeepDimensions(doc, fi, lc.Curve.Length, curtain.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM));
                }
                t.Commit();
            }
            CloseParent();
        }

        /// <summary>The picked elements take the type chosen in the browser, inside the caller's transaction where one is
        /// open (ReplaceTypeCommand's), else in a transaction of its own.</summary>
        void ReplaceType(string transactionName)
        {
            Document doc = _uiApp.ActiveUIDocument.Document;
            if (SelectedTypeIds.Count == 0)
                return;
            ElementType newType = doc.GetElement(SelectedTypeIds[0]) as ElementType;
            if (newType == null)
                return;
            using (Transaction t = doc.IsModifiable ? null : new Transaction(doc, transactionName))
            {
                t?.Start();
                foreach (int id in _elementIds)
                {
                    Element el = doc.GetElement(new ElementId(id));
                    if (el == null)
                        continue;
                    ElementType oldType = doc.GetElement(el.GetTypeId()) as ElementType;
                    el.ChangeTypeId(newType.Id);
                    if (SelectedAssemblyId != null)
                        ParameterUtils.SetParameterValue(el, AssemblyParameterName(el), SelectedAssemblyId);
                    if (_keepOldDimensions && oldType != null)
                    {
                        Parameter w = oldType.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM);
                        if (w != null)
                            KeepDimensions(doc, el, w.AsDouble(), oldType.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM));
                    }
                }
                t?.Commit();
            }
            CloseParent();
        }

        /// <summary>Gives the element a copy of its type with the old width and height, unless its type already has them.</summary>
        static void KeepDimensions(Document doc, Element el, double width, Parameter height)
        {
            ElementType type = doc.GetElement(el.GetTypeId()) as ElementType;
            Parameter tw = type == null ? null : type.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM);
            Parameter th = type == null ? null : type.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM);
            if (tw == null || (Math.Abs(tw.AsDouble() - width) < 1e-9 && (height == null || th == null || Math.Abs(th.AsDouble() - height.AsDouble()) < 1e-9)))
                return;
            string name = type.Name + " " + Math.Round(width * 304.8) + (height == null ? "" : "x" + Math.Round(height.AsDouble() * 304.8));
            // Another element of the same old size takes the copy made for the first (a family's type names are unique).
            ElementType copy = (type as FamilySymbol)?.Family.Symbols.Cast<FamilySymbol>().FirstOrDefault(s => s.Name == name) ?? type.Duplicate(name);
            copy.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).Set(width);
            if (height != null && copy.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM) != null)
                copy.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).Set(height.AsDouble());
            el.ChangeTypeId(copy.Id);
        }

        /// <summary>
        /// Splits a type name around its width x height (e.g. "W200x400 B" gives "W" and " B"), so a new type's name
        /// keeps the old one's prefix and suffix; a name without dimensions is kept whole as the prefix.
        /// </summary>
        public static void GetPreAndPost(string name, out string pre, out string post)
        {
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(name ?? "", @"^(.*?)\d+(?:[.,]\d+)?\s*[xX]\s*\d+(?:[.,]\d+)?(.*)$");
            pre = m.Success ? m.Groups[1].Value : (name ?? "") + " ";
            post = m.Success ? m.Groups[2].Value : "";
        }

        /// <summary>The name of the parameter that ties a window or door (instance or type) to its assembly type.</summary>
        static string AssemblyParameterName(Element element)
        {
            return element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors
                ? DoorAssemblyName.AssemblyParameterName : WindowsAssemblyName.AssemblyParameterName;
        }

        static ElementId AssemblyParameterValue(Element element)
        {
            ElementId id = element == null ? null : ParameterUtils.GetParameterValue(element, AssemblyParameterName(element)) as ElementId;
            return id == null || id == ElementId.InvalidElementId ? null : id;
        }

        /// <summary>
        /// The assembly type of a window or door: read on the instance and on its type; where both are set they must
        /// agree, else (and where neither is set) null.
        /// </summary>
        public static ElementId GetAssemblyId(Element window)
        {
            FamilyInstance fi = window as FamilyInstance;
            ElementId fromInstance = fi != null ? AssemblyParameterValue(fi) : null;
            ElementId fromType = fi != null ? AssemblyParameterValue(fi.Symbol) : AssemblyParameterValue(window as FamilySymbol);
            if (fromInstance == null || fromType == null)
                return fromInstance ?? fromType;
            return fromInstance == fromType ? fromInstance : null;
        }

        /// <summary>Whether the assembly type's width or height cannot be changed (missing or read-only).</summary>
        public static bool IsWidthAndHeightReadOnlyNoMessageBox(ElementId assemblyId, Document doc)
        {
            Element assembly = doc.GetElement(assemblyId);
            Parameter width = assembly == null ? null : assembly.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
            Parameter height = assembly == null ? null : assembly.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
            return width == null || height == null || width.IsReadOnly || height.IsReadOnly;
        }

        /// <summary>
        /// The window (instance or type) takes the assembly type's width and height, inside the caller's transaction.
        /// An instance whose own size is zero keeps its size on its type, which then takes them.
        /// </summary>
        public static void replaceWindowByAssemblyDimensionOneNoTransaction(ElementId assemblyId, int windowId, Document doc)
        {
            Element assembly = doc.GetElement(assemblyId);
            Element window = doc.GetElement(new ElementId(windowId));
            if (assembly == null || window == null)
                return;
            object width = ParameterUtils.GetParameterValue(assembly, BuiltInParameter.WINDOW_WIDTH);
            object height = ParameterUtils.GetParameterValue(assembly, BuiltInParameter.WINDOW_HEIGHT);
            FamilyInstance fi = window as FamilyInstance;
            object ownWidth = ParameterUtils.GetParameterValue(window, BuiltInParameter.WINDOW_WIDTH);
            if (fi != null && (ownWidth == null || (double)ownWidth == 0))
                window = fi.Symbol;
            ParameterUtils.SetParameterValue(window, BuiltInParameter.WINDOW_WIDTH, width);
            ParameterUtils.SetParameterValue(window, BuiltInParameter.WINDOW_HEIGHT, height);
        }

        /// <summary>
        /// The first type of the family with this width and height (within 0.0001 ft); null if none, which the
        /// interactive callers (showMessage) tell the user.
        /// </summary>
        public static FamilySymbol FindFamilySymbolInFamily(Family family, double length, double height, Document doc, bool showMessage)
        {
            foreach (FamilySymbol fs in family.Symbols)
            {
                object w = ParameterUtils.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
                object h = ParameterUtils.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
                if (w is double && h is double && Math.Abs((double)w - length) <= 0.0001 && Math.Abs((double)h - height) <= 0.0001)
                    return fs;
            }
            if (showMessage)
                TaskDialog.Show(family.Name, Tallenex.Mui.Localization.GetString("messageNoFamilyTypeWithDimensions"));
            return null;
        }

        /// <summary>The text around a type name's width x height (the category browser's own splitting).</summary>
        public static void findUnitNameAddin(string name, ref string unitNameBefore, ref string unitNameBehind, ref string addinString)
        {
            CategoryBrowserControl1.findUnitNameAddin(name, ref unitNameBefore, ref unitNameBehind, ref addinString);
        }

        void CloseParent()
        {
            if (_parentForm != null && !_parentForm.IsDisposed)
                _parentForm.DialogResult = DialogResult.OK;
        }
    }
}
