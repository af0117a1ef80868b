namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// The tag of a tree node that stands for a command of the hosting form rather than a group of
    /// rows: selecting it hands the node to the form (ITreeViewNodeCommandsProceeder).
    /// </summary>
    public class TreeViewNodeCommands
    {
    }
}
