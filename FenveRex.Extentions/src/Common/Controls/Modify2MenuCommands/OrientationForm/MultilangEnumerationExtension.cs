using System;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using Ac.Mui;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm
{

    /// <summary>
    /// Markup extension class to localize combo boxes in xaml files.
    /// </summary>
    /// <remarks>
    /// 
    /// XAML languages tags may not contain dashes, therefore they are replaced by underscores.
    /// 
    /// </remarks>
    public class MultilangEnumerationExtension : MarkupExtension
    {
        //field
        private Type _enumType;

        // Constructor
        public MultilangEnumerationExtension(Type enumType)
        {
            if (enumType == null)
                throw new ArgumentNullException("enumType");

            EnumType = enumType;
        }

        /// <summary>
        /// Type of enum
        /// </summary>
        public Type EnumType
        {
            get { return _enumType; }
            private set
            {
                if (_enumType == value)
                    return;

                // Nullable enum types are accepted by checking their underlying type, but the
                // nullable type itself is stored.
                var enumType = Nullable.GetUnderlyingType(value) ?? value;
                if (enumType.IsEnum == false)
                    throw new ArgumentException("Type must be an Enum.");

                // EnumType is set only from the constructor, so the equality early return only
                // skips the check for a repeated value.
                _enumType = value;
            }

        }

        /// <summary>
        /// Get localized string
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public string GetMultilanguageString(object enumValue)
        {
            if (enumValue != null)
            {
                // A value that is not a named member, such as a combined flags value, gives no
                // field and yields an empty string.
                FieldInfo oField = enumValue.GetType().GetField(enumValue.ToString());
                if (oField != null)
                {
                    var attributes = (LocalizedAttribute[])oField.GetCustomAttributes(typeof(LocalizedAttribute), false);
                    // Falls back to the member name when the attribute is missing or its localized
                    // text is empty.
                    if (attributes.Length > 0 && !String.IsNullOrEmpty(attributes[0].Description))
                        return attributes[0].Description;
                    else
                        return (enumValue.ToString());
                }//if (oField != null)

            }//if (enumValue != null)

            return string.Empty;

        }//string GetMultilanguageString


        #region override
        /// <summary>
        /// We must override the "MarkupExtension" class and all references to the 'enum' in the XAML file
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>Retun internationalized description or name</returns>
        /// <remarks>
        /// We must replace all our references to 'enum' in the XAML file with something like:
        ///  <ComboBox DisplayMemberPath="Description"
        ///   ItemsSource="{Binding Source={mi:MultilangEnumerationExtension {x:Type l:xxx}}}"
        ///   SelectedValue="{Binding Path=xxx, Mode=TwoWay}"
        /// </remarks>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Enum.GetValues needs a plain enum type; a nullable EnumType makes it throw.
            var enumValues = Enum.GetValues(EnumType);

            // One member per enum value, in the order GetValues returns; bind SelectedValuePath to
            // Value and DisplayMemberPath to Description.
            return (from object enumValue in enumValues
                    select new EnumerationMember
                    {
                        Value = enumValue,
                        Description = GetMultilanguageString(enumValue)
                    }).ToArray();


        }//override ProvideValue
        #endregion override



        #region EnumerationMember
        public class EnumerationMember
        {
            public string Description { get; set; }

            public object Value { get; set; }
        }
        #endregion EnumerationMember
    }//class MultilangEnumerationExtension
}//namespace
