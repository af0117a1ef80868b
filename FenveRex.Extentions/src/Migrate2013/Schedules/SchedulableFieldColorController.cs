/*
 * Adds a checkbox to a WinForms table layout and passes each change of its checked state to a
 * callback supplied at construction. The state is kept in a static field, so every new checkbox
 * starts with the last state set through any instance. Separately, the class loads Revit
 * schedulable fields for a category list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Microsoft.Win32;

namespace FenveRex.Extentions.Migrate2013.Schedules
{
    public class SchedulableFieldColorController
    {
        /// <summary>
        /// Shared by all instances; it is only updated when a callback was supplied.
        /// </summary>
        public static bool _isChecked = false;
        CheckBox _cbColorSchedulableFields;
        Action<bool> _onCheckChenged;

        public System.Collections.Generic.IList<SchedulableField> SchedulableFields;

        public SchedulableFieldColorController(Action<bool> onCheckChenged)
        {
            _onCheckChenged = onCheckChenged;
        }

        public void RefreshControls(TableLayoutPanel hostControl)
        {
            // Places the checkbox in the last column of the first row.
            hostControl.Controls.Add(InitCheckBox(), hostControl.ColumnCount -1, 0);
        }
        public CheckBox InitCheckBox()
        {
            _cbColorSchedulableFields = new CheckBox();
            _cbColorSchedulableFields.Name = "checkBoxScheduleColors";
            _cbColorSchedulableFields.Text = Tallenex.Mui.Localization.GetString("checkBoxScheduleColors");
            _cbColorSchedulableFields.AutoSize = true;
            _cbColorSchedulableFields.Anchor = AnchorStyles.Left;
            // The handler is attached before Checked is set, so a stored true raises the event and
            // calls the callback at creation; a stored false changes nothing and raises nothing.
            _cbColorSchedulableFields.CheckedChanged += OnCheckChanged;
            _cbColorSchedulableFields.Checked = _isChecked;

            return _cbColorSchedulableFields;
        }
        public void RefreshControlsBidData(TableLayoutPanel hostControl, int column, int row)
        {
            hostControl.Controls.Add(InitCheckBox(), column, row);
        }
        public void OnCheckChanged(object sender, EventArgs e)
        {
            if(_onCheckChenged != null)
            {
                _isChecked = _cbColorSchedulableFields.Checked;
                _onCheckChenged(_cbColorSchedulableFields.Checked);
            }

        }

        public int GetWidth()
        {
            // Returns 0 when no checkbox has been created yet or reading its width fails.
            try
            {
                if (
                    _cbColorSchedulableFields != null)
                    return _cbColorSchedulableFields.Width;
            }
            catch { }
            return 0;
        }

        public void ExtractSchedulableFields(Document doc, List<Category> categories)
        {
            if (categories != null)
            {
                // With two or more categories, the invalid id is passed instead of a category id;
                // a null list leaves SchedulableFields unchanged.
                if (categories.Count > 1)
                    SchedulableFields = ScheduleManager.GetCategorySchedulableFields(doc, ElementId.InvalidElementId);
                else
                {
                    // An empty list reaches this line and throws on index 0.
                    SchedulableFields = ScheduleManager.GetCategorySchedulableFields(doc, categories[0].Id);
                }
            }
        }
    }
}
