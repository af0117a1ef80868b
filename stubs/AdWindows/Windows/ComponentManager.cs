// Stand-in for the host's Autodesk.Windows.ComponentManager (Revit, AdWindows): the host's main
// window, which add-ins give their dialogs as owner. The stand-in host's window is the process's
// main window.
using System;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static IntPtr ApplicationWindow
        {
            get { return System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle; }
        }
    }
}
