/*
 * The contract for rebuilding a tree view from a given list of grouping field names.
 */
using System.Collections.Generic;

namespace FenveRex.Extentions.Common.Controls.Modify3.Interfaces
{
    public interface ITreeViewController
    {
        void UpdateTree(List<string> groupFields);
    }
}
