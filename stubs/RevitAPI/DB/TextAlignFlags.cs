// Stand-in for Autodesk.Revit.DB.TextAlignFlags: text alignment flags (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum TextAlignFlags
    {
        TEF_ALIGN_LEFT = 64,
        TEF_ALIGN_CENTER = 128,
        TEF_ALIGN_RIGHT = 256
    }
}
