/*
 * Builds the browser's tree view from its element relation table, and records in the browser's
 * _treeRows dictionary which data rows each created node stands for. UpdateTree clears the tree
 * and adds a root node. For each relation row it finds the matching row in _dataTable and nests it
 * under one node per grouping field, reusing nodes already present. Under the deepest grouping
 * node it adds a node for the element, and under that a leaf for each related row. The caller must
 * set bidBrowser before calling UpdateTree, because every method reads the browser's table, tree
 * and dictionary through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using FenveRex.Extentions.Common.Controls.Modify3.Interfaces;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using NordeMex.Geometry;
using System.Drawing;
using NordeMex.ElementUtils;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.Attributes;
using System.Data;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Electrical;
using NordeMex.DebugUtilities;
using Autodesk.Revit.UI.Events;
using FenveRex.Extentions.Common.Openings;
using System.Drawing.Drawing2D;
using NordeMex.ElementExtentions;
using NordeMex.GlobalConstants;
namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Контроллер инициализирующий типовое дерево
    /// </summary>
    class DefaultIntersectTreeViewController : ITreeViewController
    {
        /// <summary>
        /// Ссылка на браузер, который инициализируется контроллером
        /// </summary>
        public BidBrowserModify2 bidBrowser;

        /// <summary>
        /// groupFields sets the nesting order: the first field that exists as a column becomes the
        /// top level under the root.
        /// </summary>
        public void UpdateTree(List<string> groupFields)
        {
            // Clearing _treeRows together with the nodes keeps the dictionary from holding entries
            // for nodes that are no longer in the tree.
            this.bidBrowser._treeRows.Clear();
            this.bidBrowser.treeView.Nodes.Clear();
            // Repainting stays suspended until the matching EndUpdate below, after every node has
            // been added.
            this.bidBrowser.treeView.BeginUpdate();
            TreeNode parent = null;

            // The root is captioned with the project name, or with a localized caption when there
            // is no document, no project information or an empty name.
            if (this.bidBrowser._uidoc != null
                    && (this.bidBrowser._uidoc.Document != null)
                    && (this.bidBrowser._uidoc.Document.ProjectInformation != null)
                    && (!string.IsNullOrEmpty(this.bidBrowser._uidoc.Document.ProjectInformation.Name)))
            {
                parent = this.bidBrowser.treeView.Nodes.Add(this.bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                parent = this.bidBrowser.treeView.Nodes.Add(Mui.Localization.GetString("globalCaptionDocument"));
            }
            // The root is kept so that every relation row starts its grouping again from the top.
            TreeNode root = parent;

            foreach (DataRow drElementRelation in this.bidBrowser.ElementRelations.Rows)
            {
                // заполняем строки дерева отношениями
                string drElementRelationKey = drElementRelation[GlobalConstantsBid.ColumnName_ElementID].ToString();
                // If no row comes back (null), CreateNode returns root unchanged.
                // CreateInsatnceNode's empty catch then absorbs the failing indexer, so the
                // related rows are added directly under root.
                DataRow drIntence = this.bidBrowser.GetDataRowUniqueID(this.bidBrowser._dataTable, drElementRelationKey);

                {
                    parent = root;
                    List<DataRow> relatedRows = this.bidBrowser.GetRelatedRows(drElementRelationKey, this.bidBrowser._dataTable);
                    // Passing false means the grouping leaf gets a _treeRows entry without the
                    // instance row; that row is recorded on the instance node instead.
                    parent = CreateNode(groupFields, parent, drIntence, false);
                    parent = CreateInsatnceNode(parent, drIntence);
                    if (relatedRows != null)
                    {
                        if (relatedRows.Count > 0)
                        {
                            foreach (DataRow dr in relatedRows)
                            {
                                TreeNode tn = null;
                                FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag tnTag = null;
                                // The as-cast yields null when the cell holds anything else,
                                // DBNull included, and then the fallback branch uses the unique ID
                                // as the caption.
                                ElementInfoCS elementInfoCS = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                                if (elementInfoCS != null && elementInfoCS.Element != null)
                                {
                                    string familyName = "";
                                    string typeName = "";
                                    string instanceName = "";
                                    Space hostRoom = null;
                                    ElementInfoUtils.GetFamilyAndTypeInfo(elementInfoCS.Element, ref familyName, ref typeName, ref instanceName, ref hostRoom);
                                    // The caption joins the instance name and the element id, for
                                    // example "Door1;  ID : 12345".
                                    tn = parent.Nodes.Add(instanceName + ";  ID : " + elementInfoCS.Element.Id.IntegerValue.ToString());
                                    tnTag = new FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag(
                                        dr[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString(),
                                        dr[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString(),
                                        null);
                                }
                                else
                                {
                                    tn = parent.Nodes.Add(dr[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());
                                    tnTag = new FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag(
                                        dr[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString(),
                                        dr[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString(),
                                        null);
                                }
                                tn.Tag = tnTag;
                                // Each leaf maps to a list holding exactly its own related row.
                                if (!this.bidBrowser._treeRows.ContainsKey(tn))
                                {
                                    this.bidBrowser._treeRows.Add(tn, new List<DataRow>());
                                }
                                this.bidBrowser._treeRows[tn].Add(dr);
                            }
                        }
                    }
                }
            }
            this.bidBrowser.treeView.EndUpdate();
            // When there is exactly one top-level group, it is opened as well, so the user sees
            // the next level without an extra click.
            root.Expand();

            if (root.Nodes.Count == 1)
            {
                root.Nodes[0].Expand();
            }

            this.bidBrowser.treeView.SelectedNode = root;

            if (this.bidBrowser.SortTreeView)
            {
                // When SortTreeView is set, any sort expression on the table's default view is
                // cleared.
                this.bidBrowser._dataTable.DefaultView.Sort = "";
            }
        }

        /// <summary>
        /// Descends one level for each grouping field that exists as a column, so fields missing
        /// from _dataTable are skipped, and returns the deepest node reached. With a null row it
        /// returns parent unchanged and creates no _treeRows entry.
        /// </summary>
        private TreeNode CreateNode(List<string> groupingFields, TreeNode parent, DataRow dr, bool addToTreeRows = true)
        {
            if (dr != null)
            {
                foreach (string grouping in groupingFields)
                {
                    if (this.bidBrowser._dataTable.Columns.Contains(grouping))
                    {
                        // For a database null this is DBNull.Value rather than null, so the
                        // o.Equals call below does not throw. Because DBNull's ToString is empty,
                        // such a value takes the empty-caption branch.
                        object o = dr[grouping];
                        TreeNode node = null;

                        // Matching uses o.Equals on the tag's FieldValue, so the types must agree:
                        // an int 3 will not match a stored string "3", and a duplicate sibling
                        // would be created.
                        foreach (TreeNode tn in parent.Nodes)
                        {
                            if (tn.Tag is FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag &&
                                o.Equals(((FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag)tn.Tag).FieldValue))
                            {
                                node = tn;
                                break;
                            }
                        }

                        if (node == null)
                        {
                            FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag tag = null;
                            var text = "";
                            var color = System.Drawing.Color.Black;
                            // Empty or null values are collected under one localized "empty"
                            // caption per level instead of a blank node.
                            if (o == null || string.IsNullOrEmpty(o.ToString()))
                            {
                                node = parent.Nodes.Add(FenveRex.Extentions.Utilities.TranslationUtilities.GetMessageText("globalCaptionEmptyPlus"));
                                tag = new FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag(grouping, o, text, color);
                            }
                            else if (text != "")
                            {
                                node = parent.Nodes.Add(text);
                                tag = new FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag(grouping, o, text, color);
                            }
                            else
                            {
                                node = parent.Nodes.Add(o.ToString());
                                tag = new FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag(grouping, o, text, color);
                            }

                            node.Tag = tag;
                            node.ForeColor = color;
                        }

                        // Moving parent down makes the next field nest inside this node. For
                        // example, fields ["Level","Type"] and a row with Level=L1 and Type=T2
                        // give root > L1 > T2.
                        parent = node;
                    }
                }

                // The leaf gets an entry even when addToTreeRows is false, so a later lookup of
                // this node finds a list, possibly an empty one.
                if (!this.bidBrowser._treeRows.ContainsKey(parent))
                {
                    this.bidBrowser._treeRows.Add(parent, new List<DataRow>());
                }

                if (addToTreeRows)
                {
                    this.bidBrowser._treeRows[parent].Add(dr);
                }
            }

            return parent;
        }

        /// <summary>
        /// Adds one node for the row's element under parent, tags it with the row's unique ID and
        /// registers the row for it in _treeRows. It returns that node, or parent unchanged when
        /// the cell holds no element or anything throws first, since the empty catch swallows every
        /// exception.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                ElementInfoCS elementInfoCS = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                if (elementInfoCS != null && elementInfoCS.Element != null)
                {
                    string familyName = "", typeName = "", instanceName = "";
                    Space hostRoom = null;
                    ElementInfoUtils.GetFamilyAndTypeInfo(elementInfoCS.Element, ref familyName, ref typeName, ref instanceName, ref hostRoom);
                    // Because parent is reassigned here, an exception in the following steps still
                    // returns the new node, but it may be left without a tag or a _treeRows entry.
                    parent = parent.Nodes.Add(instanceName + ";  ID : " + elementInfoCS.Element.Id.IntegerValue.ToString());
                    parent.Tag = new FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag(dr[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString(),
                            dr[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString(),
                            null);
                    if (!this.bidBrowser._treeRows.ContainsKey(parent))
                    {
                        this.bidBrowser._treeRows.Add(parent, new List<DataRow>());
                    }
                    this.bidBrowser._treeRows[parent].Add(dr);
                }
            }
            catch
            {

            }

            return parent;
        }
    }
}
