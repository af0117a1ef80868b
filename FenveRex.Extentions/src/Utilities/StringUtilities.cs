/*
 * Validates a name entered by the user. On failure it shows a message box and returns false; on
 * success it returns true.
 */
using System;
using System.Text;
using System.Windows.Forms;
using NordeMex.DebugUtilities;
using Tallenex.Mui;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Forms;

namespace FenveRex.Extentions.Utilities
{
    public static class StringUtilities
    {
        public static bool CheckForValidName(string name)
        {

            // A null or empty name is rejected before the symbol check runs.
            if (String.IsNullOrEmpty(name))
            {
                MessageBox.Show(Localization.GetString("messageEmptyName"),
                                ConfigAppDomain.GetComponentDisplayName(),
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            // When the library check returns true, the name is rejected with the invalid-symbols
            // message.
            if (NordeMex.Utilities.StringUtils.CheckForValidName(name))                 
            {
                MessageBox.Show(Localization.GetString("messageValidSymbols"),
                                ConfigAppDomain.GetComponentDisplayName(),
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            return true;
        }
        
    }
}
