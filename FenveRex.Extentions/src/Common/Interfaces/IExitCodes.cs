/*
 * The contract for a single call that closes a data refresh.
 */
namespace FenveRex.Extentions.Common.Interfaces
{
    public interface IExitCodes
    {
        void CloseDataRefresh();
    }
}
