/*
 * Wraps a native window handle as an IWin32Window so it can be passed as the owner of Windows
 * Forms windows. The parameterless constructor uses the current process's main window handle.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using Autodesk.Revit.UI;

namespace FenveRex.Extentions.Utilities
{
    public class FormWrapper : IWin32Window
    {
        IntPtr _hwnd;
        public FormWrapper(IntPtr RevitWindowHandle)
        {
            _hwnd = RevitWindowHandle;
        }

        public FormWrapper()
        {
            _hwnd = GetRevitHandle();
        }

        public IntPtr GetRevitHandle()
        {
            Process process = Process.GetCurrentProcess();
            // Process.MainWindowHandle is IntPtr.Zero when the process has no main window, and
            // Handle then returns zero.
            return process.MainWindowHandle;
        }

        public IntPtr Handle
        {
            get
            {
                return _hwnd;
            }
        }
    }
}
