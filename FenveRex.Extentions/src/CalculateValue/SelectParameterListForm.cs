using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FenveRex.Extentions.CalculateValue
{
    /// <summary>
    /// Picks one name from a list (a parameter or a function of the calculate-value dialog).
    /// SelectedId is the index of the picked name in the list given, -1 when none is picked.
    /// </summary>
    public class SelectParameterListForm : Form
    {
        public ListBox listBoxItems;
        public Button buttonOK;
        public Button buttonCancel;

        public SelectParameterListForm(List<string> items)
        {
            listBoxItems = new ListBox { Dock = DockStyle.Fill, Name = "listBoxItems", IntegralHeight = false };
            listBoxItems.Items.AddRange(items.ToArray());
            listBoxItems.DoubleClick += (s, e) => { if (listBoxItems.SelectedIndex >= 0) { DialogResult = DialogResult.OK; Close(); } };
            buttonOK = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.Add(buttonOK);
            buttons.Controls.Add(buttonCancel);
            Controls.Add(listBoxItems);
            Controls.Add(buttons);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(260, 320);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Tallenex.Mui.Localization.SetControlsText(this);
        }

        public int SelectedId
        {
            get { return listBoxItems.SelectedIndex; }
        }
    }
}
