using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Openings;
using Tallenex.Mui;

namespace FenveRex.Extentions.CutOpening
{
    /// <summary>
    /// The cut openings' report: the cutting elements that the analysis leaves out, with the reason,
    /// go to the add-in's Logger; the summary of a read clash report asks whether to go on.
    /// </summary>
    public static class CutOpeningLogUtility
    {
        /// <summary>
        /// Logs the element with the reason it is left out; nothing when it is not left out.
        /// </summary>
        public static void WriteLineIfNeeded(GlobalParametersOpenings.ExcludeReason excludeReason, Element element)
        {
            if (excludeReason == GlobalParametersOpenings.ExcludeReason.NotExcluded)
                return;
            string text = Localization.GetString("messageExcludeReason" + excludeReason);
            if (element != null)
            {
                Logger.WriteLine(text + " (id " + element.Id.IntegerValue + ")", element);
            }
            else
            {
                Logger.WriteLine(text);
            }
        }

        /// <summary>
        /// Tells how many element pairs the clash report gave and asks whether to go on (OK). When
        /// no pair has a host that openings can cut, it says so and gives false.
        /// </summary>
        public static bool ShowLoggerFromReadHTML(IWin32Window owner, int pairsCount, bool notSupportedHostElements, string caption)
        {
            if (notSupportedHostElements)
            {
                MessageBox.Show(owner, Localization.GetString("messageNotSupportedHostElements"), caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            string message = string.Format(Localization.GetString("messageElementPairsRead") + ": {0}", pairsCount);
            return MessageBox.Show(owner, message, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK;
        }

        /// <summary>
        /// Shows the logged entries under the message and clears the log.
        /// </summary>
        public static void ShowLogger(IWin32Window owner, string message, string caption)
        {
            if (Logger.HasEntries())
                Logger.Show(caption + " - " + message, null, null, Logger.LoggerDataGrid_SelectionChanged);
            Logger.Dispose();
        }
    }
}
