/*
 * Returns the Name of a document's ProjectInformation. Returns an empty string when
 * ProjectInformation is null or reading it throws, for example with a null document, which is
 * logged.
 */
using Autodesk.Revit.DB;
using System;

namespace NordeMex.ElementUtils
{
    public class ProjectInfoUtils
    {
        public static string GetProjectInformationName(Autodesk.Revit.DB.Document document)
        {
            try
            {
                if (document.ProjectInformation != null)
                {
                    return document.ProjectInformation.Name;
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetProjectInformationName(Document document)  ", ex);
            }
            return "";
        }
    }
}
