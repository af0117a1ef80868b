// Stand-in for Autodesk.Revit.DB.CompoundStructureLayer: one layer of a compound structure.
namespace Autodesk.Revit.DB
{
    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        public double Width { get; set; }

        public MaterialFunctionAssignment Function { get; set; }

        public ElementId MaterialId { get; set; }

        /// <summary>The layer's index in its compound structure, from the exterior.</summary>
        public int LayerId { get; internal set; }
    }
}
