/*
 * The contract for a form that applies a row filter from a tree node.
 */
using System.Windows.Forms;

namespace FenveRex.Extentions.Common.Interfaces
{
    public interface IBidBrowserForm
    {
        void SetRowFilter(TreeNode node);
    }
}
