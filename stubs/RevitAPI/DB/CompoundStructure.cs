// Stand-in for Autodesk.Revit.DB.CompoundStructure: the layers of a wall, floor or roof type, from
// the exterior (top) inwards.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CompoundStructure
    {
        private readonly List<CompoundStructureLayer> layers = new List<CompoundStructureLayer>();

        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers)
        {
            var structure = new CompoundStructure();
            structure.layers.AddRange(layers);
            return structure;
        }

        public static CompoundStructure CreateSingleLayerCompoundStructure(MaterialFunctionAssignment layerFunction, double width, ElementId materialId)
        {
            return CreateSimpleCompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer(width, layerFunction, materialId) });
        }

        /// <summary>The sum of the layers' widths.</summary>
        public double GetWidth()
        {
            double width = 0;
            foreach (var layer in layers)
                width += layer.Width;
            return width;
        }

        public IList<CompoundStructureLayer> GetLayers()
        {
            return new List<CompoundStructureLayer>(layers);
        }
    }
}
