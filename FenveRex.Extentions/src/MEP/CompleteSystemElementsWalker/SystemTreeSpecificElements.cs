using System.Collections.Generic;

namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// Element ids that the range analysis collects while it walks a tree: the sprinkler leaves
    /// (skipped with their subtree) and the range pipes found.
    /// </summary>
    public class SystemTreeSpecificElements
    {
        public List<int> sprinklerLeaves = new List<int>();
        public List<int> rangePipes = new List<int>();
    }
}
