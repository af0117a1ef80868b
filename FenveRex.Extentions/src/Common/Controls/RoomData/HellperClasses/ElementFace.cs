/*
 * Holds a Revit Element, a Face, a material name and an optional point as public fields. The point
 * is null unless it is passed in.
 */
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls.RoomData.HellperClasses
{
    public class ElementFace
    {

        public Face face;
        public Element element;
        public string materialName;
        public XYZ pointOnFace;

        public ElementFace(Element element, Face face, string materialName, XYZ pointOnFace = null)
        {
            this.element = element;
            this.face = face;
            this.materialName = materialName;
            this.pointOnFace = pointOnFace;
        }
    }
}
