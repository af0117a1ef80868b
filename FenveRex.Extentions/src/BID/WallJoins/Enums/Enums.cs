/*
 * Three enums that classify wall joins: how two walls connect, which end of a wall is meant (with
 * -1 for Invalid), and how a wall is shortened or lengthened.
 */
namespace FenveRex.Extentions.BID.WallJoins.Enums
{
    public enum WallConnectionType
    {
        EndToEnd = 0,
        TType = 1,
        EndToEndWithGap = 2,
        NoConnection = 3
    }

    public enum WallEndType
    {
        Invalid = -1,
        Start = 0,
        End = 1,
        Midlle = 2
    }

    public enum WallShorteningType
    {
        AtStartPoint = 0,
        AtEndPoint = 1,
        AtBothEnds = 2,
        ShorthenOneEnd = 3,
        LenthenOneEnd = 4
    }
}
