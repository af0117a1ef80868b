/*
 * Rebuilds the tree from the ElementRelations rows: the relation rows are grouped by the element
 * they join to, and each group gets a node under a single document root, with one node below it
 * per relation's own element. When that element has additional info, its node goes under the node
 * FindCreteChangeRow returns for the group. Every node gets a TreeViewTag and an entry in
 * bidBrowser._treeRows. Each parent's list holds its own row plus all its children's rows, so a
 * node stands for every grid row beneath it.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using FenveRex.Extentions.Common.Controls.Modify3.Classes;
using FenveRex.Extentions.Common.Controls.Modify3.Interfaces;
using FenveRex.Extentions.Common.Openings;
using NordeMex.ElementExtentions;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// The openings tree the other way round (the openings menu's reverse sort): one node per wall (the element
    /// that ElementRelations joins the openings to), with the openings that cut it below, each under the node of
    /// its change type.
    /// </summary>
    public class OpeningsTreeViewReverse : OpeningsTreeViewInvisbleGroupingFields, ITreeViewController
    {
        public BidBrowserModify2 bidBrowser;

        public void UpdateTree(List<string> groupFields)
        {
            // Redraw is suspended until the EndUpdate at the end, so the whole rebuild is painted
            // once.
            bidBrowser.treeView.BeginUpdate();
            // The row map is cleared together with the nodes, so it never keeps keys for nodes
            // that are no longer in the tree.
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();
            TreeNode rootNode = bidBrowser.treeView.Nodes.Add(Tallenex.Mui.Localization.GetString("globalCaptionDocument"));
            // The root's list starts empty and gets every wall's rows appended as each group
            // finishes.
            bidBrowser._treeRows.Add(rootNode, new List<DataRow>());
            // The grouping key is the joins-to id as a string, so all relations to one element
            // share one wall node, in the order that element first appears.
            foreach (var wallRelations in bidBrowser.ElementRelations.Rows.Cast<DataRow>()
                .GroupBy(row => row[GlobalConstantsBid.ColumnName_JoinsToElementID].ToString()))
            {
                // A null wallRow is handled: the caption falls back to the id, and the wall's list
                // then holds only its openings' rows.
                DataRow wallRow = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, wallRelations.Key);
                TreeNode wallNode = rootNode.Nodes.Add(NodeCaption(wallRow, wallRelations.Key));
                wallNode.Tag = new TreeViewTag(GlobalConstantsBid.ColumnName_JoinsToElementID, wallRelations.Key, wallNode.Text);
                List<DataRow> wallRows = new List<DataRow>();
                if (wallRow != null)
                    wallRows.Add(wallRow);
                foreach (DataRow relation in wallRelations)
                {
                    string openingId = relation[GlobalConstantsBid.ColumnName_ElementID].ToString();
                    DataRow openingRow = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, openingId);
                    TreeNode parent = wallNode;
                    DataRow info = bidBrowser.GetAditionalInfoDataRowUniqueID(bidBrowser.AdditionalInfo, openingId);
                    // Without additional info the opening hangs directly under the wall node.
                    if (info != null)
                        parent = bidBrowser.FindCreteChangeRow(wallNode, info, InvisibleGroupingFields);
                    TreeNode openingNode = parent.Nodes.Add(NodeCaption(openingRow, openingId));
                    TreeViewTag tag = new TreeViewTag(GlobalConstantsBid.ColumnName_UNIQUE_ID, openingId, openingNode.Text);
                    if (info != null)
                        tag.OpeningInf = info[GlobalConstantsBid.ColumnName_OpeningInfo] as OpeningInfo;
                    openingNode.Tag = tag;
                    List<DataRow> openingRows = new List<DataRow>();
                    if (openingRow != null)
                        openingRows.Add(openingRow);
                    bidBrowser._treeRows[openingNode] = openingRows;
                    // The wall's list gathers its own row and each opening's row, so an opening
                    // listed twice under one wall adds its row twice.
                    wallRows.AddRange(openingRows);
                }
                bidBrowser._treeRows[wallNode] = wallRows;
                // After every group is processed, the root's list holds all wall and opening rows
                // that were found.
                bidBrowser._treeRows[rootNode].AddRange(wallRows);
            }
            rootNode.Expand();
            bidBrowser.treeView.EndUpdate();
        }

        // The element's category, family and type as the grid's row shows it, else its id.
        private static string NodeCaption(DataRow row, string id)
        {
            // For example, Category "Walls" and FamilyTypeName "Generic 200" give the caption
            // "Walls : Generic 200".
            ElementInfoCS info = row == null ? null : row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
            return info != null ? info.Category + " : " + info.FamilyTypeName : id;
        }
    }
}
