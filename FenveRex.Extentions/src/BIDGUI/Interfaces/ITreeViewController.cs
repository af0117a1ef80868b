/*
 * The contract for a controller that can rebuild its tree view on request.
 */
namespace FenveRex.Extentions.BIDGUI.Interfaces
{
    public interface ITreeViewController
    {
        void UpdateTree();
    }
}
