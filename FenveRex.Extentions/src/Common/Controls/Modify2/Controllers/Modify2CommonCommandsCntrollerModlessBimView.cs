/*
 * Overrides controller initialization with an empty body, so the element browser passed in is left
 * as it was.
 */
using Autodesk.Revit.DB;

using FenveRex.Extentions.Common.Openings;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    public class Modify2CommonCommandsCntrollerModlessBimView : Modify2CommonCommandsCntroller
    {
        public override void InitController(ref ElementBrowserModify2 elementBrowser)
        {
        }        
    }
}
