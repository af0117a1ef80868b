/*
 * Switches off dynamic updating recorded in an extensible-storage entity on the project
 * information element. It clears both the overall flag and a map of per-extension flags. Nothing
 * happens when the schema is not loaded or the element has no valid entity, and exceptions are
 * swallowed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;

namespace FenveRex.Extentions.Common.REX
{
    public class RevitExtensionsDynamicUpdate
    {
        public static string ExtensionsDynamicUpdateSchemaGUID = "a374c6a6-0384-41a3-b052-7947262d222f";
        public static string FieldEnableDynamicUpdate = "EnableDynamicUpdate";
        public static string FieldEnableDynamicUpdateExtensions = "DynamicUpdateExtensions";

        /// <summary>
        /// SetEntity modifies the document, so Revit requires an open transaction around this call.
        /// </summary>
        public static void TurnOffRevitExtensionsDynamicUpdate(Document doc)
        {
            try
            {
                var schema = GetRevitExtensionsDynamicUpdateSchema();
                if (schema != null && doc != null && doc.ProjectInformation != null)
                {
                    var entity = doc.ProjectInformation.GetEntity(schema);
                    if (entity != null && entity.IsValid())
                    {
                        entity.Set(FieldEnableDynamicUpdate, false);
                        // The map field is replaced as a whole, so only the four keys set here
                        // remain stored, each as false.
                        IDictionary<string, bool> dict = new Dictionary<string, bool>();
                        dict["DReinfBeam"] = false;
                        dict["DReinfColumn"] = false;
                        dict["DReinfFootingSpread"] = false;
                        dict["DReinfWall"] = false;
                        entity.Set(FieldEnableDynamicUpdateExtensions, dict);
                        doc.ProjectInformation.SetEntity(entity);
                    }
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Schema.Lookup returns null when no schema with this GUID is in memory, which makes the
        /// caller do nothing.
        /// </summary>
        public static Schema GetRevitExtensionsDynamicUpdateSchema()
        {
            return Schema.Lookup(new Guid(ExtensionsDynamicUpdateSchemaGUID));
        }
    }
}
