/*
 * Holds a Revit UIApplication in a plain object so it can be passed around by reference.
 */
using System.ServiceModel;
using Autodesk.Revit.UI;

namespace FenveRex.Extentions.Common.Controls.Modify3.Classes
{
    public class WrapeduiApp
    {
        public UIApplication uiApp;
    }
}
