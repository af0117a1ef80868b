// Stand-in for the host's Autodesk.Revit.UI.UIControlledApplication (Revit): what an add-in's
// OnStartup gets to add its ribbon tabs and panels. The host reads the panels back to find the
// button of a command.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public class UIControlledApplication
    {
        private readonly List<string> _tabs = new List<string>();
        private readonly List<KeyValuePair<string, RibbonPanel>> _panels = new List<KeyValuePair<string, RibbonPanel>>();

        // The tab the host puts add-in panels on when none is named.
        public const string AddInsTab = "Add-Ins";

        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.Contains(tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A tab named \"" + tabName + "\" already exists.");
            _tabs.Add(tabName);
        }

        public RibbonPanel CreateRibbonPanel(string panelName) { return AddPanel(AddInsTab, panelName); }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!_tabs.Contains(tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("There is no tab named \"" + tabName + "\".");
            return AddPanel(tabName, panelName);
        }

        public List<RibbonPanel> GetRibbonPanels() { return GetRibbonPanels(AddInsTab); }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            return _panels.Where(p => p.Key == tabName).Select(p => p.Value).ToList();
        }

        // Stand-in only: every panel that add-ins created, on any tab.
        public IEnumerable<RibbonPanel> AllPanels { get { return _panels.Select(p => p.Value); } }

        private RibbonPanel AddPanel(string tabName, string panelName)
        {
            if (_panels.Any(p => p.Key == tabName && p.Value.Name == panelName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A panel named \"" + panelName + "\" already exists.");
            var panel = new RibbonPanel(panelName);
            _panels.Add(new KeyValuePair<string, RibbonPanel>(tabName, panel));
            return panel;
        }
    }
}
