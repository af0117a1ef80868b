/*
 * Chooses between an 8-point and a 16-point compass.
 */
namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm
{
    public enum CompassType
    {
        c8Point = 0,
        c16Point = 1
    }
}
