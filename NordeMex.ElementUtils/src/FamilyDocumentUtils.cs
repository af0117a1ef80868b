/*
 * Creates family instances in a family document through one batch call and returns the created
 * elements as an ElementSet.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;

namespace NordeMex.ElementUtils
{
    public class FamilyDocumentUtils
    {
        public static ElementSet NewInstances(Document familyDocument, List<Autodesk.Revit.Creation.FamilyInstanceCreationData> familyInstanceCreationData)
        {
            // Stays null until a created element is resolved, so no created ids, no resolvable
            // elements or any exception all return null instead of an empty set.
            ElementSet procElements = null;
            try
            {
                var ids = familyDocument.FamilyCreate.NewFamilyInstances2(familyInstanceCreationData);
                if (ids != null && ids.Count > 0)
                {
                    foreach (ElementId id in ids)
                    {
                        // Ids that the lookup cannot resolve are skipped.
                        Element el = CollectorUtils.GetElement(familyDocument, id);
                        if (el != null)
                        {
                            if (procElements == null)
                                procElements = new ElementSet();
                            procElements.Insert(el);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
               DebugUtils.WriteLine(" NewInstances(Document familyDocument, List<Autodesk.Revit.Creation.FamilyInstanceCreationData> familyInstanceCreationData)  ", ex);
            }
            return procElements;
        }

    }
}
