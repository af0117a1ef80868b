namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// What the sprinkler range analysis finds for one node of a system tree: the role of a pipe
    /// (distribution, range, sprinkler arm), the role of a fitting, how a range joins its
    /// distribution pipe, and how many sprinklers a range feeds.
    /// </summary>
    public class SystemTreeElementAdditionalInfo
    {
        public PipeAssignedType PipeAssignedType = PipeAssignedType.Undefined;
        public FittingType FittingType = FittingType.Undefined;
        public RangeConnectionType RangeConnectionType = RangeConnectionType.Unknown;
        public int RangeSprinklerCount;
    }

    public enum PipeAssignedType
    {
        Undefined = 0,
        Distribution = 1,
        Range = 2,
        Sprinkler = 3
    }

    public enum FittingType
    {
        Undefined = 0,
        Range = 1,
        OnRange = 2,
        Sprinkler = 3
    }

    /// <summary>
    /// How a range joins the distribution pipe: from one side, or at its centre (ranges on both
    /// sides).
    /// </summary>
    public enum RangeConnectionType
    {
        Unknown = 0,
        Sided = 1,
        Centerd = 2
    }
}
