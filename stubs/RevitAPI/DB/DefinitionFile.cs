// Stand-in for Autodesk.Revit.DB.DefinitionFile: a shared-parameter file, read from disk when it
// is opened and written back when it changes.
//
// The file is tab-separated text (Unicode). Lines starting with '#' are comments; a line starting
// with '*' names the columns of the rows that follow it:
//   *META   VERSION MINVERSION                               META  2  1
//   *GROUP  ID      NAME                                     GROUP 1  Walls
//   *PARAM  GUID    NAME  DATATYPE  DATACATEGORY  GROUP  VISIBLE
//   PARAM   <guid>  Width LENGTH                  1      1
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB
{
    public class DefinitionFile
    {
        private DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
        }

        internal string Filename { get; }

        public DefinitionGroups Groups { get; }

        // Reads the file: null when there is no such file, an exception when a row is malformed.
        internal static DefinitionFile Open(string filename)
        {
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
                return null;
            var file = new DefinitionFile(filename);
            var columns = new Dictionary<string, string[]>();
            var parameters = new List<Dictionary<string, string>>();
            foreach (string line in File.ReadAllLines(filename))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                    continue;
                string[] parts = line.Split('\t');
                if (parts[0].StartsWith("*"))
                {
                    columns[parts[0].Substring(1)] = parts;
                    continue;
                }
                string[] header;
                if (!columns.TryGetValue(parts[0], out header))
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("Malformed shared parameter file line: " + line);
                var row = new Dictionary<string, string>();
                for (int i = 1; i < header.Length; i++)
                    row[header[i]] = i < parts.Length ? parts[i] : string.Empty;
                if (parts[0] == "GROUP")
                    file.Groups.Add(new DefinitionGroup(int.Parse(row["ID"]), row["NAME"]));
                else if (parts[0] == "PARAM")
                    parameters.Add(row);
            }
            foreach (var row in parameters)
            {
                DefinitionGroup group = file.Groups.ById(int.Parse(row["GROUP"]));
                if (group == null)
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("Shared parameter " + row["NAME"] + " names no group of the file.");
                string visible;
                group.Definitions.Add(new ExternalDefinition(new Guid(row["GUID"]), row["NAME"], row["DATATYPE"],
                    row.ContainsKey("DATACATEGORY") ? row["DATACATEGORY"] : string.Empty,
                    !row.TryGetValue("VISIBLE", out visible) || visible != "0"));
            }
            return file;
        }

        internal void Save()
        {
            var text = new StringBuilder();
            text.AppendLine("# This is a Revit shared parameter file.");
            text.AppendLine("# Do not edit manually.");
            text.AppendLine("*META\tVERSION\tMINVERSION");
            text.AppendLine("META\t2\t1");
            text.AppendLine("*GROUP\tID\tNAME");
            foreach (DefinitionGroup group in Groups)
                text.AppendLine("GROUP\t" + group.Id + "\t" + group.Name);
            text.AppendLine("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE");
            foreach (DefinitionGroup group in Groups)
            {
                foreach (ExternalDefinition definition in group.Definitions.External)
                {
                    text.AppendLine(string.Join("\t", "PARAM", definition.GUID.ToString(), definition.Name, definition.DataType,
                        definition.DataCategory, group.Id.ToString(), definition.Visible ? "1" : "0"));
                }
            }
            File.WriteAllText(Filename, text.ToString(), Encoding.Unicode);
        }
    }
}
