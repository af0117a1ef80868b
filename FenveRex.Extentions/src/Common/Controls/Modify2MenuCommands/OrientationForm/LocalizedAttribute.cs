using System.ComponentModel;
using System.Windows.Markup;
using Ac.Mui;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm
{

    /// <summary>
    /// This class defines a localized description attribute, used to localize combo boxes in xaml files.
    /// See http://stackoverflow.com/questions/4119238/wpf-adding-multiple-values-to-a-combobox-and-then-retrieving-based-on-selection/13400780#13400780 .
    /// </summary>
    public class LocalizedAttribute : DescriptionAttribute
    {
        #region Declaration Section
        /// <summary>
        /// Returned by Localization.GetString when the key is not found.
        /// </summary>
        private string _defaultValue;
        #endregion
        #region Constructor
        /// <summary>
        /// This function defines a class to localize the string 
        /// </summary>
        /// <param name="displayNameKey">Its the key use to lookup the language xml file</param>
        public LocalizedAttribute(string displayNameKey, string defaultValue) : base(displayNameKey)
        {
            _defaultValue = defaultValue;
        }
        #endregion
        #region Override Function(s)
        public override string Description
        {
            get
            {
                // Looked up on every read, so the text follows the current language at call time.
                return Localization.GetString(DescriptionValue, _defaultValue);
            }
        }
        #endregion
    }//class LocalizedAttribute
}//namespace
