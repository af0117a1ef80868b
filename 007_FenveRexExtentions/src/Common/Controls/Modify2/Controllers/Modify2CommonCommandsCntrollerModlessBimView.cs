using Autodesk.Revit.DB;

using FenveRex.Extentions.Common.Openings.Parameters;
using FenveRex.Extentions.Common.Openings.SLUtils;
using FenveRex.Extentions.Common.Openings.SLData;
using FenveRex.Extentions.Common.Base.Views;
using FenveRex.Extentions.Common.Base.Modify;
using FenveRex.Extentions.Common.Openings.Models;
using FenveRex.Extentions.Common.Openings;
using FenveRex.Extentions.Common.Classes.Enums;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Modeless variant whose initialization deliberately does nothing with the browser passed in.
    /// </summary>
    public class Modify2CommonCommandsCntrollerModlessBimView : Modify2CommonCommandsCntroller
    {
        public override void InitController(ref ElementBrowserModify2 elementBrowser)
        {
        }        
    }
}
