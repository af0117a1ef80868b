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
            for (int i = 0; i < structure.layers.Count; i++)
                structure.layers[i].LayerId = i;
            return structure;
        }

        public static CompoundStructure CreateSingleLayerCompoundStructure(MaterialFunctionAssignment layerFunction, double width, ElementId materialId)
        {
            return CreateSimpleCompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer(width, layerFunction, materialId) });
        }

        // The stand-in's structures have no sweeps or reveals: nothing to clear.
        public void ClearWallSweeps(WallSweepType wallSweepType)
        {
        }

        /// <summary>
        /// Whether the layer lies in the core: the stand-in's core is the run of layers from the
        /// first structure layer to the last.
        /// </summary>
        public bool IsCoreLayer(int layerIdx)
        {
            int first = layers.FindIndex(l => l.Function == MaterialFunctionAssignment.Structure);
            int last = layers.FindLastIndex(l => l.Function == MaterialFunctionAssignment.Structure);
            return first >= 0 && layerIdx >= first && layerIdx <= last;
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
