using System.Collections.Generic;
using System.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveRex.Extentions.Common.Controls.DataReader
{
    /// <summary>
    /// The parameter creator opened on a list of data files (the wizard's steps: rows of the
    /// table with the full path, file name and step name). CenterForm opens it in the middle of the screen.
    /// </summary>
    public class GeneralParameterCreatorFormWithWizzard : GeneralParameterCreatorForm
    {
        public bool CenterForm = false;
        public DataTable WizzardSteps;

        public GeneralParameterCreatorFormWithWizzard(UIApplication uiApp, string caption, DataTable dt) : base(uiApp, caption)
        {
            WizzardSteps = dt;
            Shown += (s, e) => { if (CenterForm) CenterToScreen(); };
        }

        public GeneralParameterCreatorFormWithWizzard(UIApplication uiApp, string caption, List<Element> elements, DataTable dt) : base(uiApp, caption, elements)
        {
            WizzardSteps = dt;
            Shown += (s, e) => { if (CenterForm) CenterToScreen(); };
        }
    }
}
