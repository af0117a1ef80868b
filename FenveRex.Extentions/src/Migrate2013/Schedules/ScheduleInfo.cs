/*
 * Carries a configuration identifier and stores itself as XML on a Revit schedule view through
 * extensible storage. It uses the schema and field name provided by ScheduleInfoDataPersistance,
 * which later reads the XML back to find the schedule by that identifier.
 */
using FenveRex.Extentions.Utilities;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;


namespace FenveRex.Extentions.Migrate2013.Schedules
{
    public class ScheduleInfo
    {
        string _configurationUID;
        public string ConfigurationUID
        {
            get { return _configurationUID; }
            set { _configurationUID = value; }
        }
        public ScheduleInfo()
        {

        }

        public ScheduleInfo(string configurationUID)
        {
            _configurationUID = configurationUID;
        }
        /// <summary>
        /// For Schedules
        /// </summary>
        /// <param name="viewSchedule"></param>
        public void PersistOn(ViewSchedule viewSchedule)
        {
            Schema schema = ScheduleInfoDataPersistance.GetOrCreateSchema();
            if (schema != null)
            {
                Entity entity = new Entity(schema);
                Entity existingEntity = viewSchedule.GetEntity(schema);
                IDictionary<string, string> collectionOfValues = new Dictionary<string, string>();
                Field field = schema.GetField(ScheduleInfoDataPersistance.FieldName);
                // Reusing an existing entity keeps any other keys already in its string map;
                // otherwise a fresh empty map is written.
                if (existingEntity.IsValid())
                {
                    entity = existingEntity;
                    collectionOfValues = entity.Get<IDictionary<string, string>>(field);
                }

                if (collectionOfValues.ContainsKey(ScheduleInfoDataPersistance.FieldName))
                {
                    collectionOfValues[ScheduleInfoDataPersistance.FieldName] = Serializer.SerializeXml(this);
                }
                else
                {
                    collectionOfValues.Add(ScheduleInfoDataPersistance.FieldName, Serializer.SerializeXml(this));
                }
                entity.Set(field, collectionOfValues);
                // SetEntity changes the document, so Revit requires an open transaction around
                // this call; if no schema could be had above, nothing is stored.
                viewSchedule.SetEntity(entity);
            }

        }
    }
}
