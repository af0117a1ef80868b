/*
 * Handles a tree node selection. The grid is passed by ref, so the handler may replace it.
 */
using System.Windows.Forms;

namespace FenveRex.Extentions.Common.Interfaces
{
    public interface ITreeViewNodeCommandsProceeder
    {
        void AfterSelect(ref DataGridView dataGridView, TreeNode node);
    }
}
