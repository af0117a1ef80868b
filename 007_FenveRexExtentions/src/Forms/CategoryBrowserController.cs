using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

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

        /// <summary>The picked elements take the type chosen in the browser.</summary>
        void ReplaceType(string transactionName)
        {
            Document doc = _uiApp.ActiveUIDocument.Document;
            if (SelectedTypeIds.Count == 0)
                return;
            ElementType newType = doc.GetElement(SelectedTypeIds[0]) as ElementType;
            if (newType == null)
                return;
            using (Transaction t = new Transaction(doc, transactionName))
            {
                t.Start();
                foreach (int id in _elementIds)
                {
                    Element el = doc.GetElement(new ElementId(id));
                    if (el == null)
                        continue;
                    ElementType oldType = doc.GetElement(el.GetTypeId()) as ElementType;
                    el.ChangeTypeId(newType.Id);
                    if (_keepOldDimensions && oldType != null)
                    {
                        Parameter w = oldType.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM);
                        if (w != null)
                            KeepDimensions(doc, el, w.AsDouble(), oldType.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM));
                    }
                }
                t.Commit();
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
            ElementType copy = type.Duplicate(type.Name + " " + Math.Round(width * 304.8) + (height == null ? "" : "x" + Math.Round(height.AsDouble() * 304.8)));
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

        void CloseParent()
        {
            if (_parentForm != null && !_parentForm.IsDisposed)
                _parentForm.DialogResult = DialogResult.OK;
        }
    }
}
