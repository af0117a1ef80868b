// Stand-in for the host's Autodesk.Revit.UI.UIControlledApplication (Revit): what an add-in's
// OnStartup gets to add its ribbon panels (on the Add-Ins tab). The host reads the panels back to
// find the button of a command.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public class UIControlledApplication
    {
        private readonly List<RibbonPanel> _panels = new List<RibbonPanel>();

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            if (_panels.Any(p => p.Name == panelName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A panel named \"" + panelName + "\" already exists.");
            var panel = new RibbonPanel(panelName);
            _panels.Add(panel);
            return panel;
        }

        // Stand-in only: every panel that add-ins created.
        public IEnumerable<RibbonPanel> AllPanels { get { return _panels; } }
    }
}
