using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using FenveRex.Extentions.BID.WallJoins.Enums;
using FenveRex.Extentions.Common.FormSettings;
using NordeMex.DebugUtilities;
using NordeMex.Utilities.SerializationUtils;

namespace FenveRex.Extentions.BID.WallJoins
{
    /// <summary>
    /// Keeps on each wall, in the model's extensible storage, what the wall join tools changed at its ends
    /// (WallEnds.wallEnds as XML), so that an end can be reversed or its gap changed later.
    /// </summary>
    public static class WallJoinsPersistance
    {
        static Guid _schemaGuid = new Guid("7C4E2A51-93D8-4F6B-B1E0-5A2C9D84F316");
        static string _schemaName = "tools4Revit_WallJoins";
        static string _documentation = "Schema for the wall ends changed by the wall join tools.";
        static string _fieldName = "WallEnds";

        private static Schema GetOrCreateSchema()
        {
            Schema schema = Schema.Lookup(_schemaGuid);
            if (schema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(_schemaGuid);
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
                schemaBuilder.SetVendorId("AGAC");
                schemaBuilder.SetSchemaName(_schemaName);
                schemaBuilder.SetDocumentation(_documentation);
                FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField(_fieldName, typeof(string));
                fieldBuilder.SetDocumentation(_documentation);
                schema = schemaBuilder.Finish();
            }
            return schema;
        }

        /// <summary>
        /// The wall's stored ends, with its present id and location curve; null when nothing is stored on it.
        /// </summary>
        public static WallEnds GetWallJoinInformation(Wall wall)
        {
            try
            {
                Schema schema = Schema.Lookup(_schemaGuid);
                if (wall == null || schema == null)
                    return null;
                Entity entity = wall.GetEntity(schema);
                if (entity == null || !entity.IsValid())
                    return null;
                var ends = Serializer.DeserializeXml(entity.Get<string>(_fieldName), typeof(SerializableDictionary<WallEndType, WallEndInformation>)) as SerializableDictionary<WallEndType, WallEndInformation>;
                if (ends == null)
                    return null;
                return new WallEnds(wall) { wallEnds = ends };
            }
            catch (Exception exception)
            {
                DebugUtils.WriteLine("  GetWallJoinInformation(Wall wall)  ", exception);
            }
            return null;
        }

        /// <summary>
        /// Stores the ends on the wall (a transaction must be open).
        /// </summary>
        public static void SetWallJoinInformation(Wall wall, WallEnds wallEnds)
        {
            Entity entity = new Entity(GetOrCreateSchema());
            entity.Set<string>(_fieldName, Serializer.SerializeXml(wallEnds.wallEnds ?? new SerializableDictionary<WallEndType, WallEndInformation>()));
            wall.SetEntity(entity);
        }
    }
}
