namespace FenveRex.Extentions.CutOpening.PersistenceData
{
    using System;
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;

    using NordeMex.ElementUtils.ExtensibleStorageUtils;
    using NordeMex.ElementUtils.PersistanceUtils;
    using static NordeMex.Geometry.BoundingBoxUtils;

    using FenveRex.Extentions.Common.Openings;
    using FenveRex.Extentions.Utilities;
    using System.Xml.Serialization;
    using Autodesk.Revit.DB.Structure;
    using FenveRex.UnitUtilities;
    using NordeMex.Utilities;
    using NordeMex.Utilities.SerializationUtils;

    public class StructuralElementPairCollection
    {
        #region Constructors

        public StructuralElementPairCollection()
        {

        }

        public StructuralElementPairCollection(List<ElementPair> elementPairs)
            : this()
        {
            ElementPairs = elementPairs;
        }
        #endregion
        #region Extensible storage utilities

        /// <summary>
        /// The schema statics are marked XmlIgnore so they are not written into the stored XML.
        /// </summary>
        [XmlIgnore]
        public static string Schema_Name = "CutOpeningStructuralOpeningsDataSchema";

        /// <summary>
        /// Data Field name
        /// </summary>
        [XmlIgnore]
        public static string FieldName = "CutOpeningStructuralOpeningsDataField";

        /// <summary>
        /// The Schems documentation.
        /// </summary>
        [XmlIgnore]
        public static string Schema_Documentation = "Schema for structural Openings and accosiated Element Support";

        /// <summary>
        /// Schema GUID, Generate from Developer Comand Prompt for Vs Utility: 
        /// 1. Can be genrated by developer command prrompt for Visual Sudio Utility-> open up developer command prompt --->
        ///  command  -> guidgen
        ///  http://www.guidgen.com/ -> C# format
        /// </summary>
        [XmlIgnore]
        public static string Schema_GUID = "757CC49F-1D88-42C9-B2FE-C5C208EF94E1";


        private List<ElementPair> _elementPairs;
        public List<ElementPair> ElementPairs
        {
            // Created on first read so callers and XML deserialization never see a null list.
            get { return _elementPairs ?? (_elementPairs = new List<ElementPair>()); }
            set { _elementPairs = value; }
        }

        /// <summary>
        /// Merges the supplied pairs into the pairs stored in the document and saves the result
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="elementPairs">Pairs to add, update or delete</param>
        public static void SaveElementPairs(Document doc, List<ElementPair> elementPairs)
        {

            // Read Pairs from doc
            var storedPairs = ReadElementPairCollectionForDocument(doc);
            // Update
            UpdateElementPairEntries(elementPairs, ref storedPairs);
            // Save
            if (storedPairs != null)
            {
                // The merged list is written even when empty, so a merge that deletes
                // every stored pair clears the stored data.
                var openingFormworkPairCollection = new StructuralElementPairCollection(storedPairs);
                openingFormworkPairCollection.WriteElementPairCollectionForDocument(doc);
            }
        }

        /// <summary>
        /// existingPairs is a ref because a null stored list is replaced by the incoming list
        /// itself, not by a copy; later edits to either list affect the other.
        /// </summary>
        public static void UpdateElementPairEntries(List<ElementPair> elementPairs, ref List<ElementPair> existingPairs)
        {
            // If no pairs to update we exit 
            if (elementPairs.IsNullOrEmpty()) { return; }
            // if we don't have any existing pairs, we return same one
            if (existingPairs == null) { existingPairs = elementPairs; return; }

            // Pairs are applied in list order, so a Delete and an update for the same GUID in one
            // call end with whichever comes last.
            foreach (var pair in elementPairs)
            {
                // Explicetli remove now
                if (pair.PairStateType == ElementChangeType.Delete)
                {
                    // Deletes are matched by PairGuid without regard to case, and every stored
                    // pair with that GUID is removed; a GUID that is not stored is simply ignored.
                    existingPairs.RemoveAll(x => x.PairGuid.ToLower() == pair.PairGuid.ToLower());
                    continue;
                }
                // Update Elements
                var index = existingPairs.FindIndex(x => x.PairGuid.ToLower() == pair.PairGuid.ToLower());
                // Only the first stored pair with a matching GUID (case-insensitive) is replaced;
                // any later duplicates stay as they are.
                if (index > -1)
                {
                    // Update my entry
                    existingPairs[index] = pair;
                }
                else
                {
                    // Add as new
                    existingPairs.Add(pair);
                }
            }
        }

        /// <summary>
        /// Checks if Revit element are actual when we return from Revit Transaction
        /// </summary>
        /// <returns></returns>
        public static List<ElementPair> CheckPairsForInvalidAfterTransactionCommit(List<ElementPair> elementPairsForCheck)
        {
            // Always returns a list, empty when the input is null or empty, never null.
            var elementPairsToReturn = new List<ElementPair>();
            // fast failing 
            if (elementPairsForCheck.IsNullOrEmptyIList()) { return elementPairsToReturn; }

            foreach (var pair in elementPairsForCheck)
            {
                // Touching oElement on a pair whose element is gone can throw; such a pair is
                // skipped and so left out of the result.
                try
                {
                    // Null pairs are dropped from the result rather than passed through.
                    if (pair != null)
                    {
                        // We know this element needed to be deleted anyway, so we just pass it through
                        if (pair.PairStateType == ElementChangeType.Delete ||
                            // refere to our support element and check if it valid
                            (pair.oElement != null && pair.oElement.Id != ElementId.InvalidElementId))
                        {
                            // Delete pairs are kept even when their element no longer exists, so
                            // the following merge can still remove them from storage.
                            elementPairsToReturn.Add(pair);
                        }
                    }
                }
                catch
                {
                    // element gone unvalid 
                }
            }

            // Return Pairs
            return elementPairsToReturn;
        }

        /// <summary>
        /// Read Storage Entized for document
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <returns>Null or actual enteties</returns>
        public static List<ElementPair> ReadElementPairCollectionForDocument(Document doc)
        {
            try
            {
                var schemaEntity = GetSchemaEntity(doc);
                // Entity missing or unvalid
                if (schemaEntity == null || !schemaEntity.IsValid()) { return null; }
                // The whole collection is stored as one XML string in a single field of the
                // entity.
                var storedXml = schemaEntity.Get<string>(FieldName);

                // A parse failure throws and is caught below, so corrupt or old-format XML reads
                // as "no data" rather than stopping the save.
                var collection = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(storedXml, typeof(StructuralElementPairCollection)) as StructuralElementPairCollection;
                if (collection != null)
                {
                    return collection.ElementPairs;
                }
            }
            catch
            {
                // Never mind this excetion
            }

            // We dont have any data here
            return null;
        }

        /// <summary>
        /// Gets/Creates schema used to store element options
        /// </summary>
        /// <returns>Schema</returns>
        public static Schema GetOrCreateSchema()
        {
            return SchemaUtils.GetOrCreateSchema(Schema_Name, new Guid(Schema_GUID), FieldName, Schema_Documentation);
        }

        /// <summary>
        /// Writes to the DataStorage that already holds this schema, creating one only when none
        /// exists, so repeated saves replace the entity instead of adding new storage elements.
        /// Must run inside an open Revit transaction.
        /// </summary>
        public void WriteElementPairCollectionForDocument(Document doc)
        {
            var dataStorage = GetSettingsDataStorage(doc);

            // Create a new DataStorage in the selected Document if NONE is found in Document
            if (dataStorage == null)
            {
                dataStorage = DataStorage.Create(doc);
            }

            // GetOrCreateSchema returns the schema already registered for this GUID when there is
            // one, so the field name and type stay the same between sessions.
            var entity = new Entity(GetOrCreateSchema());

            // create serializer and serialize object
            entity.Set(FieldName, FenveRex.Extentions.Utilities.Serializer.SerializeXml(this));

            dataStorage.SetEntity(entity);
        }

        /// <summary>
        /// Gets the data storage that holds an entity of this schema
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <returns>The data storage or null</returns>
        private DataStorage GetSettingsDataStorage(Document doc)
        {
            var fec = new FilteredElementCollector(doc);
            var collectorDataStorage = fec.OfClass(typeof(DataStorage));

            // Checks every DataStorage in the document and returns the first one whose entity
            // belongs to Schema_GUID, comparing without regard to case.
            foreach (DataStorage itemDs in collectorDataStorage)
            {
                var schemaEntity = itemDs.GetEntity(GetOrCreateSchema());
                if (schemaEntity != null)
                {
                    if (schemaEntity == null || schemaEntity.IsValid())
                    {
                        var schemaVersionGuid = schemaEntity.SchemaGUID;

                        // Found our SCHEMA version
                        if (schemaVersionGuid.ToString().ToLower() == Schema_GUID.ToLower())
                        {
                            // Return Item with our SCHEMA
                            return itemDs;
                        }
                    }
                }
            }

            // We have found nothing
            return null;
        }

        public static Entity GetSchemaEntity(Document doc)
        {
            var schema = GetOrCreateSchema();
            // When no schema can be obtained, the caller gets null and this is treated as if
            // nothing had been stored.
            return schema != null ? DataStorageUtils.GetSchemaEntity(doc, schema) : null;
        }

        #endregion
    }
}
