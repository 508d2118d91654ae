/*
 * Turns saved setting values back into Color objects. Strings in the Color.ToString form have
 * their wrapper removed, then become either a color name lookup or a comma-separated ARGB list for
 * the base ColorConverter. Integers are read as packed ARGB values.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace TextAnalysisTool.NET
{
    public class StringColorConverter : ColorConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // allow conversion from these types
            if (sourceType == typeof(string) || sourceType == typeof(int)) return true;
            // call base to allow it for all other types
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                string colorString = (string)value;
                // Example: "Color [A=255, R=10, G=20, B=30]" becomes "A=255, R=10, G=20, B=30".
                colorString = colorString.Replace("Color [", "");
                colorString = colorString.Replace("]", "");
                // Without "A=" the text is a named color; "Color [Red]" reduces to "Red".
                if (colorString.IndexOf("A=") == -1)
                {
                    // color must be a known color
                    return Color.FromName(colorString);
                }
                else
                {
                    // Need to remove A=, R=, G=, B=
                    colorString = colorString.Replace("A=", "");
                    colorString = colorString.Replace("R=", "");
                    colorString = colorString.Replace("G=", "");
                    colorString = colorString.Replace("B=", "");
                    // The base converter parses "255, 10, 20, 30" as four ARGB components.
                    return base.ConvertFrom(context, culture, colorString);
                }
            }
            else if (value is int)
            {
                return Color.FromArgb((int)value);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
