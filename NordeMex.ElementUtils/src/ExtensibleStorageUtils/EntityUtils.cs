/*
 * Copies Extensible Storage entities onto Revit elements. GetAllEntities collects from one element
 * the valid entity of each loaded schema it may read. The SetEntities overloads write a list of
 * entities to one element, or to each element of a list, skipping schemas whose GUID is in the
 * exclusion list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace NordeMex.ElementUtils.ExtensibleStorageUtils
{
    public class EntityUtils
    {
        /// <summary>
        /// Checks every schema loaded in the session and skips those without read access. A null
        /// element gives an empty list, never null.
        /// </summary>
        public static List<Entity> GetAllEntities(Element element)
        {
            List<Entity> returnList = new List<Entity>();
            if (element != null)
            {
                var schemas = Schema.ListSchemas();
                if (schemas != null)
                {
                    foreach (Schema schema in schemas)
                    {
                        if (schema != null && schema.ReadAccessGranted())
                        {
                            var entity = element.GetEntity(schema);
                            if (entity != null && entity.IsValid())
                            {
                                returnList.Add(entity);
                            }
                        }
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// Both list overloads pass each element to the single-element version; a null element list
        /// or entity list does nothing.
        /// </summary>
        public static void SetEntities(List<Element> elements, List<Entity> entities, List<string> excludeEntityGuids)
        {
            if (elements != null && entities != null)
            {
                foreach (Element element in elements)
                {
                    SetEntities(element, entities, excludeEntityGuids);
                }
            }
        }
        public static void SetEntities(List<FamilyInstance> elements, List<Entity> entities, List<string> excludeEntityGuids)
        {
            if (elements != null && entities != null)
            {
                foreach (Element element in elements)
                {
                    SetEntities(element, entities, excludeEntityGuids);
                }
            }
        }

        /// <summary>
        /// Writes entities in list order, so a later entity of the same schema replaces an earlier
        /// one. Exclusion GUIDs are compared after upper-casing, so lower- and upper-case forms
        /// both match. A SetEntity that throws is logged, and the remaining entities are still
        /// tried.
        /// </summary>
        public static void SetEntities(Element element, List<Entity> entities, List<string> excludeEntityGuids)
        {
            if (element != null && entities != null)
            {
                foreach (Entity entity in entities)
                {
                    if (entity != null && entity.IsValid())
                    {
                        try
                        {
                            if (excludeEntityGuids != null && excludeEntityGuids.Count > 0)
                            {
                                if (excludeEntityGuids.Any(x => x.ToUpper() == entity.Schema.GUID.ToString().ToUpper()))
                                {

                                    continue;
                                }
                            }
                            element.SetEntity(entity);
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.DebugUtils.WriteLine(ex);
                        }
                    }
                }
            }
        }
    }
}
