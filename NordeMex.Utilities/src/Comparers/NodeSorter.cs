/*
 * Orders TreeNode objects by their Text via string.Compare, except that two nodes without child
 * nodes compare equal.
 */
using System.Collections;
using System.Windows.Forms;
namespace NordeMex.Utilities.Comparers
{
    public class NodeSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            TreeNode tx = x as TreeNode;
            TreeNode ty = y as TreeNode;

            // Pairs of leaves stay unordered; any pair with at least one node that has children is
            // ordered by text.
            if (!HasChildNodes(tx) && !HasChildNodes(ty))
            {
                return 0;
            }
            
            return string.Compare(tx.Text, ty.Text);
        }

        public bool HasChildNodes(TreeNode node)
        {
            try
            {
                if (node != null && node.Nodes != null && node.Nodes.Count > 0)
                    return true;
                return false;
            }
            catch
            {

            }
            return false;
        }

    }
}
