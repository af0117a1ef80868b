// Stand-in for Autodesk.Revit.DB.ExternalDefinitonCreationOptions (Revit, spelt as the host spells
// it): what Definitions.Create makes a new shared parameter from. The file keeps no description
// and no user-modifiable flag; they only keep their values.
using System;

namespace Autodesk.Revit.DB
{
    public class ExternalDefinitonCreationOptions
    {
        public ExternalDefinitonCreationOptions(string name, ParameterType type)
        {
            Name = name;
            Type = type;
            Visible = true;
            UserModifiable = true;
        }

        public string Name { get; set; }

        public ParameterType Type { get; set; }

        public bool Visible { get; set; }

        public Guid GUID { get; set; }

        public bool UserModifiable { get; set; }

        public string Description { get; set; }
    }
}
