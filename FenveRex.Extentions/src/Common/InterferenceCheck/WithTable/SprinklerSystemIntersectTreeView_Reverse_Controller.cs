/*
 * Builds the same three-level tree as the forward controller, but keyed the other way. Each
 * distinct value in the JoinsToElementID column of the host's relation table becomes a top entry,
 * and the rows found by GetRelatedRowsInterferenceReverse sit beneath it. UpdateTree clears the
 * host's tree and node-to-rows map and adds a root. For each distinct ID it calls CreateNode for
 * the grouping path and CreateInsatnceNode for the element node, then adds one child per related
 * row. Each node created is registered in the host's _treeRows map.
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
    class SprinklerSystemIntersectTreeView_Reverse_Controller : ITreeViewController
    {
        #region Fields
        /// <summary>
        /// Host browser whose tree, row map, data table and relations are read and rewritten here.
        /// It is dereferenced without a null check, so it must be assigned before UpdateTree.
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
            // Clearing the map along with the nodes keeps _treeRows from holding keys for removed
            // nodes.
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

            // Deduplicates the joined-to IDs, so each one gets a single subtree no matter how many
            // relation rows name it.
            HashSet<string> fittingIds = new HashSet<string>();

            foreach (DataRow dr in bidBrowser.ElementRelations.Rows)
            {
                string fittingUid = dr[GlobalConstantsBid.ColumnName_JoinsToElementID].ToString();

                if (!fittingIds.Contains(fittingUid))
                {
                    fittingIds.Add(fittingUid);

                    // With no matching row, both builder calls return the document node, and the
                    // related rows land directly under the root.
                    DataRow fittingDr = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, fittingUid);

                    // Restarts at the root, since parent was left at the previous entry's instance
                    // node.
                    parent = document;

                    List<DataRow> relatedRows = bidBrowser.GetRelatedRowsInterferenceReverse(fittingUid, ref bidBrowser._dataTable);

                    // Rows are not added to the group leaf, but the leaf still gets an empty entry
                    // in _treeRows.
                    parent = CreateNode(groupFields, parent, fittingDr, false, fittingUid);
                    
                    // The returned instance node becomes the parent for the related rows below.
                    parent = CreateInsatnceNode(parent, fittingDr);

                    if (relatedRows != null && relatedRows.Count > 0)
                    {
                        foreach (DataRow row in relatedRows)
                        {
                            TreeNode childNode = null;
                            TreeViewTag childTag = null;

                            // Rows with element info are labelled with the element's name and
                            // integer ID; other rows are labelled with their unique ID.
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

                            // Maps the child node to the single row it was built from.
                            childNode.Tag = childTag;
                            if (!bidBrowser._treeRows.ContainsKey(childNode))
                            {
                                bidBrowser._treeRows.Add(childNode, new List<DataRow>());
                            }

                            bidBrowser._treeRows[childNode].Add(row);
                        }
                    }
                }
            }

            document.Expand();
            // Only a lone top-level group is expanded automatically; with several, just the root
            // is opened.
            if (document.Nodes.Count == 1)
            {
                document.Nodes[0].Expand();
            }

            // The root is selected even when no relation rows were found.
            bidBrowser.treeView.SelectedNode = document;


            #region sort function
            // With sorting on, the default view's sort expression is reset to empty.
            if (bidBrowser.SortTreeView)
            {
                bidBrowser._dataTable.DefaultView.Sort = "";
            }

            #endregion
        }


        /// <summary>
        /// Descends or creates one node per grouping field that exists in the data table, and
        /// returns the deepest node. For example, values "L1" and "Dry" under an existing L1 node
        /// reuse L1 and add Dry beneath it. A null row or no matching columns returns parent
        /// unchanged.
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

                        // For the room and space fields, the Name of the spatial element linked to
                        // the given ID replaces the row's value, when such an element is found.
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

                            // An existing child whose tag holds an equal value is reused, so rows
                            // with the same value share one group.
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
                            // Null values, and DBNull cells whose text is empty, are labelled with
                            // the localized empty caption.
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
                if (!bidBrowser._treeRows.ContainsKey(parent))
                {
                    bidBrowser._treeRows.Add(parent, new List<DataRow>());
                }

                // The forward and reverse UpdateTree methods both pass false, so the row is
                // attached to the instance node instead of the group leaf.
                if (addToTreeRows)
                {
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            return parent;
        }


        /// <summary>
        /// Adds a node for the row's element, labelled with its name and integer ID, and registers
        /// the row under it. When there is no element info, parent is returned unchanged.
        /// Exceptions, such as from a null row, are swallowed and the node reached so far is
        /// returned.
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
