using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace NordeMex.ElementUtils
{
    public static class SharedParameterUtils
    {
        public static void CreateNewSharedParametersFile(string sharedParametersFile)
        {
            if (!File.Exists(sharedParametersFile))
            {
                File.WriteAllText(sharedParametersFile, string.Empty, System.Text.Encoding.Unicode);
            }
        }

        public static Autodesk.Revit.DB.Parameter GetSharedParameterFromProject(Autodesk.Revit.DB.Document document, string parameterName)
        {
            try
            {
                Autodesk.Revit.DB.BindingMap map = document.ParameterBindings;
                Autodesk.Revit.DB.DefinitionBindingMapIterator it = null;
                it = map.ForwardIterator();
                while (it.MoveNext())
                {
                    if (it.Key != null)
                    {
                        if (it.Key.Name == parameterName)
                        {
                            Autodesk.Revit.DB.CategorySet output = null;
                            Autodesk.Revit.DB.InstanceBinding ib = it.Current as Autodesk.Revit.DB.InstanceBinding;
                            Autodesk.Revit.DB.TypeBinding tb = null;

                            if (ib != null)
                            {
                                output = ib.Categories;
                            }
                            else
                            {
                                tb = it.Current as Autodesk.Revit.DB.TypeBinding;
                                if (tb != null)
                                {
                                    output = tb.Categories;
                                }
                            }

                            if (output != null)
                            {
                                foreach (Autodesk.Revit.DB.Category c in output)
                                {
                                    if (c.AllowsBoundParameters)
                                    {
                                        try
                                        {
                                            Autodesk.Revit.DB.FilteredElementCollector coll = new Autodesk.Revit.DB.FilteredElementCollector(document);

                                            List<Autodesk.Revit.DB.Element> elems = null;

                                            if (tb == null)
                                            {
                                                elems = coll.WhereElementIsNotElementType().OfCategoryId(c.Id).ToList();
                                            }
                                            else
                                            {
                                                elems = coll.WhereElementIsElementType().OfCategoryId(c.Id).ToList();
                                            }

                                            if (elems != null && elems.Count > 0)
                                            {
                                                foreach (Element e in elems)
                                                {
                                                    Autodesk.Revit.DB.Parameter parameter = ParameterUtils.GetParameter(e, parameterName);
                                                    if (parameter != null && parameter.IsShared == true)
                                                    {
                                                        return parameter;
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                            }

                            return null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetParametersDefinition(Autodesk.Revit.DB.BindingMap bm, string name, out CategorySet categories)  ", ex);
            }
            return null;
        }

        public static List<StorageClasses.ParameterBindingInformation> CollectExistingSharedParameterBindigs(Autodesk.Revit.DB.Document document)
        {
            List<StorageClasses.ParameterBindingInformation> output = new List<StorageClasses.ParameterBindingInformation>();

            try
            {
                Autodesk.Revit.DB.BindingMap map = document.ParameterBindings;
                Autodesk.Revit.DB.DefinitionBindingMapIterator it = null;
                it = map.ForwardIterator();
                while (it.MoveNext())
                {
                    output.Add(new StorageClasses.ParameterBindingInformation(it.Current, it.Key));
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetParametersDefinition(Autodesk.Revit.DB.BindingMap bm, string name, out CategorySet categories)  ", ex);
            }

            return output;
        }

        public static Autodesk.Revit.DB.DefinitionFile GetSharedParameterDefinition(string file, Autodesk.Revit.DB.Document document)
        {
            Autodesk.Revit.DB.DefinitionFile output = null;
            try
            {
                string oldf = document.Application.SharedParametersFilename;
                document.Application.SharedParametersFilename = file;
                output = document.Application.OpenSharedParameterFile();
                document.Application.SharedParametersFilename = oldf;
            }
            catch
            {
                output = null;
            }
            return output;
        }

        public static List<Autodesk.Revit.DB.DefinitionGroup> GetSharedParametersFileGroups(string file, Autodesk.Revit.DB.Document document)
        {
            Autodesk.Revit.DB.DefinitionFile informationFile = GetSharedParameterDefinition(file, document);
            if (informationFile != null)
            {
                return GetSharedParametersFileGroups(informationFile);
            }
            return null;
        }

        public static List<Autodesk.Revit.DB.DefinitionGroup> GetSharedParametersFileGroups(Autodesk.Revit.DB.DefinitionFile informationFile)
        {
            List<Autodesk.Revit.DB.DefinitionGroup> output = new List<Autodesk.Revit.DB.DefinitionGroup>();

            try
            {
                if (informationFile != null)
                {
                    foreach (Autodesk.Revit.DB.DefinitionGroup dg in informationFile.Groups)
                    {
                        if (dg != null && !string.IsNullOrWhiteSpace(dg.Name))
                        {
                            output.Add(dg);
                        }
                    }
                }
            }
            catch
            {

            }
            return output;
        }

        public static List<string> GetGroupsFromSharedParameterFile(string file, Autodesk.Revit.DB.Document document)
        {
            List<string> groups = new List<string>();

            try
            {
                List<Autodesk.Revit.DB.DefinitionGroup> informationFileGroups = GetSharedParametersFileGroups(file, document);
                if (informationFileGroups != null && informationFileGroups.Count > 0)
                {
                    informationFileGroups.ForEach(dg =>
                    {
                        if (dg != null && !string.IsNullOrWhiteSpace(dg.Name) && !groups.Contains(dg.Name))
                        {
                            groups.Add(dg.Name);
                        }
                    });
                }
            }
            catch
            {
            }
            return groups;
        }

        public static string CreateSharedParametersFileContent(Dictionary<int, string> groups, List<StorageClasses.SharedParameterEntry> parameters)
        {
            string output = string.Empty;

            if (groups != null && groups.Count > 0 && parameters != null && parameters.Count > 0)
            {
                output =
                    @"# This is a Revit shared parameter file." + System.Environment.NewLine +
                    @"# Do not edit manually." + System.Environment.NewLine +
                    "*META\tVERSION\tMINVERSION" + System.Environment.NewLine +
                    "META\t2\t1" + System.Environment.NewLine +
                    "*GROUP\tID\tNAME" + System.Environment.NewLine;

                foreach (KeyValuePair<int, string> pair in groups)
                {
                    output += string.Format("GROUP\t{0}\t{1}" + System.Environment.NewLine, pair.Key.ToString(), pair.Value);
                }

                output +=
                    "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE" + System.Environment.NewLine;

                for (int i = 0; i < parameters.Count; i++)
                {
                    output += string.Format("PARAM\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}{6}", new object[] { parameters[i].Guid, parameters[i].Name,parameters[i].FormatOptionsName, parameters[i].DATACATEGORY.ToString(), parameters[i].GroupId.ToString(), parameters[i].Visible.ToString(), i != parameters.Count - 1 ? System.Environment.NewLine : "" });
                }
            }
            return output;
        }

        public static bool ChangeGuidForParameter(Guid guid, string sharedParametersFile, string parameterName)
        {
            bool found = false;
            string result = string.Empty;

            using (StreamReader reader = new StreamReader(sharedParametersFile))
            {
                string textLine;
                while ((textLine = reader.ReadLine()) != null)
                {
                    if (textLine.StartsWith("PARAM\t"))
                    {
                        string[] parts = textLine.Split(new char[] { '\t' });
                        if (parts != null && parts.Length == 7)
                        {
                            if (parts[2] == parameterName)
                            {
                                parts[1] = guid.ToString();
                                found = true;
                                textLine = string.Format
                                (
                                    "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}",

                                    parts[0],
                                    parts[1],
                                    parts[2],
                                    parts[3],
                                    parts[4],
                                    parts[5],
                                    parts[6]
                                );
                            }
                        }
                    }
                    result += textLine + System.Environment.NewLine;
                }
            }

            if (found)
            {
                using (StreamWriter writer = new StreamWriter(sharedParametersFile, false))
                {
                    writer.Write(result);
                }
            }

            return found;
        }

        public static void RemoveParameter(Autodesk.Revit.DB.Document document, string parameterName, List<Autodesk.Revit.DB.Category> categoriesToRemoveFrom = null)
        {
            if (document != null)
            {
                try
                {
                    if (document.IsFamilyDocument)
                    {
                        Autodesk.Revit.DB.FamilyParameter defFamily = ParameterUtils.GetParameter(document.FamilyManager, parameterName);

                        if (defFamily != null)
                        {
                            document.FamilyManager.RemoveParameter(defFamily);
                        }
                    }
                    else
                    {
                        Autodesk.Revit.DB.BindingMap bm = document.ParameterBindings;

                        if (categoriesToRemoveFrom != null && categoriesToRemoveFrom.Count > 0)
                        {
                            RemoveSharedParameterCategories(bm, categoriesToRemoveFrom, parameterName);
                        }
                        else
                        {


                            Autodesk.Revit.DB.CategorySet cats = null;
                            Autodesk.Revit.DB.Definition def = GetParametersDefinition(bm, parameterName, out cats);

                            if (def != null)
                            {
                                bm.Remove(def);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    NordeMex.DebugUtilities.DebugUtils.WriteLine(" RemoveParameter(Document document, string parameterName)  ", ex);
                }
            }
        }

        private static void RemoveSharedParameterCategories(Autodesk.Revit.DB.BindingMap bm, List<Autodesk.Revit.DB.Category> categoriesToRemoveFrom, string parameterName)
        {
            try
            {
                Autodesk.Revit.DB.DefinitionBindingMapIterator it = null;
                it = bm.ForwardIterator();
                while (it.MoveNext())
                {
                    if (it.Key != null)
                    {
                        if (it.Key.Name == parameterName)
                        {
                            Autodesk.Revit.DB.InstanceBinding ib = it.Current as Autodesk.Revit.DB.InstanceBinding;
                            Autodesk.Revit.DB.TypeBinding tb = it.Current as Autodesk.Revit.DB.TypeBinding;

                            if (ib != null && ib.Categories.Size > 0)
                            {
                                try
                                {
                                    foreach (Autodesk.Revit.DB.Category cat in categoriesToRemoveFrom)
                                    {
                                        if (ib.Categories.Contains(cat))
                                        {
                                            ib.Categories.Erase(cat);
                                        }
                                    }

                                    if (ib.Categories.Size == 0)
                                    {
                                        bm.Remove(it.Key);
                                    }
                                    else
                                    {
                                        bm.ReInsert(it.Key, ib);
                                    }

                                    break;
                                }
                                catch
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (tb != null && tb.Categories.Size > 0)
                                {
                                    try
                                    {
                                        foreach (Autodesk.Revit.DB.Category cat in categoriesToRemoveFrom)
                                        {
                                            if (tb.Categories.Contains(cat))
                                            {
                                                tb.Categories.Erase(cat);
                                            }
                                        }

                                        if (tb.Categories.Size == 0)
                                        {
                                            bm.Remove(it.Key);
                                        }
                                        else
                                        {
                                            bm.ReInsert(it.Key, tb);
                                        }

                                        break;
                                    }
                                    catch
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetParametersDefinition(Autodesk.Revit.DB.BindingMap bm, string name, out CategorySet categories)  ", ex);
            }
        }

        public static Autodesk.Revit.DB.Definition GetParametersDefinition(this Autodesk.Revit.DB.BindingMap bm, string name, out Autodesk.Revit.DB.CategorySet categories)
        {
            categories = null;
            try
            {
                Autodesk.Revit.DB.DefinitionBindingMapIterator it = null;
                it = bm.ForwardIterator();
                while (it.MoveNext())
                {
                    if (it.Key != null)
                    {
                        if (it.Key.Name == name)
                        {
                            Autodesk.Revit.DB.InstanceBinding ib = it.Current as Autodesk.Revit.DB.InstanceBinding;

                            if (ib != null)
                            {
                                categories = ib.Categories;
                            }
                            return it.Key;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetParametersDefinition(Autodesk.Revit.DB.BindingMap bm, string name, out CategorySet categories)  ", ex);
            }
            return null;
        }

        public static List<Autodesk.Revit.DB.Definition> GetParametersDefinitions(Autodesk.Revit.DB.Document document)
        {
            Autodesk.Revit.DB.BindingMap bm = document.ParameterBindings;
            try
            {
                List<Autodesk.Revit.DB.Definition> output = new List<Autodesk.Revit.DB.Definition>();
                Autodesk.Revit.DB.DefinitionBindingMapIterator it = null;
                it = bm.ForwardIterator();
                while (it.MoveNext())
                {
                    output.Add(it.Key);
                }
                return output;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetParametersDefinitions(Autodesk.Revit.DB.Document document)  ", ex);
            }
            return null;
        }

        public static void GetDefinitionBindingData(Document document, string parameterName, out Binding binding, out Definition definition)
        {
            binding = null;
            definition = null;

            DefinitionBindingMapIterator iterator = document.ParameterBindings.ForwardIterator();
            while (iterator.MoveNext())
            {
                Binding b = iterator.Current;
                Definition d = iterator.Key;
                string name = d.Name;
                if (name == parameterName)
                {
                    binding = b;
                    definition = d;
                    break;
                }
            }
        }

        public static Autodesk.Revit.DB.Definition LookUpForDefinitionInInformationFile(Autodesk.Revit.DB.DefinitionFile informationFile, string parameterName, Autodesk.Revit.DB.ParameterType parameterType = ParameterType.Invalid)
        {
            Autodesk.Revit.DB.Definition output = null;
            try
            {
                if (informationFile != null && informationFile.Groups != null && informationFile.Groups.Count() > 0)
                {
                    foreach (Autodesk.Revit.DB.DefinitionGroup definitionGroup in informationFile.Groups)
                    {
                        if (definitionGroup != null && definitionGroup.Definitions != null && definitionGroup.Definitions.Size > 0)
                        {
                            foreach (Autodesk.Revit.DB.Definition definition in definitionGroup.Definitions)
                            {
                                if (definition != null && definition.Name == parameterName)
                                {
                                    if (parameterType == ParameterType.Invalid || definition.ParameterType == parameterType)
                                    {
                                        output = definition;
                                        break;
                                    }
                                }
                            }

                            if (output != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return output;
        }

        public static Autodesk.Revit.DB.DefinitionGroup GetOrCreateGroupDefinition(Autodesk.Revit.DB.DefinitionFile informationFile, string groupName)
        {
            Autodesk.Revit.DB.DefinitionGroup definitionGroup = informationFile.Groups[groupName];
            if (definitionGroup == null)
            {
                informationFile.Groups.Create(groupName);
                definitionGroup = informationFile.Groups[groupName];
            }
            return definitionGroup;
        }
    }
}
