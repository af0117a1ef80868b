/*
 * Shows the names of the given name/value pairs in a list box with the first row preselected; OK,
 * Enter or a double-click stores the picked pair's value in SelectedId and closes with OK, while
 * Cancel or Escape closes without setting it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// Lets the user pick one item of a list shown by name. SelectedId is the picked item's value
    /// once OK is pressed (a value may be null, e.g. an entry that stands for a new item).
    /// </summary>
    public class FormListSelector : Form
    {
        /// <summary>
        /// Stays null until a row is accepted, and a pair's value may itself be null, so callers
        /// should check DialogResult rather than this field.
        /// </summary>
        public object SelectedId;

        /// <summary>
        /// Row order in the list box matches this list, so Accept can use the selected index
        /// directly as an index here.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> _items;
        public ListBox listItems;
        public Button buttonOK;
        public Button buttonCancel;

        public FormListSelector(List<KeyValuePair<string, object>> items)
        {
            _items = items;
            listItems = new ListBox { Name = "listItems", Location = new Point(12, 12), Size = new Size(300, 200) };
            foreach (KeyValuePair<string, object> item in items)
                listItems.Items.Add(item.Key);
            if (listItems.Items.Count > 0)
                listItems.SelectedIndex = 0;
            buttonOK = new Button { Name = "buttonOK", Text = "OK", Location = new Point(156, 220) };
            buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(237, 220) };
            buttonOK.Click += (sender, e) => Accept();
            listItems.DoubleClick += (sender, e) => Accept();
            Controls.AddRange(new Control[] { listItems, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(326, 254);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            Tallenex.Mui.Localization.SetControlsText(this);
        }

        private void Accept()
        {
            // With an empty list there is no selection, so OK does nothing and only Cancel closes
            // the dialog.
            if (listItems.SelectedIndex < 0)
                return;
            SelectedId = _items[listItems.SelectedIndex].Value;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
