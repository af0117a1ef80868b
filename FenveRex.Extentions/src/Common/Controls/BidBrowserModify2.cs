/*
 * Supports a browser control that links clash-check results to rooms or spaces and shows them as
 * trees. Look-up helpers find a data row, or a spatial element, from the ElementRelations and
 * AdditionalInfo tables or from an element id. A checkbox switches between two space → category →
 * element groupings, and its state is kept per component name in a static dictionary shared by all
 * instances. Both groupings are built from ElementsDictionary, which maps each element to its
 * related elements, and both are handed to CreateTree. The direct grouping keeps each element with
 * its related list under its own space; the inverted one lists each related element with the
 * elements that point to it. A flat element → related-element tree can also be built straight into
 * treeView, recording each node's data row in _treeRows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using System.Drawing;

using Autodesk.Revit.DB.Mechanical;

using NordeMex.ElementUtils;
using System.Data;
using Autodesk.Revit.UI;
using Ac.Mui;
using NordeMex.Utilities;
using NordeMex.ElementExtentions;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using NordeMex.Geometry;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Events;
using System.Drawing.Drawing2D;
using Ac.Gui;
using NordeMex.MepUtils;
using System.Linq;
using NordeMex.DebugUtilities;
using TreeNode = System.Windows.Forms.TreeNode;
using NordeMex.GlobalConstants;
namespace FenveRex.Extentions.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        #region FM ADAPTION

        /// <summary>
        /// Returns the first row of dt whose UNIQUE_ID column equals UniqueId by ordinal
        /// comparison, or null when none matches. The cell is cast to string, so a DBNull or
        /// non-string cell throws. That exception is caught and also yields null, so a missing row
        /// and a failed scan look the same to the caller.
        /// </summary>
        public DataRow GetRowByUNIQUEID(string UniqueId, ref DataTable dt)
        {
            DataRow resRow = null;
            try
            {

                // The query is deferred and only runs in the foreach below, which is why cast
                // errors surface inside the try.
                var rows = from r in dt.AsEnumerable()
                           where (string)r[GlobalConstantsBid.ColumnName_UNIQUE_ID] == UniqueId
                           select r;

                if (rows != null )
                {
                    // Only the first match is taken, and the enumeration stops there; later rows
                    // with the same id are ignored.
                    foreach( DataRow r in rows )
                    {
                        resRow = r;
                        break;
                    }
                }  

                return resRow;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves an element unique id to its room or space in two table steps. First it finds
        /// the relation row where uid appears as ElementID or JoinsToElementID. Then it uses that
        /// row's ElementID to find the AdditionalInfo row with the same UNIQUE_ID and reads its
        /// SpatialElementId. Returns null when either lookup finds nothing, when the id does not
        /// name a SpatialElement in the active document, or on any exception.
        /// </summary>
        public SpatialElement GetSpatialElementFromReletions(string uid)
        {
            try
            {
                // Single quotes are doubled because DataTable.Select parses the string as a filter
                // expression; for example, abc'd becomes abc''d inside the quoted literal. A null
                // uid becomes the empty string.
                string filterUid = (uid ?? string.Empty).Replace("'", "''");
                string selection = "[ElementID] = '" + filterUid + "'";

                // suche als Element ID 1
                DataRow[] foundRows = this.ElementRelations.Select(selection);

                // The ElementID column is tried first, so when uid occurs in both columns the
                // ElementID match wins.
                if (foundRows == null || (foundRows != null && foundRows.Count() == 0))
                {
                    // suche als Element ID 2
                    selection = "[JoinsToElementID] = '" + filterUid + "'";
                    foundRows = this.ElementRelations.Select(selection);
                }

                if (foundRows == null || (foundRows != null && foundRows.Count() == 0))
                    return null;


                // Even when the match came from JoinsToElementID, the row's ElementID is used for
                // the next lookup, and only the first relation row counts.
                selection = "[" + GlobalConstantsBid.ColumnName_UNIQUE_ID + "] = '" + foundRows[0][GlobalConstantsBid.ColumnName_ElementID] + "'";
                DataRow[] foundAdditionalInfoRows = this.AdditionalInfo.Select(selection);

                if (foundAdditionalInfoRows == null || (foundAdditionalInfoRows != null && foundAdditionalInfoRows.Count() == 0))
                    return null;

                // The unboxing cast needs SpatialElementId to hold an int; any other type throws
                // and ends in the catch. The as-cast turns a non-spatial element into null.
                SpatialElement sel = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document,
                    (int)foundAdditionalInfoRows[0]["SpatialElementId"]) as SpatialElement;

                return sel;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up spatialId in the active document of _uiApp. Returns null when the element is
        /// not a SpatialElement or the lookup throws.
        /// </summary>
        public SpatialElement GetSpatialElement(int spatialId)
        {
            try
            {
                SpatialElement sel = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document,
                     spatialId) as SpatialElement;

                return sel;
            }
            catch
            {
                return null;
            }
        }
        #endregion


        #region checkBoxGropingTreeByElement

        /// <summary>
        /// Exposes the checkbox made by CreateSwitchForInterferenceCheckTreeManagement. Assigning
        /// another box here does not attach the CheckedChanged handler to it.
        /// </summary>
        public CheckBox CheckBoxInverseTreeDependence
        {
            get
            {
                return _checkBoxInverseTreeDependence;
            }
            set
            {
                _checkBoxInverseTreeDependence = value;
            }
        }
        /// <summary>
        /// Lazily created static map from component name to the last stored checkbox state. Because
        /// it is static, it outlives each control instance, so a new control for the same component
        /// starts from the saved state.
        /// </summary>
        public static Dictionary<string, bool> SelectedClashDepenedence
        {
            get
            {
                if (_selectedClashDepenedence == null)
                {
                    _selectedClashDepenedence = new Dictionary<string, bool>();
                }
                return _selectedClashDepenedence;
            }
        }

        /// <summary>
        /// Returns the saved state for the current component name. It defaults to true when nothing
        /// is stored yet or the lookup throws, so the first display uses the inverted grouping.
        /// </summary>
        public bool GetClashDepenedenceSessionValue()
        {
            try
            {
                string sessionString = ConfigAppDomain.GetComponentName();
                if (SelectedClashDepenedence.ContainsKey(sessionString))
                {
                    return SelectedClashDepenedence[sessionString];
                }
            }
            catch
            {
            }
            return true;

        }

        /// <summary>
        /// Stores the checkbox state under the current component name, overwriting any earlier
        /// value. It must run after the checkbox exists; otherwise the null access is swallowed and
        /// nothing is saved.
        /// </summary>
        public void SetClashDepenedenceSessionValue()
        {
            try
            {
                string sessionString = ConfigAppDomain.GetComponentName();
                if (SelectedClashDepenedence.ContainsKey(sessionString))
                {
                    SelectedClashDepenedence[sessionString] = _checkBoxInverseTreeDependence.Checked;
                }
                else
                {
                    SelectedClashDepenedence.Add(sessionString, _checkBoxInverseTreeDependence.Checked);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates the grouping checkbox and adds it to tableLayoutPanelGrouping. A second call
        /// adds another box, and the property then refers only to the newest one.
        /// </summary>
        public void CreateSwitchForInterferenceCheckTreeManagement()
        {
            try
            {
                _checkBoxInverseTreeDependence = new CheckBox();
                _checkBoxInverseTreeDependence.Name = "checkBoxInverseTreeDependence";
                _checkBoxInverseTreeDependence.Text = Localization.GetString(
                    "checkBoxClashDepenedence");

                // The restored state is set before the handler is attached, so restoring it does
                // not trigger a tree rebuild.
                _checkBoxInverseTreeDependence.Checked = GetClashDepenedenceSessionValue();

                _checkBoxInverseTreeDependence.AutoSize = true;
                _checkBoxInverseTreeDependence.CheckedChanged += checkBoxInverseTreeDependence_CheckedChanged;
                tableLayoutPanelGrouping.AutoSize = true;
                tableLayoutPanelGrouping.Controls.Add(_checkBoxInverseTreeDependence);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the tree on each toggle: checked selects the inverted grouping, unchecked the
        /// direct one. The state is not saved here; it persists only when
        /// SetClashDepenedenceSessionValue is called.
        /// </summary>
        private void checkBoxInverseTreeDependence_CheckedChanged(
          Object sender, EventArgs e)
        {
            if (_checkBoxInverseTreeDependence != null)
            {
                if (_checkBoxInverseTreeDependence.Checked)
                {
                    // Show group with per category elements

                    CreateTreeByDocumentCategoryClashElementElement();

                }
                else
                {
                    // Show group with per category space and elements
                    CreateTreeByDocumentCategoryElementDependence();
                }
            }
        }


        /// <summary>
        /// Hands the inverted grouping to CreateTree. When the grouping is null or empty, the
        /// current tree is left unchanged.
        /// </summary>
        private void CreateTreeByDocumentCategoryClashElementElement()
        {
            Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> SpaceCat2Elem2ElemLinks =
                FillElementsDictionaryWithSpatialeCategoryClashDependence();

            if (SpaceCat2Elem2ElemLinks != null && SpaceCat2Elem2ElemLinks.Count > 0)
            {
                CreateTree(SpaceCat2Elem2ElemLinks);
            }
        }
        //create all related elements for one element
        private Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> FillElementsDictionaryWithSpatialeCategoryClashDependence()
        {
            Dictionary<int, Element> idElementDict = new Dictionary<int, Element>();
            // Each element is stored once under its integer id; the first instance seen for an id
            // is kept.
            foreach (KeyValuePair<Element, List<Element>> pair in ElementsDictionary)
            {
                try
                {
                    if (pair.Key.Id != null && pair.Value != null && pair.Value.Count > 0)
                    {
                        if (!idElementDict.ContainsKey(pair.Key.Id.IntegerValue))
                        {
                            idElementDict.Add(pair.Key.Id.IntegerValue, pair.Key);
                        }
                        foreach (Element e in pair.Value)
                        {
                            try
                            {
                                if (!idElementDict.ContainsKey(e.Id.IntegerValue))
                                {
                                    idElementDict.Add(e.Id.IntegerValue, e);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }
            }


            //new dict with spaceElement containing elements and depending elemnts
            Dictionary<int, Dictionary<int, List<int>>> spaceElementElements = new Dictionary<int, Dictionary<int, List<int>>>();
            foreach (KeyValuePair<Element, List<Element>> pair in ElementsDictionary)
            {
                try
                {
                    if (pair.Key.Id != null && pair.Value != null && pair.Value.Count > 0)
                    {
                        // The space comes from the element itself unless elementSpaceDictionary
                        // holds an id for it. That entry then overrides it: a non-spatial result
                        // gives null, and if resolving throws, the element's own space stays.
                        SpatialElement tmspaceElement = ElementInfoCS.GetSpatialElement(pair.Key, false);
                        if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(pair.Key.Id.IntegerValue))
                        {
                            try
                            {
                                tmspaceElement = CollectorUtils.GetElement(pair.Key.Document, elementSpaceDictionary[pair.Key.Id.IntegerValue]) as SpatialElement;
                            }
                            catch
                            {
                            }
                        }
                        // Unlike the direct grouping, no emptySpatialElementId bucket is used
                        // here; the entry is skipped.
                        if (tmspaceElement != null)
                        {
                            int spaceElementId = tmspaceElement.Id.IntegerValue;
                            foreach (Element elem in pair.Value)
                            {
                                try
                                {
                                    if (!spaceElementElements.ContainsKey(spaceElementId))
                                    {
                                        spaceElementElements.Add(spaceElementId, new Dictionary<int, List<int>>());
                                    }

                                    if (!spaceElementElements[spaceElementId].ContainsKey(elem.Id.IntegerValue))
                                    {
                                        // Keyed by the related element, with a list of the key
                                        // elements that point to it, which inverts
                                        // ElementsDictionary per space.
                                        spaceElementElements[spaceElementId].Add(elem.Id.IntegerValue, new List<int> { pair.Key.Id.IntegerValue });

                                    }
                                    else
                                    {
                                        spaceElementElements[spaceElementId][elem.Id.IntegerValue].Add(pair.Key.Id.IntegerValue);
                                    }
                                }
                                catch
                                {
                                }
                            }


                        }
                    }
                }
                catch
                {

                }
            }

            if (spaceElementElements != null)
            {
                if (spaceElementElements.Count > 0)
                {
                    Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> SpaceCat2ElemElem =
                        FillElementsDictionaryWithSpatialeCategoryDependence(spaceElementElements, idElementDict);
                    return SpaceCat2ElemElem;
                }
            }


            return null;
        }

        /// <summary>
        /// Turns the id-based map into Element objects, grouped by space id and then by the
        /// category id of each inner key element, using idElementDict. An id missing from the
        /// lookup, or an element without a category, throws; the catch then drops only that one
        /// entry. Returns an empty dictionary, not null, when the input is empty.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> FillElementsDictionaryWithSpatialeCategoryDependence(
            Dictionary<int, Dictionary<int, List<int>>> spaceElementElements, Dictionary<int, Element> idElementDict)
        {
            Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> SpaceCat2ElemveConn =
                new Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>>();

            if (spaceElementElements != null && spaceElementElements.Count > 0 && idElementDict != null && idElementDict.Count > 0)
            {
                foreach (KeyValuePair<int, Dictionary<int, List<int>>> pair in spaceElementElements)
                {
                    try
                    {
                        if (pair.Value != null && pair.Value.Count > 0)
                        {
                            int SpaceId = pair.Key;
                            if (!SpaceCat2ElemveConn.ContainsKey(SpaceId))
                            {
                                SpaceCat2ElemveConn.Add(SpaceId,
                                    new Dictionary<int, Dictionary<Element, List<Element>>>());
                            }


                            foreach (KeyValuePair<int, List<int>> keyValuePair in pair.Value)
                            {
                                try
                                {
                                    if (keyValuePair.Value != null && keyValuePair.Value.Count > 0)
                                    {
                                        // The category is taken from the inner key element, so in
                                        // the inverted tree the related elements are what get
                                        // sorted into categories.
                                        int catId = idElementDict[keyValuePair.Key].Category.Id.IntegerValue;
                                        if (!SpaceCat2ElemveConn[SpaceId].ContainsKey(catId))
                                        {
                                            SpaceCat2ElemveConn[SpaceId].Add(catId,
                                              new Dictionary<Element, List<Element>>());
                                        }


                                        List<Element> releatedElements = new List<Element>();

                                        foreach (int releatedId in keyValuePair.Value)
                                        {
                                            releatedElements.Add(idElementDict[releatedId]);
                                        }

                                        //add elem only one times
                                        if (!SpaceCat2ElemveConn[SpaceId][catId].ContainsKey(idElementDict[keyValuePair.Key]))
                                        {
                                            SpaceCat2ElemveConn[SpaceId][catId].Add(idElementDict[keyValuePair.Key], releatedElements);
                                        }
                                        else
                                        {
                                            SpaceCat2ElemveConn[SpaceId][catId][idElementDict[keyValuePair.Key]].AddRange(releatedElements);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }

                        }
                    }
                    catch
                    {
                    }
                }

            }
            return SpaceCat2ElemveConn;
        }



        /// <summary>
        /// Hands the direct grouping to CreateTree, leaving the tree unchanged when nothing could
        /// be grouped.
        /// </summary>
        private void CreateTreeByDocumentCategoryElementDependence()
        {
            Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> SpaceCat2Elem2LinkCon =
                FillElementsDictionaryWithSpatialeCategoryDependence(ElementsDictionary);

            if (SpaceCat2Elem2LinkCon != null && SpaceCat2Elem2LinkCon.Count > 0)
            {
                CreateTree(SpaceCat2Elem2LinkCon);
            }
        }
        /// <summary>
        /// Groups every ElementsDictionary entry, including those without related elements, by
        /// space id and then by the key element's category id. The stored value is the source's own
        /// list object. Elements without a space go under emptySpatialElementId, and keys without a
        /// category are skipped. Example: A in space 10, category 7, relating to B gives {10: {7:
        /// {A: [B]}}}.
        /// </summary>
        Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> FillElementsDictionaryWithSpatialeCategoryDependence(
          Dictionary<Element, List<Element>> elementsDictionary)
        {
            Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> SpaceCat2Elem2LinkCon =
                new Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>>();


            if (elementsDictionary != null && elementsDictionary.Count > 0)
            {
                foreach (KeyValuePair<Element, List<Element>> pair in elementsDictionary)
                {
                    try
                    {
                        if (pair.Key.Id != null && pair.Key.Category != null &&
                            pair.Key.Category.Id != null)
                        {
                            SpatialElement spaceElem = ElementInfoCS.GetSpatialElement(pair.Key, false);
                            int spaceId = emptySpatialElementId;
                            if (spaceElem != null)
                            {
                                spaceId = spaceElem.Id.IntegerValue;

                            }
                            if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(pair.Key.Id.IntegerValue))
                            {
                                try
                                {
                                    // elementSpaceDictionary overrides the element's own space,
                                    // the same precedence as in the inverted grouping. The stored
                                    // id is used as is, without checking that it names an element.
                                    spaceId = elementSpaceDictionary[pair.Key.Id.IntegerValue];
                                }
                                catch
                                {
                                }
                            }
                            int catId = pair.Key.Category.Id.IntegerValue;

                            if (!SpaceCat2Elem2LinkCon.ContainsKey(spaceId))
                            {
                                SpaceCat2Elem2LinkCon.Add(spaceId, new Dictionary<int, Dictionary<Element, List<Element>>>());
                            }


                            if (!SpaceCat2Elem2LinkCon[spaceId].ContainsKey(catId))
                            {
                                SpaceCat2Elem2LinkCon[spaceId].Add(catId, new Dictionary<Element, List<Element>>());
                            }

                            if (!SpaceCat2Elem2LinkCon[spaceId][catId].ContainsKey(pair.Key))
                            {
                                SpaceCat2Elem2LinkCon[spaceId][catId].Add(pair.Key, pair.Value);
                            }

                        }
                    }
                    catch
                    {
                    }
                }
            }


            return SpaceCat2Elem2LinkCon;
        }


        /// <summary>
        /// Builds a flat two-level tree directly in treeView. Each key element that has a data row
        /// gets a top node labelled with its category name and id, and each related element that
        /// also has a row becomes a child. Every node is mapped in _treeRows to its row. Nodes are
        /// appended; existing nodes are not cleared here.
        /// </summary>
        private void CreateTreeByElementDependence()
        {
            foreach (KeyValuePair<Element, List<Element>> treeElement in this.ElementsDictionary)
            {
                if (treeElement.Key != null && treeElement.Key.Id != null)
                {
                    DataRow row = this.GetDataRowByElementId(treeElement.Key.Id.IntegerValue);
                    if (row != null)
                    {
                        string famNam = string.Empty;
                        string symNam = string.Empty;
                        string catNam = string.Empty;
                        Autodesk.Revit.DB.Mechanical.Space spc = null;
                        ElementInfoUtils.GetFamilyAndTypeInfo(treeElement.Key, ref famNam, ref symNam, ref catNam, ref spc);


                        TreeNode node = this.treeView.Nodes.Add(catNam + ";  ID : " + treeElement.Key.Id.IntegerValue);
                        if (!_treeRows.ContainsKey(node))
                        {
                            _treeRows.Add(node, new List<DataRow>());
                        }
                        _treeRows[node].Add(row);


                        if (treeElement.Value != null && treeElement.Value.Count > 0)
                        {
                            // A top node with at least one related element turns red, even if no
                            // child is added because rows are missing or every related id equals
                            // the key.
                            node.ForeColor = System.Drawing.Color.Red;
                            foreach (Element clashElem in treeElement.Value)
                            {
                                // An element listed as related to itself is skipped, so it never
                                // appears as its own child.
                                if (clashElem != null && clashElem.Id != null && clashElem.Id.IntegerValue != treeElement.Key.Id.IntegerValue)
                                {
                                    DataRow clashRow = this.GetDataRowByElementId(clashElem.Id.IntegerValue);
                                    if (clashRow != null)
                                    {

                                        string famNamCl = string.Empty;
                                        string symNamCl = string.Empty;
                                        string catNamCl = string.Empty;
                                        Autodesk.Revit.DB.Mechanical.Space spcCl = null;
                                        ElementInfoUtils.GetFamilyAndTypeInfo(clashElem, ref famNamCl, ref symNamCl, ref catNamCl, ref spcCl
                                            );


                                        TreeNode clushnode = new TreeNode(catNamCl + ";  ID : " + clashElem.Id.IntegerValue);
                                        node.Nodes.Add(clushnode);
                                        if (!_treeRows.ContainsKey(clushnode))
                                        {
                                            _treeRows.Add(clushnode, new List<DataRow>());
                                        }
                                        _treeRows[clushnode].Add(clashRow);
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        #endregion
    }
}
