/*
 * Shows modal Windows Forms message boxes titled with the component display name from
 * ConfigAppDomain. The text is either given as-is or looked up by message code through
 * Tallenex.Mui.Localization. Most methods first hide a progress display so the box is not covered,
 * and some can show it again once the user answers. Every method catches any exception and logs it
 * through DebugUtils. Methods that return a DialogResult hand back a fixed fallback answer instead
 * of throwing.
 */
using System.Windows.Forms;
using FenveRex.Extentions.Common;
using NordeMex.DebugUtilities;

namespace FenveRex.Extentions.Utilities
{
    public class MessageBoxUtilities
    {
        /// <summary>
        /// Shows the text unchanged with an error icon; unlike the other methods it leaves any
        /// progress display as it is.
        /// </summary>
        public static void ShowTextError(string text)
        {
            try
            {
                MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" ShowTextError(string text)  ", ex);
            }
        }
        /// <summary>
        /// Looks up messageCode in Tallenex.Mui.Localization and shows the result with a single OK
        /// button. The progress display is hidden through ProgressUtilities, where the rest of this
        /// class uses the Tallenex progress form.
        /// </summary>
        public static void ShowMessage(string messageCode, MessageBoxIcon messageIconType = MessageBoxIcon.Warning)
        {
            try
            {
                ProgressUtilities.Hide();
                string message = Tallenex.Mui.Localization.GetString(messageCode);
                MessageBox.Show(message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, messageIconType);
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" ShowMessage(string messageCode)  ", ex);
            }
        }

        /// <summary>
        /// Shows an already built message. hideProgress and continueHidedProgress act
        /// independently: with both true, the progress form is hidden during the dialog and shown
        /// again after it closes. With only continueHidedProgress true, Show(false) is called even
        /// though nothing was hidden here.
        /// </summary>
        public static void ShowMessage1(string message, MessageBoxIcon messageIconType = MessageBoxIcon.Warning, bool hideProgress = true, bool continueHidedProgress = false)
        {
            try
            {

                if (hideProgress)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }
                
                MessageBox.Show(message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, messageIconType);

                // Runs only after the modal box has been closed; if MessageBox.Show throws, this
                // step is skipped and the progress form stays hidden.
                if (continueHidedProgress)
                {
                    Tallenex.Gui.Forms.Progress.Show(false);
                }
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" ShowMessage(string messageCode)  ", ex);
            }
        }

        /// <summary>
        /// Returns OK or Cancel as chosen by the user; on any exception it returns Cancel, so a
        /// failed dialog reads as the user declining.
        /// </summary>
        public static DialogResult ShowMessage1OkCancel(string message, MessageBoxIcon messageIconType = MessageBoxIcon.Warning, bool hideProgress = true)
        {
            try
            {
                if (hideProgress)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }
                return MessageBox.Show(message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OKCancel, messageIconType);
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" ShowMessage(string messageCode)  ", ex);
            }
            return DialogResult.Cancel;
        }
        /// <summary>
        /// The args are passed to the localized lookup as its format arguments.
        /// </summary>
        public static void ShowMessage(string messageCode, string[] args)
        {
            try
            {
                Tallenex.Gui.Forms.Progress.Hide();
                string message = Tallenex.Mui.Localization.GetString(messageCode, args);
                MessageBox.Show(message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" ShowMessage(string messageCode, string[] args)  ", ex);
            }
        }

        /// <summary>
        /// Uses the same localized lookup with format arguments but asks Yes or No; an exception
        /// yields No, which reads as a refusal.
        /// </summary>
        public static DialogResult ShowMessageYesNo(string messageCode, string[] args)
        {
            try
            {
                Tallenex.Gui.Forms.Progress.Hide();
                string message = Tallenex.Mui.Localization.GetString(messageCode, args);
                return MessageBox.Show(message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" ShowMessage(string messageCode, string[] args)  ", ex);
            }
            return DialogResult.No;
        }
        /// <summary>
        /// Asks a Yes/No question over raw text after hiding the progress form, and answers No if
        /// the dialog throws.
        /// </summary>
        public static DialogResult ShowTextYesNoVB(string text)
        {
            try
            {
                Tallenex.Gui.Forms.Progress.Hide();
                return MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" ShowMessage(string messageCode, string[] args)  ", ex);
            }
            return DialogResult.No;
        }
        /// <summary>
        /// With continueHidedProgress true, the progress form is shown again after the user answers
        /// and before the answer is returned.
        /// </summary>
        public static DialogResult ShowTextYesNo(string text, bool continueHidedProgress = false)
        {
            try
            {
                Tallenex.Gui.Forms.Progress.Hide();
                DialogResult dr = MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if (continueHidedProgress)
                {
                    Tallenex.Gui.Forms.Progress.Show(false);
                }
                return dr;
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" ShowMessage(string messageCode, string[] args)  ", ex);
            }
            return DialogResult.No;
        }
        /// <summary>
        /// Three-way question over raw text; when the dialog throws, the result is No rather than
        /// Cancel.
        /// </summary>
        public static DialogResult ShowTextYesNoCancel(string text)
        {
            try
            {
                Tallenex.Gui.Forms.Progress.Hide();
                return MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" ShowMessage(string messageCode, string[] args)  ", ex);
            }
            return DialogResult.No;
        }

        /// <summary>
        /// Shows raw text with an OK button and the given icon, Warning by default, after hiding
        /// the progress form.
        /// </summary>
        public static void ShowText(string text, MessageBoxIcon icon = MessageBoxIcon.Warning)
        {
            try
            {
                Tallenex.Gui.Forms.Progress.Hide();
                MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, icon);
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" ShowText(string text)  ", ex);
            }
        }

        /// <summary>
        /// The only method here that takes its own title instead of the component display name.
        /// defaultResult is what the caller gets if the dialog throws, and hideProgress false
        /// leaves the progress form visible behind the box.
        /// </summary>
        public static DialogResult ShowTextYesNo(string title, string text, DialogResult defaultResult, bool hideProgress)
        {

            try
            {
                if (hideProgress)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }
                return MessageBox.Show(text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" ShowText(string text)  ", ex);
            }
            return defaultResult;
        }

        public static DialogResult ShowTextOKCancel(string text)
        {
            try
            {
                Tallenex.Gui.Forms.Progress.Hide();
                return MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" ShowMessage(string messageCode, string[] args)  ", ex);
            }
            return DialogResult.No;
        }
    }
}
