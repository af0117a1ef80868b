/*
 * Rebuilds a WinForms tree from interference relation rows, with one subtree for each distinct
 * value in the ElementID column of the host's relation table. UpdateTree drives the work: it
 * clears the host's tree and its node-to-rows map and adds a root node. For each distinct ID it
 * then calls CreateNode to walk or build a chain of group nodes, and CreateInsatnceNode to add the
 * element's own node. Finally it adds one child per related row. Each node created is registered
 * in the host's _treeRows map, which links nodes to the data rows they show.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Data;

using NordeMex.ElementExtentions;
using Autodesk.Revit.DB;

using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.Modify3.Classes;
using FenveRex.Extentions.Common.Controls.Modify3.Interfaces;
using NordeMex.ElementUtils;
using System.Windows.Forms;
using FenveRex.Extentions.Utilities;
using Autodesk.Revit.DB.Mechanical;
using System.Drawing;

using Tallenex.Mui;
using NordeMex.GlobalConstants;

#endregion


namespace FenveRex.Extentions.Common.InterferenceCheck.WithTable
{
    class SprinklerSystemIntersectTreeViewController : ITreeViewController
    {
        #region Fields
        /// <summary>
        /// Host browser that owns the tree control, the node-to-rows map, the data table and the
        /// relation table. No method checks it for null, so it must be set before UpdateTree runs.
        /// </summary>
        public BidBrowserModify2 bidBrowser;
        #endregion

        #region Methods
        /// <summary>
        /// 更新树状视图的方法
        /// </summary>
        /// <param name="groupFields"></param>
        public void UpdateTree(List<string> groupFields)
        {
            // 清空
            bidBrowser._treeRows.Clear();
            // The row map and the nodes are cleared together, so no stale node keys survive in
            // _treeRows after a rebuild.
            bidBrowser.treeView.Nodes.Clear();

            // 添加文档节点
            TreeNode document;
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null && bidBrowser._uidoc.Document.ProjectInformation != null 
                && !string.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
            {
                document = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                document = bidBrowser.treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
            }

            TreeNode parent = document;


            // Tracks IDs already placed, so an element named in many relation rows gets one
            // subtree and its related rows are fetched only once.
            HashSet<string> sprinklerSystemIds = new HashSet<string>();

            foreach (DataRow dr in bidBrowser.ElementRelations.Rows)
            {
                string ssId = dr[GlobalConstantsBid.ColumnName_ElementID].ToString();

                if (!sprinklerSystemIds.Contains(ssId))
                {
                    sprinklerSystemIds.Add(ssId);


                    // If no row matches the ID, CreateNode and CreateInsatnceNode both hand back
                    // the document node, so the related rows are added directly under the root.
                    DataRow ssDr = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, ssId);


                    // Restarts at the root, because parent still points at the previous element's
                    // instance node.
                    parent = document;

                    List<DataRow> relatedRows = bidBrowser.GetRelatedRowsInterference(ssId, ref bidBrowser._dataTable);

                    // Passing false means the group leaf gets no row of its own; the element's row
                    // is attached to its instance node instead.
                    parent = CreateNode(groupFields, parent, ssDr, false, ssId);
                    parent = CreateInsatnceNode(parent, ssDr);
                    if (relatedRows != null && relatedRows.Count > 0)
                    {
                        foreach (DataRow row in relatedRows)
                        {
                            TreeNode childNode = null;
                            TreeViewTag childTag = null;

                            // With element info in the hidden column, the child is labelled with
                            // the element's name and integer ID, such as "name;  ID : 123456".
                            // Without it, the unique ID alone is shown.
                            ElementInfoCS curCS = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                            if (curCS != null)
                            {
                                string mep_category = "";
                                string mepType = "";
                                string mepName = "";
                                Space curSPACE = null;

                                ElementInfoUtils.GetFamilyAndTypeInfo(curCS.Element, ref mep_category, ref mepType, ref mepName, ref curSPACE);
                                childNode = parent.Nodes.Add(mepName + ";  ID : " + curCS.Element.Id.IntegerValue.ToString());
                                childTag = new TreeViewTag(row[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString(), row[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());
                            }
                            else
                            {
                                childNode = parent.Nodes.Add(row[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());
                                childTag = new TreeViewTag(row[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString(), row[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());
                            }


                            childNode.Tag = childTag;
                            // Each child node maps in _treeRows to exactly the one row it was
                            // built from.
                            if (!bidBrowser._treeRows.ContainsKey(childNode))
                            {
                                bidBrowser._treeRows.Add(childNode, new List<DataRow>());
                            }

                            bidBrowser._treeRows[childNode].Add(row);
                        }
                    }
                }
            }
            // 默认展开直连空间的节点以及直连空间上部的一部分节点
            if (bidBrowser.treeView.Nodes != null && document.Nodes.Count > 0)
            {
                bidBrowser.treeView.Nodes[0].Expand();
                // The deeper expansion depends on the first group node having children, but it
                // then opens every first-level node and each of their direct children.
                if (bidBrowser.treeView.Nodes[0].Nodes != null && document.Nodes[0].Nodes.Count > 0)
                {
                    foreach (TreeNode node in bidBrowser.treeView.Nodes[0].Nodes)
                    {
                        node.Expand();

                        if (node.Nodes != null && node.Nodes.Count > 0)
                        {
                            foreach (TreeNode subNode in node.Nodes)
                            {
                                subNode.Expand();
                            }
                        }
                    }
                }

                bidBrowser.treeView.SelectedNode = bidBrowser.treeView.Nodes[0];
            }


            #region sort function
            // When sorting is enabled, the default view's sort expression is reset to empty.
            if (bidBrowser.SortTreeView)
            {
                bidBrowser._dataTable.DefaultView.Sort = "";
            }

            #endregion
        }


        /// <summary>
        /// Walks or builds one node per grouping field under parent and returns the deepest node
        /// reached. For example, fields ["Level", "System Type"] with "L1" and "Wet" give root &gt;
        /// L1 &gt; Wet. A later row with "L1" and "Dry" reuses L1 and adds Dry beside Wet. Fields
        /// absent from the data table are skipped; a null row returns parent unchanged.
        /// </summary>
        private TreeNode CreateNode(List<string> groupingFields, TreeNode parent, DataRow dr, bool addToTreeRows = true, string uid = "")
        {
            if (dr != null)
            {
                // Get each grouping field in turn.
                foreach (string groupingField in groupingFields)
                {
                    if (bidBrowser._dataTable.Columns.Contains(groupingField))
                    {
                        var groupingValue = dr[groupingField];

                        // When an element ID is given, each of the four room and space fields
                        // takes the Name of the spatial element linked to that ID. If no such
                        // element is found, the row's own value stays.
                        if (!string.IsNullOrEmpty(uid))
                        {
                            if (groupingField.Equals("Space Name") ||
                                groupingField.Equals("Space Number") ||
                                groupingField.Equals("Room Name") ||
                                groupingField.Equals("Room Number"))
                            {
                                SpatialElement room = bidBrowser.GetSpatialElementFromReletions(uid);
                                if (room != null)
                                {
                                    groupingValue = room.Name;
                                }
                            }
                        }
                        // Check to see if the grouping value exist as child node, if not
                        // create it.
                        TreeNode child = null;

                        foreach (TreeNode childNode in parent.Nodes)
                        {
                            TreeViewTag tag = childNode.Tag as TreeViewTag;

                            // Children are matched by tag value alone, so rows sharing a value
                            // share one group node.
                            if (tag != null && groupingValue.Equals(tag.FieldValue))
                            {
                                child = childNode;
                                break;
                            }
                        }
                        if (child == null)
                        {
                            TreeViewTag newTag = null;
                            string showValue = "";
                            Color foreColor = System.Drawing.Color.Black;
                            // A DBNull cell gives an empty string from ToString, so the node is
                            // labelled with the localized empty caption while the raw value is
                            // still passed to the tag.
                            if (groupingValue == null || string.IsNullOrEmpty(groupingValue.ToString()))
                            {
                                child = parent.Nodes.Add(TranslationUtilities.GetMessageText("globalCaptionEmptyPlus"));
                                newTag = new TreeViewTag(groupingField, groupingValue, showValue, foreColor);
                            }
                            else
                            {
                                if (showValue != "")
                                {
                                    child = parent.Nodes.Add(showValue);
                                    newTag = new TreeViewTag(groupingField, groupingValue, showValue, foreColor);
                                }
                                else
                                {
                                    child = parent.Nodes.Add((groupingValue ?? string.Empty).ToString());
                                    newTag = new TreeViewTag(groupingField, groupingValue, showValue, foreColor);
                                }
                            }

                            child.Tag = newTag;
                            child.ForeColor = foreColor;

                        }

                        parent = child;
                    }
                }
                // The deepest node always gets an entry in _treeRows, even when no row is added to
                // it.
                if (!bidBrowser._treeRows.ContainsKey(parent))
                {
                    bidBrowser._treeRows.Add(parent, new List<DataRow>());
                }

                if (addToTreeRows)
                {
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            return parent;
        }


        /// <summary>
        /// Adds a node for the element in the row's hidden element-info column, labelled with its
        /// name and integer ID, and registers the row under it. Returns that node, or parent when
        /// there is no element info. Any exception, including one from a null row, is swallowed and
        /// the node reached so far is returned.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                ElementInfoCS curCS = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;

                if (curCS != null && curCS.Element != null)
                {
                    string mep_category = "";
                    string mepType = "";
                    string mepName = "";
                    Space curSPACE = null;
                    ElementInfoUtils.GetFamilyAndTypeInfo(curCS.Element, ref mep_category, ref mepType, ref mepName, ref curSPACE);

                    parent = parent.Nodes.Add(mepName + ";  ID : " + curCS.Element.Id.IntegerValue.ToString());
                    parent.Tag = new TreeViewTag(dr[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString(), dr[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());
                    if (!bidBrowser._treeRows.ContainsKey(parent))
                    {
                        bidBrowser._treeRows.Add(parent, new List<DataRow>());
                    }

                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            catch { }
            return parent;
        }

        #endregion
    }
}
