/*
 * XAML markup extension that returns the localized string for Key, falling back to DefaultValue
 * when one is given, with Postfix appended. The lookup runs when ProvideValue is called and yields
 * a plain string, not a binding, so the text does not change afterwards.
 */
using System;
using System.Windows.Markup;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm
{
    public class TranslateExtension : MarkupExtension
    {
        private string _key;
        private string _defaultValue;
        private string _postfix = "";

        public TranslateExtension()
        {
        }

        public TranslateExtension(string key, string defaultValue)
        {
            _key = key;
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// ConstructorArgument ties the property to the constructor parameter of that name, so XAML
        /// writers can emit it as a positional argument.
        /// </summary>
        [ConstructorArgument("defaultValue")]
        public string DefaultValue
        {
            get
            {
                return _defaultValue;
            }
            set
            {
                _defaultValue = value;
            }
        }

        [ConstructorArgument("key")]
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }

        [ConstructorArgument("postfix")]
        public string Postfix
        {
            get
            {
                return _postfix;
            }
            set
            {
                _postfix = value;
            }
        }

        /// <summary>
        /// A null default selects the single-argument lookup. Postfix starts empty, so nothing is
        /// appended by default. Example: Key "title", no default and Postfix ":" give the
        /// translation of "title" followed by ":".
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_defaultValue != null)
            {
                return Tallenex.Mui.Localization.GetString(_key, _defaultValue) + _postfix;
            }

            return Tallenex.Mui.Localization.GetString(_key) + _postfix;
        }
    }
}
