/*
 * Links one grouping node to the next through NextLevelInfo, forming a singly linked chain.
 */
namespace FenveRex.Extentions.ElementsFilter
{
    public class GroupingNodeInfo
    {
        #region Current Properties

        public GroupingNodeInfo NextLevelInfo { get; set; }

        public string filterTypeString { get; set; }

        #endregion
    }
}
