/*
 * Sixteen compass points, numbered clockwise from N = 1 to NNW = 16, plus INVALID = -1. The
 * default value 0 matches no member.
 */
namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands
{
    public enum Orientation
    {
        N = 1,
        NNE = 2,
        NE = 3,
        ENE = 4,
        E = 5,
        ESE = 6,
        SE = 7,
        SSE = 8,
        S = 9,
        SSW = 10,
        SW = 11,
        WSW = 12,
        W = 13,
        WNW = 14,
        NW = 15,
        NNW = 16,
        INVALID = -1
    }
}
