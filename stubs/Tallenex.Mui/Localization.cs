// Stand-in for Tallenex.Mui.Localization, the maker's localisation library (not shipped).
// It has no string tables: GetString returns the key it is given, or the caller's default text where one is
// given, and the texts of controls stay as their designers set them.
using System.Windows.Forms;

namespace Tallenex.Mui
{
    public static class Localization
    {
        /// <summary>The language the texts are shown in (the installed package's language).</summary>
        public static string Language { get; set; } = "en";

        /// <summary>When true, the library would show keys and tracing; the stand-in only keeps the flag.</summary>
        public static bool DebugMode { get; set; }

        /// <summary>The text for a key: with no string tables, the key itself.</summary>
        public static string GetString(string key)
        {
            return key;
        }

        /// <summary>The text for a key, or the caller's default text where the tables hold none (here always).</summary>
        public static string GetString(string key, string defaultValue)
        {
            return defaultValue ?? key;
        }

        /// <summary>The text for a key with its placeholders ({0}, {1}, ...) filled in from args.</summary>
        public static string GetString(string key, params object[] args)
        {
            string text = GetString(key);
            if (args == null || args.Length == 0)
                return text;
            return string.Format(text, args);
        }

        /// <summary>
        /// Gives a form or user control and the controls on it their texts, each looked up by its Name with its
        /// present text as the default. User controls placed on it are left to localise themselves.
        /// </summary>
        public static void SetControlsText(Control container)
        {
            Translate(container, false);
        }

        /// <summary>Gives one control, and everything on it, its texts (see SetControlsText).</summary>
        public static void SetControlText(Control control)
        {
            Translate(control, true);
        }

        private static void Translate(Control control, bool intoUserControls)
        {
            if (control == null)
                return;
            if (control is Form || control is Label || control is ButtonBase || control is GroupBox || control is TabPage)
                control.Text = Translate(control.Name, control.Text);

            ToolStrip strip = control as ToolStrip;
            if (strip != null)
                Translate(strip.Items);
            if (control.ContextMenuStrip != null)
                Translate(control.ContextMenuStrip.Items);

            DataGridView grid = control as DataGridView;
            if (grid != null)
            {
                foreach (DataGridViewColumn column in grid.Columns)
                    column.HeaderText = Translate(column.Name, column.HeaderText);
            }

            foreach (Control child in control.Controls)
            {
                if (child is UserControl && !intoUserControls)
                    continue;
                Translate(child, intoUserControls);
            }
        }

        private static void Translate(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                item.Text = Translate(item.Name, item.Text);
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                    Translate(dropDown.DropDownItems);
            }
        }

        private static string Translate(string key, string text)
        {
            return string.IsNullOrEmpty(key) ? text : GetString(key, text);
        }
    }
}
