/*
 * Extension methods for checkbox tree nodes that keep parent and child check states consistent and
 * read selections and expansion state out of a tree. Checking cascades down through checkNodes and
 * back up through checkParents. Both rely on CountSelectedDescendantNodes, which counts only
 * checked leaves. GetLeafNodes and GetOnlySelected turn the checked state into a flat list of
 * leaves or a pruned copy of the tree. GetExpandedPaths and ExpandPath save and restore which
 * branches are open as FullPath strings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FenveRex.Extentions.ElementsFilter
{
    public static class TreeNodeExtensions
    {
        /// <summary>
        /// Copies this node's Checked value into every descendant, depth first.
        /// </summary>
        public static void checkNodes(this TreeNode node)
        {
            foreach (TreeNode child in node.Nodes)
            {
                child.Checked = node.Checked;
                checkNodes(child);
            }
        }

        public static void checkParents(this TreeNode node)
        {
            // A leaf counts itself, so it keeps its own state, while a branch becomes checked when
            // at least one leaf below it is checked. The walk then repeats for each ancestor up to
            // the root.
            node.Checked = node.CountSelectedDescendantNodes() > 0;
            if (node.Parent != null) node.Parent.checkParents();
        }

        public static IEnumerable<TreeNode> GetLeafNodes(this TreeNode rootNode)
        {
            return rootNode.GetLeafNodes(false);
        }


        public static IEnumerable<TreeNode> GetLeafNodes(this TreeNode rootNode, bool selectedOnly, bool treatFullAsLeafs = false)
        {
            List<TreeNode> result = new List<TreeNode>();

            // An unchecked root yields nothing when only selected nodes are wanted, so none of its
            // descendants are examined.
            if (selectedOnly && !rootNode.Checked) return result;

            // With selectedOnly and treatFullAsLeafs, a branch whose leaves are all checked is
            // returned as a single entry instead of being expanded into its leaves.
            if (rootNode.Nodes.Count > 0 && !(selectedOnly && treatFullAsLeafs
                && rootNode.CountAllDescendantNodes() == rootNode.CountSelectedDescendantNodes()))
            {
                foreach (TreeNode node in rootNode.Nodes)
                {
                    result.AddRange(node.GetLeafNodes(selectedOnly));
                }
            }
            else
                result.Add(rootNode);

            return result;
        }

        public static List<string> GetExpandedPaths(this TreeNode node)
        {
            List<string> result = new List<string>();
            // Yields the FullPath of the deepest expanded nodes only, so ExpandPath can reopen
            // every branch above each of them.
            if (!node.IsExpanded) return result;

            int expandedChildren = node.CountExpandedChildren();
            if (expandedChildren > 0)
            {
                foreach (TreeNode child in node.Nodes)
                {
                    result.AddRange(child.GetExpandedPaths());
                }
            }
            else
                result.Add(node.FullPath);

            return result;
        }

        private static int CountExpandedChildren(this TreeNode node)
        {
            int result = 0;
            foreach (TreeNode child in node.Nodes)
                result += child.IsExpanded ? 1 : 0;

            return result;
        }

        /// <summary>
        /// Counts leaves only, not intermediate nodes: a root with one child holding two leaves
        /// plus one direct leaf gives 3. A leaf itself gives 0.
        /// </summary>
        public static int CountAllDescendantNodes(this TreeNode node)
        {
            int result = 0;
            foreach (TreeNode child in node.Nodes)
            {
                if (child.Nodes.Count > 0)
                    result += child.CountAllDescendantNodes();
                else
                    result += 1;
            }
            return result;
        }

        public static int CountSelectedDescendantNodes(this TreeNode node)
        {
            int result = 0;
            if (node.Nodes.Count > 0)
            {
                foreach (TreeNode child in node.Nodes)
                    result += child.CountSelectedDescendantNodes();
            }
            else
                result = node.Checked ? 1 : 0;

            return result;
        }

        public static TreeNode GetOnlySelected(this TreeNode node, bool treatFullAsLeafs = false)
        {
            // The clone is emptied and refilled, so the copy keeps only the children that have a
            // checked leaf somewhere below them.
            TreeNode result = node.Clone() as TreeNode;
            result.Nodes.Clear();

            foreach (TreeNode child in node.Nodes)
            {
                // When treatFullAsLeafs is set, the node has a Tag, and all of its leaves are
                // checked, no children are added, so the copy ends as a leaf.
                if (child.CountSelectedDescendantNodes() > 0
                    && !(treatFullAsLeafs && node.Tag != null && (node.CountAllDescendantNodes() == node.CountSelectedDescendantNodes())))
                {
                    result.Nodes.Add(child.GetOnlySelected(treatFullAsLeafs));
                }
            }

            return result;
        }

        public static void ExpandPath(this TreeNode node, string path)
        {
            // Expands each node whose FullPath is a prefix of the given path and continues into
            // its children.
            if (path.StartsWith(node.FullPath))
            {
                node.Expand();
                foreach (TreeNode child in node.Nodes)
                    child.ExpandPath(path);
            }
        }

        /// <summary>
        /// Matches Name exactly and looks only at direct children.
        /// </summary>
        public static bool ContainsChild(this TreeNode node, string name)
        {
            bool result = false;
            foreach (TreeNode child in node.Nodes)
            {
                if (child.Name == name)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public static IEnumerable<TreeNode> GetChildren(this TreeNode node, string name)
        {
            List<TreeNode> result = new List<TreeNode>();
            foreach (TreeNode child in node.Nodes)
            {
                if (child.Name == name)
                    result.Add(child);
            }

            return result;
        }
    }
}
