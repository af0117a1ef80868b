/*
 * Wraps a public list of ElementFace entries that starts empty. Add accepts either a ready entry
 * or its parts, and when built from parts the point on the face is null.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls.RoomData.HellperClasses
{
    public class ElementFaceList
    {
        public List<ElementFace> ElementFaces;

        public ElementFaceList()
        {
            this.ElementFaces = new List<ElementFace>();
        }

        public void Add(ElementFace ef)
        {
            this.ElementFaces.Add(ef);
        }

        public void Add(Element element, Face face, string materialName)
        {
            this.ElementFaces.Add(new ElementFace(element, face, materialName, null));
        }

    }
}
