/*
 * Rebuilds the browser's tree view from its element-relation rows. Each relation row is looked up
 * in the main data table, hung under grouping nodes built from the chosen fields, and then given
 * an opening node (or a "New Opening" node for virtual rows) plus one child per related row. All
 * shared state lives on bidBrowser: treeView, _dataTable, AdditionalInfo, ElementRelations and
 * _treeRows, the map from each node to the data rows it shows. UpdateTree drives the build through
 * NewMethod and CreateOpeningNode, while SetImages is a separate pass that marks grouping nodes
 * with an icon. bidBrowser must be assigned before UpdateTree is called.
 */
using FenveRex.Extentions.Common.Controls.Modify3.Classes;
using FenveRex.Extentions.Common.Controls.Modify3.Interfaces;
using FenveRex.Extentions.Common.Openings;

using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Tree controller for openings; InvisibleGroupingFields, inherited from the base class, lists
    /// fields that group rows without showing their values as node captions.
    /// </summary>
    public class OpeningsTreeView : OpeningsTreeViewInvisbleGroupingFields, ITreeViewController
    {
        public FenveRex.Extentions.Common.Openings.OpeningsProjectInfoPersistence _openingsPersistance;
        /// <summary>
        /// Host control whose tree, tables and node-to-rows map UpdateTree and its helpers read and
        /// write; it must be set before UpdateTree runs.
        /// </summary>
        public BidBrowserModify2 bidBrowser;

        /// <summary>
        /// Clears and rebuilds the whole tree in one pass over ElementRelations. A null groupFields
        /// gives no grouping levels, so openings hang straight under the root or under the node
        /// chosen from AdditionalInfo.
        /// </summary>
        public void UpdateTree(List<string> groupFields)
        {
            // Works on a copy so the removals below never change the caller's list.
            List<string> groupingFields = new List<string>();


            if (groupFields != null)
                groupingFields.AddRange(groupFields);

            // The change-type field and OpeningUID are never grouping levels here; List.Remove
            // drops only the first occurrence, so a name passed twice still stays once.
            groupingFields.Remove(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            groupingFields.Remove("OpeningUID");


            bidBrowser.treeView.EndUpdate();
            bidBrowser.treeView.BeginUpdate();
            // Both the node-to-rows map and the nodes are cleared, so no map entry points at a
            // node from the previous build.
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();


            TreeNode rootNode;
            // The root caption is the project name when a document with a named project exists;
            // otherwise it is a localized fallback caption.
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null && bidBrowser._uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
            {
                rootNode = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                rootNode = bidBrowser.treeView.Nodes.Add(Tallenex.Mui.Localization.GetString("globalCaptionDocument"));

            }




            foreach (DataRow elementRelationRow in bidBrowser.ElementRelations.Rows)
            {
                // The relation row's element ID is the key for its data row, its related rows and
                // its additional-info row.
                string elementId = elementRelationRow[GlobalConstantsBid.ColumnName_ElementID].ToString();
                DataRow originalDataRow = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, elementId);
                TreeNode parentNodeRelations = rootNode;

                List<DataRow> relatedRows = bidBrowser.GetRelatedRows(elementId, bidBrowser._dataTable);
                // Stays false when the flag can't be read: a missing column, a DBNull or non-bool
                // value, or a null originalDataRow all throw inside the try and are swallowed.
                bool isVirtualRow = false;
                try
                {
                    isVirtualRow = (bool)originalDataRow["IS_VIRTUAL_ROW"];
                }
                catch
                {
                }


                // When an additional-info row exists, FindCreteChangeRow supplies this opening's
                // parent under the root, with the invisible grouping fields passed along; without
                // one, the grouping path starts at the root.
                DataRow dr = bidBrowser.GetAditionalInfoDataRowUniqueID(bidBrowser.AdditionalInfo, elementId);
                if (dr != null)
                {
                    parentNodeRelations = bidBrowser.FindCreteChangeRow(parentNodeRelations, dr, InvisibleGroupingFields);

                }
                if (isVirtualRow)
                {
                    try
                    {
                        DataRow drBid = bidBrowser.GetAditionalInfoDataRowUniqueID(bidBrowser.AdditionalInfo, elementId);
                        if (drBid != null)
                        {
                            OpeningInfo info = drBid[GlobalConstantsBid.ColumnName_OpeningInfo] as OpeningInfo;
                        }
                    }
                    catch
                    { }

                    // A virtual row that has related rows is grouped through a detached copy made
                    // by CopyDataRow rather than through the row itself.
                    if (relatedRows != null && relatedRows.Count > 0)
                    {
                        DataRow originalDataRowCopy = CopyDataRow(originalDataRow);
                        parentNodeRelations = NewMethod(groupingFields, parentNodeRelations, originalDataRowCopy, isVirtualRow);
                    }
                    else
                    {
                        parentNodeRelations = NewMethod(groupingFields, parentNodeRelations, originalDataRow, isVirtualRow);
                    }
                }
                else
                {
                    // Non-virtual rows also pass true, so in all three calls NewMethod adds no row
                    // to the grouping leaf's list in _treeRows; the row is registered further down
                    // on the opening or category node instead.
                    parentNodeRelations = NewMethod(groupingFields, parentNodeRelations, originalDataRow, true);
                }


                // Non-virtual rows get an "Opening" node whose category child carries the row; if
                // the row has no element, CreateOpeningNode returns the grouping node unchanged
                // and the related rows below attach there.
                if (!isVirtualRow)
                {
                    parentNodeRelations = CreateOpeningNode(parentNodeRelations, originalDataRow);
                }
                else
                {
                    parentNodeRelations = parentNodeRelations.Nodes.Add("New Opening");
                    string fieldName = "new";

                    // The tag's value is a fresh GUID, so a later value lookup under the same
                    // parent never reuses this node, and each virtual opening gets its own "New
                    // Opening" node.
                    TreeViewTag tvTag = new TreeViewTag(fieldName, Guid.NewGuid().ToString(), "New Opening");
                    DataRow drBid = bidBrowser.GetAditionalInfoDataRowUniqueID(bidBrowser.AdditionalInfo, originalDataRow[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());

                    // Leaves OpeningInf null if no additional-info row exists for the opening.
                    tvTag.OpeningInf = drBid != null ? drBid[GlobalConstantsBid.ColumnName_OpeningInfo] as OpeningInfo : null;



                    parentNodeRelations.Tag = tvTag;
                }


                // Virtual rows get one more child under "New Opening" that holds the original row
                // in _treeRows; its caption is "family: type" when either part is known, else
                // "Opening from xml".
                if (isVirtualRow)
                {
                    try
                    {
                        string family = "";
                        string type = "";
                        try
                        {
                            ElementInfoCS elementofnew = originalDataRow[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                            if (elementofnew != null && elementofnew.Element != null)
                            {
                                string category = "";
                                Autodesk.Revit.DB.Mechanical.Space spaseofnew = null;
                                ElementInfoUtils.GetFamilyAndTypeInfo(elementofnew.Element, ref family, ref type, ref category, ref spaseofnew);


                            }
                        }
                        catch
                        {
                        }
                        string nodeName = "Opening from xml";
                        if (!string.IsNullOrWhiteSpace(family) || !string.IsNullOrWhiteSpace(type))
                        {
                            // Either part may be empty: family "Door" with no type gives the
                            // caption "Door: ".
                            nodeName = family + ": " + type;

                        }
                        TreeNode openingNode = parentNodeRelations.Nodes.Add(nodeName);
                        if (!bidBrowser._treeRows.ContainsKey(openingNode))
                        {
                            bidBrowser._treeRows.Add(openingNode, new List<DataRow>());
                        }
                        bidBrowser._treeRows[openingNode].Add(originalDataRow);


                    }
                    catch
                    {

                    }

                }
                // Each related row becomes a child of the last node built above, captioned with
                // the element's category when the row holds an ElementInfoCS and with its unique
                // ID otherwise, and the row is registered on that child.
                if (relatedRows != null && relatedRows.Count > 0)
                {
                    foreach (DataRow dataRowsub in relatedRows)
                    {
                        DataRow drr = dataRowsub;
                        TreeNode relatedNode = null;
                        TreeViewTag relatedTag = null;
                        ElementInfoCS elm = drr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                        if (elm != null)
                        {

                            string relatedFamily = "";
                            string relatedType = "";

                            string relatedCategory = "";
                            Autodesk.Revit.DB.Mechanical.Space relatedSpace = null;
                            ElementInfoUtils.GetFamilyAndTypeInfo(elm.Element, ref relatedFamily, ref relatedType, ref relatedCategory, ref relatedSpace);
                            relatedNode = parentNodeRelations.Nodes.Add(relatedCategory);
                            relatedTag = new TreeViewTag("ahaaa", dataRowsub[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());

                        }
                        else
                        {
                            relatedNode = parentNodeRelations.Nodes.Add(dataRowsub[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());
                            relatedTag = new TreeViewTag("ahaaa", dataRowsub[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());

                        }


                        relatedNode.Tag = relatedTag;
                        if (!bidBrowser._treeRows.ContainsKey(relatedNode))
                        {
                            bidBrowser._treeRows.Add(relatedNode, new List<DataRow>());
                        }
                        bidBrowser._treeRows[relatedNode].Add(drr);
                    }

                }
            }

            // Only the root is expanded, plus its child when there is exactly one, so a lone top
            // group opens by itself.
            rootNode.Expand();
            if (rootNode.Nodes.Count == 1)
            {
                rootNode.Nodes[0].Expand();
            }
            bidBrowser.treeView.SelectedNode = rootNode;
            this.bidBrowser.treeView.EndUpdate();
            // With SortTreeView set, the data view's sort is cleared, so the view lists rows in
            // table order.
            if (this.bidBrowser.SortTreeView)
                bidBrowser._dataTable.DefaultView.Sort = "";
            // AcceptChanges commits pending edits in both tables, leaving every row in the
            // Unchanged state.
            bidBrowser.AdditionalInfo.AcceptChanges();
            bidBrowser.ElementRelations.AcceptChanges();


            bidBrowser.Refresh();
            bidBrowser.treeView.Refresh();
            // The grid is refreshed and its first cell selected only after the tree update has
            // ended.
            bidBrowser.SelectFirstCellOfGrid();
        }

        /// <summary>
        /// Returns a new row with the source table's schema and the same values. NewRow does not
        /// add it to the table, so it is Detached, and reference-type values are shared with the
        /// original rather than cloned.
        /// </summary>
        private DataRow CopyDataRow(DataRow drOrg)
        {
            DataRow drRet = drOrg.Table.NewRow();
            drRet.ItemArray = drOrg.ItemArray;
            return drRet;
        }

        /// <summary>
        /// Walks or creates one tree level per grouping field and returns the deepest node.
        /// Example: fields [Level, Mark] and a row with Level "L1" and Mark "W1" yield root &gt; L1
        /// &gt; W1; a second row with "L1" and "W2" reuses L1 and adds W2. A null row returns
        /// parent unchanged.
        /// </summary>
        private TreeNode NewMethod(List<string> groupingFields, TreeNode parent, DataRow dr, bool isVirtualRow = false)
        {

            if (dr != null)
            {
                foreach (string groupingField in groupingFields)
                {

                    // Fields that are not columns of the main table add no level and are skipped
                    // without notice.
                    if (bidBrowser._dataTable.Columns.Contains(groupingField))
                    {
                        object groupingFieldValue = dr[groupingField];
                        TreeNode groupingNode = null;
                        // Children match by value alone: the tag's FieldValue is compared with
                        // Equals, so a DBNull value matches a DBNull tag, and the field name is
                        // not checked.
                        foreach (TreeNode subNode in parent.Nodes)
                        {
                            TreeViewTag tag = subNode.Tag as TreeViewTag;
                            if (tag != null && groupingFieldValue.Equals(tag.FieldValue))
                            {
                                string change = "";
                                // On a match for a change-type value, the tag's caption is
                                // refreshed from GetName; the node text itself is left as it is.
                                if (dr[groupingField] is ElementChangeType)
                                {
                                    change = ((ElementChangeType)dr[groupingField]).GetName();
                                    tag.Caption = change;
                                    subNode.Tag = tag;
                                }
                                groupingNode = subNode;
                                break;
                            }

                        }
                        if (groupingNode == null)
                        {
                            TreeViewTag tag = null;
                            string change="";
                            // Black unless the value is an ElementChangeType, in which case
                            // GetColor supplies the node colour.
                            System.Drawing.Color nodeColor = System.Drawing.Color.Black;
                            try {
                                if (dr[groupingField] is ElementChangeType)
                                {


                                        ElementChangeType cType = (ElementChangeType)dr[groupingField];
                                        change = cType.GetName();
                                        nodeColor = cType.GetColor();
                                    
                                }
                            }
                            catch
                            {

                            }
                            
                            // The caption is chosen in this order: an empty value (null, DBNull or
                            // empty text) gets the localized empty caption, a change-type value
                            // gets its name, a visible field gets its value text, and an invisible
                            // field goes to the branch below.
                            if (groupingFieldValue == null || string.IsNullOrEmpty(groupingFieldValue.ToString()))
                            {
                                groupingNode = parent.Nodes.Add(FenveRex.Extentions.Utilities.TranslationUtilities.GetMessageText("globalCaptionEmptyPlus"));
                                tag = new TreeViewTag(groupingField, groupingFieldValue, change, nodeColor);
                            }
                            else if(change!="")
                            {
                                groupingNode = parent.Nodes.Add(change);
                                tag = new TreeViewTag(groupingField, groupingFieldValue, change, nodeColor);
                            }
                            else  if (!InvisibleGroupingFields.Contains(groupingField))
                            {
                                groupingNode = parent.Nodes.Add(groupingFieldValue.ToString());
                                tag = new TreeViewTag(groupingField, groupingFieldValue, change, nodeColor);
                            }
                            else 
                            {

                                string category = string.Empty;
                                string family = string.Empty;
                                string type = string.Empty;
                                Autodesk.Revit.DB.Mechanical.Space space = null;
                                ElementChangeType changeType = ElementChangeType.None;
                                bool val = false;
                                try
                                {
                                    // The cast throws for values that aren't an ElementChangeType,
                                    // which leaves val false so the category branch runs.
                                    changeType = (ElementChangeType)dr[groupingField];
                                    val = true;

                                }
                                catch
                                {

                                }
                                if (val && changeType == ElementChangeType.Change)
                                {
                                    switch (changeType)
                                    {
                                        case ElementChangeType.None:
                                            break;
                                        case ElementChangeType.Add:
                                            break;
                                        case ElementChangeType.Change:
                                            // Only a Change value reaches this switch; other values
                                            // take the branch below, which always creates a node.
                                            groupingNode = parent.Nodes.Add("New Opening");
                                            tag = new TreeViewTag(groupingField, Guid.NewGuid().ToString(), "New Opening", nodeColor);
                                            break;
                                        case ElementChangeType.Same:
                                            break;
                                        case ElementChangeType.Remove:
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    // Invisible fields with non-change values are captioned by the
                                    // element's category, or "New Window Opening" when the row
                                    // holds no ElementInfoCS.
                                    ElementInfoCS elm = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                                    if (elm != null)
                                    {
                                        ElementInfoUtils.GetFamilyAndTypeInfo(elm.Element, ref family, ref type, ref category, ref space);
                                        groupingNode = parent.Nodes.Add(category);
                                        tag = new TreeViewTag(groupingField, groupingFieldValue, change, nodeColor);
                                    }
                                    else
                                    {
                                        groupingNode = parent.Nodes.Add("New Window Opening");

                                        tag = new TreeViewTag(groupingField, groupingFieldValue, change, nodeColor);
                                    }
                                }

                                
                            }

                            groupingNode.Tag = tag;
                            groupingNode.ForeColor = nodeColor;

                        }
                        // The next grouping field nests under the node just found or created.
                        parent = groupingNode;

                    }
                }
                // Every final node gets an entry in _treeRows, even when isVirtualRow keeps the
                // row itself out of the list.
                if (!bidBrowser._treeRows.ContainsKey(parent))
                {
                    bidBrowser._treeRows.Add(parent, new List<System.Data.DataRow>());
                }
                if (!isVirtualRow)
                {
                    bidBrowser._treeRows[parent].Add(dr);

                }

            }
            return parent;
        }

 


        /// <summary>
        /// Adds a category-captioned child tagged with the row's unique ID, registers the row on it
        /// and returns the child. When the row holds no element, the given parent comes back
        /// unchanged; exceptions are swallowed.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                ElementInfoCS elm = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                if (elm != null && elm.Element != null)
                {
                    string family = "";
                    string type = "";
                    string category = "";
                    Autodesk.Revit.DB.Mechanical.Space space = null;
                    ElementInfoUtils.GetFamilyAndTypeInfo(elm.Element, ref family, ref type, ref category, ref space);

                    parent = parent.Nodes.Add(category);
                    parent.Tag = new TreeViewTag("ahaaa", dr[GlobalConstantsBid.ColumnName_UNIQUE_ID]);
                    if (!bidBrowser._treeRows.ContainsKey(parent))
                    {
                        bidBrowser._treeRows.Add(parent, new List<System.Data.DataRow>());
                    }
                    bidBrowser._treeRows[parent].Add(dr);


                }
            }
            catch
            {

            }
            return parent;
        }

        /// <summary>
        /// Adds an "Opening" node and, under it, a category node that holds the row in _treeRows,
        /// then returns the "Opening" node, so callers hang further children beside the category
        /// node. Rows without an element return parent unchanged, and errors are swallowed.
        /// </summary>
        private TreeNode CreateOpeningNode(TreeNode parent, DataRow dr)
        {
            try
            {
                
                ElementInfoCS elm = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                if (elm != null && elm.Element != null)
                {

                    parent = parent.Nodes.Add("Opening");

                    parent.Tag = new TreeViewTag("ahaaa", dr[GlobalConstantsBid.ColumnName_UNIQUE_ID]);

                    try
                    {
                        ElementInfoCS elementofnew  = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                        if (elementofnew != null && elementofnew.Element != null)
                        {
                            string family = "";
                            string type = "";
                            string category = "";
                            Autodesk.Revit.DB.Mechanical.Space space = null;
                            ElementInfoUtils.GetFamilyAndTypeInfo(elementofnew.Element, ref family, ref type, ref category, ref space);
                            TreeNode categoryNode = parent.Nodes.Add(category);
                            categoryNode.Tag = new TreeViewTag("ahaaa", dr[GlobalConstantsBid.ColumnName_UNIQUE_ID]);
                            
                            if (!bidBrowser._treeRows.ContainsKey(categoryNode))
                            {
                                bidBrowser._treeRows.Add(categoryNode, new List<System.Data.DataRow>());
                            }
                            bidBrowser._treeRows[categoryNode].Add(dr);

                        }
                        
                        
                    }
                    catch
                    {

                    }

                }





            }
            catch
            {

            }
            return parent;
        }

        /// <summary>
        /// Walks the tree in post-order: children are visited first, then each node whose
        /// TreeViewTag field name is in groupFields gets image 1 for both states, and other nodes
        /// keep their images. groupFields must not be null while any tagged node exists.
        /// </summary>
        public void SetImages(TreeNode rootNode, List<string> groupFields)
        {

            foreach (TreeNode node in rootNode.Nodes)
            {
                SetImages(node, groupFields);
            }

            if (rootNode.Tag != null && rootNode.Tag is TreeViewTag)
            {
                TreeViewTag tag = rootNode.Tag as TreeViewTag;

                if (groupFields.Contains(tag.FieldName))
                {
                    rootNode.ImageIndex = 1;
                    rootNode.SelectedImageIndex = 1;

                }



            }
        }
    }
}
