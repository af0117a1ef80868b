// Stand-in for Autodesk.Revit.DB.Analysis.EnergyAnalysisOpening (Revit): an analytical opening of
// the energy model, made from a door or window: a vertical rectangle as wide as the larger
// horizontal side of the element's bounding box and as high as the box.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisOpening : Element
    {
        private readonly Polyloop _polyloop;

        internal EnergyAnalysisOpening(ElementId originatingElementId, BoundingBoxXYZ box)
        {
            OriginatingElementId = new LinkElementId(originatingElementId);
            XYZ min = box.Min, max = box.Max;
            // Along X when the box is wider in X, else along Y, at the box's middle.
            XYZ a, b;
            if (max.X - min.X >= max.Y - min.Y)
            {
                double y = (min.Y + max.Y) / 2;
                a = new XYZ(min.X, y, min.Z);
                b = new XYZ(max.X, y, min.Z);
            }
            else
            {
                double x = (min.X + max.X) / 2;
                a = new XYZ(x, min.Y, min.Z);
                b = new XYZ(x, max.Y, min.Z);
            }
            XYZ up = new XYZ(0, 0, max.Z - min.Z);
            _polyloop = new Polyloop(new List<XYZ> { a, b, b + up, a + up });
        }

        /// <summary>The door or window that the opening stands for.</summary>
        public LinkElementId OriginatingElementId { get; private set; }

        public Polyloop GetPolyloop()
        {
            return _polyloop;
        }
    }
}
