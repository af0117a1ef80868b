/*
 * Static wrapper around the shared Progress window so that progress reporting cannot interrupt a
 * command. Most calls catch every exception, and some log it. The public AllowProgressChange flag
 * gates status, comment, counter and marquee updates. Every ShowProgress-style call and the
 * statusText and code-based Show calls set it back to true, while several setters take a force
 * parameter to bypass it. The ShowProgress family always hides an open window and opens a fresh
 * one. Show(), Show(title, reset) and ShowProgress(reset) only open a window when none is shown.
 */
using System;
using Tallenex.Gui.Forms;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.Common;
using Tallenex.Mui;

namespace FenveRex.Extentions.Utilities
{
    public class ProgressUtilities
    {
        /// <summary>
        /// Nothing in this class sets this to false. Callers can clear it to freeze the window's
        /// status, comment and counter until the next Show-style call.
        /// </summary>
        public static bool AllowProgressChange = true;

        /// <summary>
        /// Does nothing when the window is already shown. Any failure is only logged.
        /// </summary>
        public static void Show()
        {
            try
            {
                if (!Progress.IsShown)
                {
                    Progress.Show(false);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Show(string statusText)  ", ex);
            }
        }

        public static void Show(string title,bool reset)
        {
            try
            {
                if (!Progress.IsShown)
                {
                    Progress.Show(title, reset);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Show(string statusText)  ", ex);
            }
        }
        /// <summary>
        /// Always restarts the window: it hides any open one, ignoring errors, then shows it titled
        /// with the component display name, with reset true, and sets the status text.
        /// </summary>
        public static void Show(string statusText)
        {
            ProgressUtilities.AllowProgressChange = true;

            try {
                Progress.Hide();
            }
            catch { }

            try
            {

                Progress.Show(ConfigAppDomain.GetComponentDisplayName(), true);
                Progress.SetStatus(statusText);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Show(string statusText)  ", ex);
            }
        }

        /// <summary>
        /// The code is turned into text by TranslationUtilities before Show(statusText) restarts
        /// the window.
        /// </summary>
        public static void ShowByCode(string statusTextCode)
        {
            ProgressUtilities.AllowProgressChange = true;
            try
            {
                ProgressUtilities.Show(TranslationUtilities.GetMessageText( statusTextCode));
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Show()  ", ex);
            }
        }

        /// <summary>
        /// Switches the window to marquee mode. By default it also clears the comment and hides the
        /// cancel button. It does nothing when the window is hidden or updates are frozen.
        /// </summary>
        public static void SetProgressMargue(bool hideCancelButton = true, bool resetComment = true)
        {
            try
            {
                if (Progress.IsShown && ProgressUtilities.AllowProgressChange)
                {
                    Progress.ProgressMargue();

                    if (resetComment)
                    {
                        Progress.SetComment("");
                    }

                    if (hideCancelButton)
                    {
                        Progress.HideCancelButton();
                    }


                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetProgressMargue()  ", ex);
            }
        }

        /// <summary>
        /// Reopens the window even when it is already shown, so the caption and reset apply. The
        /// cancel button is shown only on request, and errors are swallowed without logging.
        /// </summary>
        public static void ShowProgress(string caption, bool reset, bool showCancel = false)
        {
            try
            {
                ProgressUtilities.AllowProgressChange = true;

                if (Progress.IsShown)
                {
                    ProgressUtilities.Hide();
                }

                Progress.Show(caption, reset);

                if (showCancel)
                {
                    Progress.ShowCancelButton();
                }
            }
            catch { }
        }


        /// <summary>
        /// Unlike ShowProgress(caption, ...), this leaves an open window as it is and does not
        /// touch AllowProgressChange.
        /// </summary>
        public static void ShowProgress(bool reset)
        {
            try
            {
                if (!Progress.IsShown)
                {
                    Progress.Show(reset);
                }
            }
            catch { }
        }

        public static void ShowProgressByMlCode(string mlCode, bool reset, bool showCancel = false)
        {
            try
            {
                ProgressUtilities.AllowProgressChange = true;

                ProgressUtilities.ShowProgress(Localization.GetString(mlCode), reset,showCancel);

            }
            catch { }
        }

        /// <summary>
        /// Opens a fresh window through ShowProgress and then puts it in marquee mode.
        /// </summary>
        public static void ShowProgressMargue(string caption, bool reset, bool showCancel = false )
        {
            try
            {
                ProgressUtilities.AllowProgressChange = true;

                ProgressUtilities.ShowProgress(caption, reset, showCancel);

                Progress.ProgressMargue();

            }
            catch { }
        }

        public static void ShowProgressByMlCodeMargue(string mlCode, bool reset, bool showCancel = false )
        {
            try
            {

                ProgressUtilities.AllowProgressChange = true;

                ProgressUtilities.ShowProgressMargue(Localization.GetString(mlCode), reset, showCancel);

            }
            catch { }
        }



        /// <summary>
        /// Opens a fresh window and sets the counter maximum to maximumValue;
        /// ShowProgressWithInitByMlCode reaches here after looking up the caption by code.
        /// </summary>
        public static void ShowProgressWithInit(string caption, int maximumValue, bool reset, bool showCancel = false)
        {
            try
            {
                ProgressUtilities.AllowProgressChange = true;
                ProgressUtilities.ShowProgress(caption, reset, showCancel);
                Progress.ProgressInit(maximumValue);
            }
            catch { }
        }

        public static void ShowProgressWithInitByMlCode(string mlCode,  int maximumValue, bool reset, bool showCancel = false)
        {
            try
            {
                ProgressUtilities.AllowProgressChange = true;
                ProgressUtilities.ShowProgressWithInit(Localization.GetString(mlCode), maximumValue, reset, showCancel);
          
            }
            catch { }
        }


        /// <summary>
        /// Advances the counter by one step only while the window is shown, and only when updates
        /// are allowed or forceIncrement is set.
        /// </summary>
        public static void IncrementProgressCounter( bool forceIncrement= false)
        {
            try
            {
                if (Progress.IsShown)
                {
                    if (ProgressUtilities.AllowProgressChange || forceIncrement)
                    {
                        Progress.ProgressNext();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns false when the window is not shown or reading the flag throws, so a cancel is
        /// only reported while the window is open.
        /// </summary>
        public static Boolean WasTerminatedByUser()
        {
            Boolean WasTerminatedByUser = false;
            try
            {
                if (Progress.IsShown)
                {
                    WasTerminatedByUser = Progress.WasTerminatedByUser;
                }
            }
            catch { }

            return WasTerminatedByUser;
        }

        public static void SetStatusByMLCode(string mlCode)
        {
            try
            {
                if (Progress.IsShown && ProgressUtilities.AllowProgressChange)
                {
                    Progress.SetStatus(Localization.GetString(mlCode));
                }
            }
            catch { }
        }
        public static void SetStatus(string message)
        {
            try
            {
                if (Progress.IsShown && ProgressUtilities.AllowProgressChange)
                {
                    Progress.SetStatus(message);
                }
            }
            catch { }
        }

        public static void SetComment(string message, bool forceSetComment= false)
        {
            try
            {
                if (Progress.IsShown)
                {
                    if (ProgressUtilities.AllowProgressChange || forceSetComment)
                    {
                        Progress.SetComment(message);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Only calls BringToFront when the window reports that it is not visible.
        /// </summary>
        public static void BringToFront()
        {
            try
            {
                if (!Progress.IsVisible)
                {
                    Progress.BringToFront();
                }
            }
            catch { }
        }

        /// <summary>
        /// Both Hide overloads do nothing when no window is shown; this one passes destroy through
        /// to Progress.
        /// </summary>
        public static void Hide(bool destroy)
        {
            try
            {
                if (Progress.IsShown )
                {
                    Progress.Hide(destroy);
                }
            }
            catch { }
        }
        public static void Hide()
        {
            try
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
            }
            catch { }
        }

        /// <summary>
        /// Unlike the other members, this has no try/catch, so an exception from Progress reaches
        /// the caller.
        /// </summary>
        public static void InitCounter(int maxCount, bool forceInit = false)
        {
            if (Progress.IsShown )
            {
                if (ProgressUtilities.AllowProgressChange || forceInit)
                {
                    Progress.ProgressInit(maxCount);
                }
            }
        }

        public static Boolean IsShown()
        {
            return Progress.IsShown;
        }

        /// <summary>
        /// Hides the cancel button whether or not the window is shown.
        /// </summary>
        public static void HideCancel()
        {
            try
            {
                Progress.HideCancelButton();
            }
            catch { }
            
        }

    }
}
