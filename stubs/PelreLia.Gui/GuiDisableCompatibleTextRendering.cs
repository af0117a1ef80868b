// Stand-in for PelreLia.Gui.GuiDisableCompatibleTextRendering, the maker's form helper (not shipped):
// switches the controls of a form from the old GDI+ text drawing (UseCompatibleTextRendering) to GDI text.
using System.Windows.Forms;

namespace PelreLia.Gui
{
    public static class GuiDisableCompatibleTextRendering
    {
        /// <summary>Every control on the form, at any depth, that can draw its text either way draws it with GDI.</summary>
        public static void Run(Form form)
        {
            Disable(form);
        }

        private static void Disable(Control control)
        {
            if (control is ButtonBase)
                ((ButtonBase)control).UseCompatibleTextRendering = false;
            else if (control is Label)
                ((Label)control).UseCompatibleTextRendering = false;
            else if (control is GroupBox)
                ((GroupBox)control).UseCompatibleTextRendering = false;
            else if (control is CheckedListBox)
                ((CheckedListBox)control).UseCompatibleTextRendering = false;
            else if (control is PropertyGrid)
                ((PropertyGrid)control).UseCompatibleTextRendering = false;

            foreach (Control child in control.Controls)
                Disable(child);
        }
    }
}
