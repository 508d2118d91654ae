/*
 * Holds behaviour, color and font settings in one object whose attributes describe it for a
 * property grid and whose public properties XmlSerializer writes and reads. The constructor resets
 * each property to its DefaultValue and then sets the font and filter column layout, which have
 * none. Colors are serialized through XmlColor and the font through a string property. Clone makes
 * a copy with a freshly built font, and Equals compares setting by setting. Three
 * IntRangeTypeConverter subclasses turn grid text into integers only within fixed inclusive
 * ranges.
 */
namespace TextAnalysisTool.NET
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Xml.Serialization;
    using System.Drawing;

    public class OptionsBehaviorProperties
    {
        /// <summary>
        /// Starts at every DefaultValue and the default font, as XmlSerializer leaves values equal
        /// to their DefaultValue out of the file.
        /// </summary>
        public OptionsBehaviorProperties()
        {
            // ResetValue applies each DefaultValue; LineFont and FilterColumnLayout have none, so
            // they are left alone here and assigned just below.
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this))
            {
                property.ResetValue(this);
            }
            // The size 10 here must match the 10f that ShouldSerializeLineFont treats as the
            // default.
            LineFont = new Font(Settings.DefaultFontFamily, 10);
            FilterColumnLayout = String.Empty;
        }

        /// <summary>
        /// Grid input goes through MaxNumberOfRecentItemsTypeConverter, so only 1..20 is accepted.
        /// </summary>
        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorMaxNumberOfRecentItemsName)]
        [Description(Resource.OptionsBehaviorMaxNumberOfRecentItemsDescription)]
        [DefaultValue(5)]
        [TypeConverter(typeof(MaxNumberOfRecentItemsTypeConverter))]
        public int MaxNumberOfRecentItems { get; set; }

        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorFileNameDisplayStyleName)]
        [Description(Resource.OptionsBehaviorFileNameDisplayStyleDescription)]
        [DefaultValue(FileNameDisplayStyle.FileNameOnly)]
        public FileNameDisplayStyle FileNameDisplayStyle { get; set; }

        /// <summary>
        /// The converter accepts any non-negative int, and 0 is the default.
        /// </summary>
        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorFileNameDisplayLengthName)]
        [Description(Resource.OptionsBehaviorFileNameDisplayLengthDescription)]
        [DefaultValue(0)]
        [TypeConverter(typeof(FileNameDisplayLengthTypeConverter))]
        public int FileNameDisplayLength { get; set; }

        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorBeepOnSearchEndName)]
        [Description(Resource.OptionsBehaviorBeepOnSearchEndDescription)]
        [DefaultValue(true)]
        public bool BeepOnSearchEnd { get; set; }

        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorPasteTextOverwriteName)]
        [Description(Resource.OptionsBehaviorPasteTextOverwriteDescription)]
        [DefaultValue(PasteTextOverwriteEnum.AlwaysAsk)]
        public PasteTextOverwriteEnum PasteTextOverwrite { get; set; }

        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorShowLineNumbersName)]
        [Description(Resource.OptionsBehaviorShowLineNumbersDescription)]
        [DefaultValue(true)]
        public bool ShowLineNumbers { get; set; }

        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorShowFilterToolTipName)]
        [Description(Resource.OptionsBehaviorShowFilterToolTipDescription)]
        [DefaultValue(true)]
        public bool ShowFilterToolTip { get; set; }

        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorCopyLineNumbersName)]
        [Description(Resource.OptionsBehaviorCopyLineNumbersDescription)]
        [DefaultValue(CopyLineNumbersState.WhenVisible)]
        public CopyLineNumbersState CopyLineNumbers { get; set; }

        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorShowMarkersColumnName)]
        [Description(Resource.OptionsBehaviorShowMarkersColumnDescription)]
        [DefaultValue(ShowMarkersState.WhenInUse)]
        public ShowMarkersState ShowMarkersColumn { get; set; }

        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorFiltersDirtiedName)]
        [Description(Resource.OptionsBehaviorFiltersDirtiedDescription)]
        [DefaultValue(FiltersDirtiedState.Always)]
        public FiltersDirtiedState FiltersDirtied { get; set; }

        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorFiltersColumnLayoutName)]
        [Description(Resource.OptionsBehaviorFiltersColumnLayoutDescription)]
        [DefaultValue(true)]
        public bool RememberFilterColumnLayout { get; set; }

        /// <summary>
        /// Grid input is limited to 1..100.
        /// </summary>
        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorTabSizeName)]
        [Description(Resource.OptionsBehaviorTabSizeDescription)]
        [DefaultValue(4)]
        [TypeConverter(typeof(TabSizeTypeConverter))]
        public int TabSize { get; set; }

        /// <summary>
        /// Edited through EncodingNameEditor and compared case-insensitively in Equals; the default
        /// is the literal text "System Default".
        /// </summary>
        [Category(Resource.OptionsBehaviorCategory)]
        [DisplayName(Resource.OptionsBehaviorDefaultEncodingName)]
        [Description(Resource.OptionsBehaviorDefaultEncodingDescription)]
        [DefaultValue("System Default")]
        [Editor(typeof(EncodingNameEditor), typeof(UITypeEditor))]
        public string DefaultEncodingName { get; set; }

        /// <summary>
        /// Each color is written as XmlColor instead of Color, and each DefaultValue names a system
        /// color by string.
        /// </summary>
        [Category(Resource.OptionsColorsAndFontsCategory)]
        [DisplayName(Resource.OptionsColorsAndFontsWindowTextColorName)]
        [Description(Resource.OptionsColorsAndFontsWindowTextColorDescription)]
        [DefaultValue(typeof(Color), "WindowText")]
        [XmlElement(typeof(XmlColor))]
        public Color WindowTextColor { get; set; }

        [Category(Resource.OptionsColorsAndFontsCategory)]
        [DisplayName(Resource.OptionsColorsAndFontsWindowColorName)]
        [Description(Resource.OptionsColorsAndFontsWindowColorDescription)]
        [DefaultValue(typeof(Color), "Window")]
        [XmlElement(typeof(XmlColor))]
        public Color WindowColor { get; set; }

        [Category(Resource.OptionsColorsAndFontsCategory)]
        [DisplayName(Resource.OptionsColorsAndFontsGrayTextColorName)]
        [Description(Resource.OptionsColorsAndFontsGrayTextColorDescription)]
        [DefaultValue(typeof(Color), "GrayText")]
        [XmlElement(typeof(XmlColor))]
        public Color GrayTextColor { get; set; }

        [Category(Resource.OptionsColorsAndFontsCategory)]
        [DisplayName(Resource.OptionsColorsAndFontsGrayBackgroundColorName)]
        [Description(Resource.OptionsColorsAndFontsGrayBackgroundColorDescription)]
        [DefaultValue(typeof(Color), "MenuBar")]
        [XmlElement(typeof(XmlColor))]
        public Color GrayBackgroundColor { get; set; }

        [Category(Resource.OptionsColorsAndFontsCategory)]
        [DisplayName(Resource.OptionsColorsAndFontsHighlightTextColorName)]
        [Description(Resource.OptionsColorsAndFontsHighlightTextColorDescription)]
        [DefaultValue(typeof(Color), "HighlightText")]
        [XmlElement(typeof(XmlColor))]
        public Color HighlightTextColor { get; set; }

        [Category(Resource.OptionsColorsAndFontsCategory)]
        [DisplayName(Resource.OptionsColorsAndFontsHighlightColorName)]
        [Description(Resource.OptionsColorsAndFontsHighlightColorDescription)]
        [DefaultValue(typeof(Color), "Highlight")]
        [XmlElement(typeof(XmlColor))]
        public Color HighlightColor { get; set; }

        [Category(Resource.OptionsColorsAndFontsCategory)]
        [DisplayName(Resource.OptionsColorsAndFontsFilterHighlightColorName)]
        [Description(Resource.OptionsColorsAndFontsFilterHighlightColorDescription)]
        [DefaultValue(typeof(Color), "ControlDark")]
        [XmlElement(typeof(XmlColor))]
        public Color FilterHighlightColor { get; set; }

        [Category(Resource.OptionsColorsAndFontsCategory)]
        [DisplayName(Resource.OptionsColorsAndFontsFilterHighlightBoxColorName)]
        [Description(Resource.OptionsColorsAndFontsFilterHighlightBoxColorDescription)]
        [DefaultValue(typeof(Color), "ControlDarkDark")]
        [XmlElement(typeof(XmlColor))]
        public Color FilterHighlightBoxColor { get; set; }
        /// <summary>
        /// XmlIgnore keeps the Font object out of the XML; it is stored through
        /// Serializable_LineFont, and the grid shows it through FontConverterNameAndSize.
        /// </summary>
        [XmlIgnore]
        [Category(Resource.OptionsColorsAndFontsCategory)]
        [DisplayName(Resource.OptionsColorsAndFontsLineFontName)]
        [Description(Resource.OptionsColorsAndFontsLineFontDescription)]
        [TypeConverter(typeof(FontConverterNameAndSize))]
        public Font LineFont { get; set; }
        /// <summary>
        /// Browsable(false) hides this string from the grid, while XmlSerializer still writes it as
        /// a public read-write property; the value is the standard Font TypeConverter's string
        /// form, and setting it replaces LineFont.
        /// </summary>
        [Browsable(false)]
        public string Serializable_LineFont
        {
            get { return TypeDescriptor.GetConverter(typeof(Font)).ConvertToString(LineFont); }
            set
            {
                var converter = TypeDescriptor.GetConverter(typeof(Font));
                LineFont = (Font)converter.ConvertFromString(value);
            }
        }
        /// <summary>
        /// Hidden from the grid and compared with ordinal string equality in Equals.
        /// </summary>
        [Browsable(false)]
        public string FilterColumnLayout { get; set; }

        public override bool Equals(object obj)
        {
            // Any argument that is not an OptionsBehaviorProperties becomes null through as and
            // compares unequal.
            var options = obj as OptionsBehaviorProperties;
            return Equals(options);
        }

        public bool Equals(OptionsBehaviorProperties options)
        {
            if (options == null)
            {
                return false;
            }

            // The font is compared only by family name, ignoring case, and by size, so a different
            // style still counts as equal; both LineFont values must be non-null.
            return (MaxNumberOfRecentItems == options.MaxNumberOfRecentItems)
                && (FileNameDisplayStyle == options.FileNameDisplayStyle)
                && (FileNameDisplayLength == options.FileNameDisplayLength)
                && (TabSize == options.TabSize)
                && (BeepOnSearchEnd == options.BeepOnSearchEnd)
                && (PasteTextOverwrite == options.PasteTextOverwrite)
                && (ShowLineNumbers == options.ShowLineNumbers)
                && (ShowFilterToolTip == options.ShowFilterToolTip)
                && (CopyLineNumbers == options.CopyLineNumbers)
                && (ShowMarkersColumn == options.ShowMarkersColumn)
                && (FiltersDirtied == options.FiltersDirtied)
                && (RememberFilterColumnLayout == options.RememberFilterColumnLayout)
                && (FilterColumnLayout == options.FilterColumnLayout)
                && (WindowColor == options.WindowColor)
                && (WindowTextColor == options.WindowTextColor)
                && (GrayBackgroundColor == options.GrayBackgroundColor)
                && (GrayTextColor == options.GrayTextColor)
                && (HighlightColor == options.HighlightColor)
                && (FilterHighlightColor == options.FilterHighlightColor)
                && (FilterHighlightBoxColor == options.FilterHighlightBoxColor)
                && (HighlightTextColor == options.HighlightTextColor)
                && (String.Compare(LineFont.FontFamily.Name, options.LineFont.FontFamily.Name, true) == 0)
                && (LineFont.Size == options.LineFont.Size)
                && (String.Compare(DefaultEncodingName, options.DefaultEncodingName, true) == 0)
                ;
        }

        public override int GetHashCode()
        {
            // A constant hash stays consistent with this Equals, at the cost of every instance
            // hashing alike.
            return 0;
        }

        public OptionsBehaviorProperties Clone()
        {
            // The object initializer runs after the constructor, so its defaults and default font
            // are overwritten with this instance's values.
            return new OptionsBehaviorProperties
            {
                MaxNumberOfRecentItems = this.MaxNumberOfRecentItems,
                FileNameDisplayStyle = this.FileNameDisplayStyle,
                FileNameDisplayLength = this.FileNameDisplayLength,
                TabSize = this.TabSize,
                BeepOnSearchEnd = this.BeepOnSearchEnd,
                PasteTextOverwrite = this.PasteTextOverwrite,
                ShowLineNumbers = this.ShowLineNumbers,
                ShowFilterToolTip = this.ShowFilterToolTip,
                CopyLineNumbers = this.CopyLineNumbers,
                ShowMarkersColumn = this.ShowMarkersColumn,
                FiltersDirtied = this.FiltersDirtied,
                RememberFilterColumnLayout = this.RememberFilterColumnLayout,
                FilterColumnLayout = this.FilterColumnLayout,
                WindowColor = this.WindowColor,
                WindowTextColor = this.WindowTextColor,
                GrayBackgroundColor = this.GrayBackgroundColor,
                GrayTextColor = this.GrayTextColor,
                HighlightColor = this.HighlightColor,
                FilterHighlightColor = this.FilterHighlightColor,
                FilterHighlightBoxColor = this.FilterHighlightBoxColor,
                HighlightTextColor = this.HighlightTextColor,
                LineFont = CTextAnalysisTool.SafeCreateFont(
                    this.LineFont.FontFamily.Name,
                    this.LineFont.Size),
                DefaultEncodingName = DefaultEncodingName,
            };
        }

        /// <summary>
        /// Follows the ShouldSerialize naming pattern used by component model descriptors for
        /// LineFont, and reports true when the font differs from the default family at 10 points.
        /// </summary>
        public bool ShouldSerializeLineFont()
        {
            return ((LineFont.FontFamily.Name != Settings.DefaultFontFamily)
                || (LineFont.Size != 10f));
        }
    }

    public class MaxNumberOfRecentItemsTypeConverter : IntRangeTypeConverter
    {
        public MaxNumberOfRecentItemsTypeConverter()
            : base(1, 20)
        {
        }
    }

    public class TabSizeTypeConverter : IntRangeTypeConverter
    {
        public TabSizeTypeConverter()
            : base(1, 100)
        {
        }
    }

    /// <summary>
    /// With int.MaxValue as the upper bound, only negative or unparsable input is rejected.
    /// </summary>
    public class FileNameDisplayLengthTypeConverter : IntRangeTypeConverter
    {
        public FileNameDisplayLengthTypeConverter()
            : base(0, int.MaxValue)
        {
        }
    }

    /// <summary>
    /// Base for integer settings entered as text: strings are parsed and checked against inclusive
    /// bounds, and other source types go to TypeConverter.
    /// </summary>
    public abstract class IntRangeTypeConverter : TypeConverter
    {
        public IntRangeTypeConverter(int minimumValue, int maximumValue)
        {
            m_minimumValue = minimumValue;
            m_maximumValue = maximumValue;
        }

        /// <summary>
        /// Declaring string as a source lets the grid pass typed text to ConvertFrom.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string)
                || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // The bounds are the message's two format arguments, so a rejected entry reports the
            // allowed range.
            var invalidValueMessage = string.Format(
                Resource.PreferencesDialogValidationError,
                m_minimumValue,
                m_maximumValue);

            // Parse failures and out-of-range values both end as FormatException with the same
            // message; for TabSize, "4" returns 4, while "0" and "abc" both throw.
            if (value is string)
            {
                var i = 0;
                try
                {
                    // Convert.ToInt32 throws OverflowException for strings outside the int range.
                    i = Convert.ToInt32(value);
                }
                catch (Exception exception) when (exception is FormatException || exception is OverflowException)
                {
                    throw new FormatException(invalidValueMessage, exception);
                }

                if (m_minimumValue <= i && i <= m_maximumValue)
                {
                    return i;
                }

                throw new FormatException(invalidValueMessage);
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }

            // No range check here, so any value convertible to int is written as its decimal text.
            if (destinationType == typeof(string))
            {
                return Convert.ToInt32(value).ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Inclusive bounds, set by the subclass constructor.
        /// </summary>
        private int m_minimumValue;
        private int m_maximumValue;
    }
}
