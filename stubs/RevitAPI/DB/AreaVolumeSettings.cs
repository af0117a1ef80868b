// Stand-in for Autodesk.Revit.DB.AreaVolumeSettings: the area and volume computation settings of a document.
namespace Autodesk.Revit.DB
{
    public class AreaVolumeSettings : Element
    {
    }
}
