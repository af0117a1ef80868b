// Stand-in for Autodesk.Revit.DB.ExtensibleStorage.Schema: the session's schema registry, and the
// entities that elements hold of each schema.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        private static readonly List<Schema> Registry = new List<Schema>();

        private readonly List<Field> fields = new List<Field>();
        private ConditionalWeakTable<Element, Entity> entities = new ConditionalWeakTable<Element, Entity>();

        internal Schema(Guid guid, string schemaName, string vendorId, string documentation, AccessLevel readAccessLevel, AccessLevel writeAccessLevel)
        {
            GUID = guid;
            SchemaName = schemaName;
            VendorId = vendorId;
            Documentation = documentation;
            ReadAccessLevel = readAccessLevel;
            WriteAccessLevel = writeAccessLevel;
        }

        public Guid GUID { get; }

        public string SchemaName { get; }

        public string VendorId { get; }

        public string Documentation { get; }

        internal AccessLevel ReadAccessLevel { get; }

        public AccessLevel WriteAccessLevel { get; }

        public static Schema Lookup(Guid guid)
        {
            lock (Registry)
                return Registry.FirstOrDefault(s => s.GUID == guid);
        }

        public static IList<Schema> ListSchemas()
        {
            lock (Registry)
                return Registry.ToList();
        }

        public static void EraseSchemaAndAllEntities(Schema schema, bool overrideWriteAccessWithUserPermission)
        {
            if (schema == null)
                throw new ArgumentNullException(nameof(schema));
            lock (Registry)
                Registry.Remove(schema);
            schema.entities = new ConditionalWeakTable<Element, Entity>();
        }

        // The stand-in enforces no access levels: every schema can be read.
        public bool ReadAccessGranted() => true;

        public Field GetField(string fieldName)
        {
            return fields.FirstOrDefault(f => f.FieldName == fieldName);
        }

        // Stand-in only: the fields in order (the model file writes them).
        internal IList<Field> Fields { get { return fields; } }

        internal void AddField(Field field)
        {
            fields.Add(field);
        }

        internal static void Register(Schema schema)
        {
            lock (Registry)
            {
                if (Registry.Any(s => s.GUID == schema.GUID))
                    throw new InvalidOperationException("A schema with the guid " + schema.GUID + " already exists.");
                Registry.Add(schema);
            }
        }

        // The entity the element holds of this schema: a copy, or an invalid entity when it holds none.
        internal Entity GetEntityOf(Element element)
        {
            Entity stored;
            return entities.TryGetValue(element, out stored) ? stored.Copy() : new Entity();
        }

        internal void SetEntityOf(Element element, Entity entity)
        {
            entities.Remove(element);
            entities.Add(element, entity.Copy());
        }

        // Stand-in only: a rollback gives the element back the entity it held, or none.
        internal void RestoreEntityOf(Element element, Entity entity)
        {
            entities.Remove(element);
            if (entity.IsValid())
                entities.Add(element, entity);
        }
    }
}
