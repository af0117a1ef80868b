/*
 * Hosts one rule parameter grid per set of a RuleParameterSetSet in a tab control, embedding each
 * grid form as a borderless child, and RefreshSets copies every grid's values back into its set.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Serializations.RuleParameters;

namespace FenveRex.Extentions.Common.Forms
{
    /// <summary>
    /// Edits the configurations of a multi-configuration tool: one tab per rule parameter set of the
    /// RuleParameterSetSet, each a rule parameter grid (FormRuleParameters). RefreshSets writes the grids'
    /// values into the sets.
    /// </summary>
    public class FormRuleParameterSetSet : Form
    {
        private readonly List<FormRuleParameters> _pages = new List<FormRuleParameters>();

        public RuleParameterSetSet RuleParameterSetSet;

        public FormRuleParameterSetSet(RuleParameterSetSet ruleParameterSetSet, string title, Document document)
        {
            RuleParameterSetSet = ruleParameterSetSet;
            Text = title;
            Width = 400;
            Height = 400;
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (RuleParameterSet set in ruleParameterSetSet.RuleParameterSets)
            {
                // These grids are embedded as child controls and never closed with OK, so their
                // own write-back on closing never runs; the owner calls RefreshSets instead.
                FormRuleParameters page = new FormRuleParameters(set, title, false, document)
                {
                    TopLevel = false,
                    FormBorderStyle = FormBorderStyle.None,
                    Dock = DockStyle.Fill,
                    Visible = true
                };
                // Tabs are numbered from 1 in set order, e.g. a set collection named Rules gives
                // Rules 1, Rules 2.
                TabPage tab = new TabPage(ruleParameterSetSet.Name + " " + (tabs.TabPages.Count + 1));
                tab.Controls.Add(page);
                tabs.TabPages.Add(tab);
                _pages.Add(page);
            }
            Controls.Add(tabs);
        }

        public void RefreshSets()
        {
            foreach (FormRuleParameters page in _pages)
                page.RefreshParameterSet();
        }
    }
}
