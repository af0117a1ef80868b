/*
 * Writes extensible storage entities onto a DataStorage element and reads them back. A string
 * field goes under a schema made from a GUID string; it is found by GUID, by a search of the
 * document and among the element's entities, then erased together with its schema. Double and XYZ
 * fields go on schemas created with length units.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using NordeMex.ElementUtils.ExtensibleStorageUtils;
using NordeMex.ElementUtils.PersistanceUtils;
using Xunit;

namespace Tests.ElementUtils
{
    public class StorageTests
    {
        [Fact]
        public void ValuesAreWrittenToTheModelReadBackAndErased()
        {
            var doc = Model.Open();
            // A new GUID on each run, so the schema never clashes with one already registered in
            // the same process.
            string guid = Guid.NewGuid().ToString();
            var storage = new DataStorage();
            doc.Change(() =>
            {
                doc.AddElement(storage);
                // The storage element is added to the document before the entity is set on it,
                // both inside one transaction.
                SchemaUtils.SetSchemaEntity(storage, "Owner", "Team A", "Ownership", guid);
            });

            Schema schema = SchemaUtils.GetSchema(new Guid(guid));
            Assert.Equal("Team A", SchemaUtils.GetEntityValueString(schema, storage, "Owner"));
            Assert.Equal("Team A", DataStorageUtils.GetSchemaEntity(doc, schema).Get<string>("Owner"));
            Assert.Single(EntityUtils.GetAllEntities(storage), e => e.Schema == schema);

            SchemaUtils.EraseSchemaAndAllEntities(guid);
            Assert.Null(SchemaUtils.GetSchema(new Guid(guid)));
            // Erasing the schema also removes its entity from the element, so reading it gives an
            // invalid entity.
            Assert.False(storage.GetEntity(schema).IsValid());
        }

        [Fact]
        public void FloatingPointValuesAreStoredOnFieldsWithUnits()
        {
            var doc = Model.Open();
            var storage = new DataStorage();
            // The schemas are created outside the transaction; only the entity writes below run
            // inside it.
            Schema flow = SchemaUtils.CreateSchema("Flow", Guid.NewGuid(), UnitType.UT_Length, "Flow", null, typeof(double));
            Schema origin = SchemaUtils.CreateSchema("Origin", Guid.NewGuid(), UnitType.UT_Length, "Origin", null, typeof(XYZ));
            doc.Change(() =>
            {
                doc.AddElement(storage);
                SchemaUtils.SetSchemaEntity(flow, storage, "Flow", 2.5);
                SchemaUtils.SetSchemaEntity(origin, storage, "Origin", new XYZ(1, 2, 3));
            });

            Assert.Equal(2.5, storage.GetEntity(flow).Get<double>("Flow"));
            // Checks one component of the stored point, enough to show the XYZ was written and
            // read back.
            Assert.Equal(2, storage.GetEntity(origin).Get<XYZ>("Origin").Y);
        }
    }
}
