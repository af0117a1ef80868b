// Stand-in for the host's Autodesk.Revit.UI.ExternalCommandData (Revit): what the host hands a command.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
            JournalData = new Dictionary<string, string>();
        }

        public UIApplication Application { get; set; }
        public IDictionary<string, string> JournalData { get; set; }
    }
}
