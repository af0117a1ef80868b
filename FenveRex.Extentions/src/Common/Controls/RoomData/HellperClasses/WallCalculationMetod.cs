/*
 * Wall calculation methods numbered from 1, so the default value 0 matches no member.
 */
namespace FenveRex.Extentions.Common.Controls.RoomData.HellperClasses
{
    public enum WallCalculationMetod
    {
        Room = 1,
        LessWall = 2,
        CeilingHeight = 3
    }
}
