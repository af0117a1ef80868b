// Stand-in for Autodesk.Revit.DB.Segment (Revit): a segment (pipe stock) and the sizes it comes in.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Segment : Element
    {
        private readonly List<MEPSize> _sizes = new List<MEPSize>();

        internal Segment() { }

        public ICollection<MEPSize> GetSizes()
        {
            return _sizes.OrderBy(s => s.NominalDiameter).ToList();
        }

        public void AddSize(MEPSize size)
        {
            if (_sizes.Any(s => System.Math.Abs(s.NominalDiameter - size.NominalDiameter) < 1e-9))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The segment already has this size.");
            _sizes.Add(size);
        }
    }
}
