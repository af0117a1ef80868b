// Stand-in for AcProducts.DataBase.Product.WallMaterials, the maker's wall finish lookup (not shipped):
// the material of a wall's outer layer on either side, read from the layers of its wall type.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace AcProducts.DataBase.Product
{
    public static class WallMaterials
    {
        /// <summary>
        /// The name of the material of the wall type's last (interior) layer, with its id in materialId; null,
        /// with id -1, when the type has no layers or that layer has no material.
        /// </summary>
        public static string GetWallInteriorMaterial(ref Wall wall, ref int materialId)
        {
            IList<CompoundStructureLayer> layers = Layers(wall);
            return Material(wall, layers.Count == 0 ? null : layers[layers.Count - 1], ref materialId);
        }

        /// <summary>
        /// The name of the material of the wall type's first (exterior) layer, with its id in materialId; null,
        /// with id -1, when the type has no layers or that layer has no material.
        /// </summary>
        public static string GetWallExteriorMaterial(ref Wall wall, ref int materialId)
        {
            IList<CompoundStructureLayer> layers = Layers(wall);
            return Material(wall, layers.Count == 0 ? null : layers[0], ref materialId);
        }

        private static IList<CompoundStructureLayer> Layers(Wall wall)
        {
            WallType type = wall == null ? null : wall.WallType;
            CompoundStructure structure = type == null ? null : type.GetCompoundStructure();
            return structure == null ? new List<CompoundStructureLayer>() : structure.GetLayers();
        }

        private static string Material(Wall wall, CompoundStructureLayer layer, ref int materialId)
        {
            Material material = layer == null || layer.MaterialId == null ? null
                : wall.Document.GetElement(layer.MaterialId) as Material;
            if (material == null)
            {
                materialId = ElementId.InvalidElementId.IntegerValue;
                return null;
            }
            materialId = material.Id.IntegerValue;
            return material.Name;
        }
    }
}
