/*
 * Enum type converter that shows values as words split where a lower-case letter meets a capital.
 * Text is read back by removing all spaces before the normal enum parse. For example, a value
 * named LinkOnly is shown as "Link Only", and "Link Only" parses back to LinkOnly.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FTM.Shared.Controls
{
    public class LocalizedMediaCopyConverter : EnumConverter
    {
        public LocalizedMediaCopyConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && value.GetType().IsEnum)
            {
                // A space is inserted only between a lower-case letter and a following capital, so
                // runs of capitals stay joined: "JPEGFile" is shown unchanged.
                return Regex.Replace(value.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Values that are not strings are passed to the base converter unchanged.
            return value is string text ? base.ConvertFrom(context, culture, text.Replace(" ", string.Empty)) : base.ConvertFrom(context, culture, value);
        }
    }
}
