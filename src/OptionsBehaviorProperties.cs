namespace TextAnalysisTool.NET
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Xml.Serialization;
    using System.Drawing;

    /// <summary>
    /// Options shown in a PropertyGrid and stored with XmlSerializer. Every field added must also
    /// go into Equals and Clone.
    /// </summary>
    public class OptionsBehaviorProperties
    {
        /// <summary>
        /// Starts at every DefaultValue and the default font, as XmlSerializer leaves values equal
        /// to their DefaultValue out of the file.
        /// </summary>
        public OptionsBehaviorProperties()
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this))
            {
                property.ResetValue(this);
            }
            LineFont = new Font(Settings.DefaultFontFamily, 10);
            FilterColumnLayout = String.Empty;
        }

        [Category("Behavior")]
        [DisplayName("Max Number of Recent Items")]
        [Description("Maximum number of recent files or recent filter files displayed in the corresponding File menus.")]
        [DefaultValue(5)]
        [TypeConverter(typeof(MaxNumberOfRecentItemsTypeConverter))]
        public int MaxNumberOfRecentItems { get; set; }

        [Category("Behavior")]
        [DisplayName("File Name Display Style")]
        [Description("How to display the file name in the title bar.")]
        [DefaultValue(FileNameDisplayStyle.FileNameOnly)]
        public FileNameDisplayStyle FileNameDisplayStyle { get; set; }

        [Category("Behavior")]
        [DisplayName("File Name Display Length")]
        [Description("Length of the file name to display in the title bar. Only used for styles RetainPathEnd and RetainPathRootAndEnd.")]
        [DefaultValue(0)]
        [TypeConverter(typeof(FileNameDisplayLengthTypeConverter))]
        public int FileNameDisplayLength { get; set; }

        [Category("Behavior")]
        [DisplayName("Beep on Search End")]
        [Description("If set to true, will play a beep when the search wraps around the document.")]
        [DefaultValue(true)]
        public bool BeepOnSearchEnd { get; set; }

        [Category("Behavior")]
        [DisplayName("Overwrite Text on Paste")]
        [Description("Indicates whether attempts to paste text into the tool will always replace the current text, leave it alone, or ask the user.")]
        [DefaultValue(PasteTextOverwriteEnum.AlwaysAsk)]
        public PasteTextOverwriteEnum PasteTextOverwrite { get; set; }

        [Category("Behavior")]
        [DisplayName("Show Line Numbers")]
        [Description("Indicates whether or not to show line numbers.")]
        [DefaultValue(true)]
        public bool ShowLineNumbers { get; set; }

        [Category("Behavior")]
        [DisplayName("Show Filter Tool Tip")]
        [Description("Show a tool tip with the filters that match the line the pointer is over.")]
        [DefaultValue(true)]
        public bool ShowFilterToolTip { get; set; }

        [Category("Behavior")]
        [DisplayName("Copy Line Numbers")]
        [Description("Indicates when to include line numbers when copying text to the clipboard.")]
        [DefaultValue(CopyLineNumbersState.WhenVisible)]
        public CopyLineNumbersState CopyLineNumbers { get; set; }

        [Category("Behavior")]
        [DisplayName("Show Markers Column")]
        [Description("Indicates when to show the markers column next to the lines of text.")]
        [DefaultValue(ShowMarkersState.WhenInUse)]
        public ShowMarkersState ShowMarkersColumn { get; set; }

        [Category("Behavior")]
        [DisplayName("Mark Filters Changed")]
        [Description("Selects when the filter list is considered changed. AddRemoveEdit excludes changes like enable, disable, and move.")]
        [DefaultValue(FiltersDirtiedState.Always)]
        public FiltersDirtiedState FiltersDirtied { get; set; }

        [Category("Behavior")]
        [DisplayName("Remember Filter Column Layout")]
        [Description("Remember the order and width of columns in the filter list.")]
        [DefaultValue(true)]
        public bool RememberFilterColumnLayout { get; set; }

        [Category("Behavior")]
        [DisplayName("Tab Size")]
        [Description("Character width of each Tab character ('\\t').")]
        [DefaultValue(4)]
        [TypeConverter(typeof(TabSizeTypeConverter))]
        public int TabSize { get; set; }

        [Category("Behavior")]
        [DisplayName("Default Encoding")]
        [Description("The character encoding used to read a file. This can be overridden by UTF byte order marks or via the View/Encoding menu.")]
        [DefaultValue("System Default")]
        [Editor(typeof(EncodingNameEditor), typeof(UITypeEditor))]
        public string DefaultEncodingName { get; set; }

        [Category("Colors and Fonts")]
        [DisplayName("Window Text Color")]
        [Description("The text color in the line display area.")]
        [DefaultValue(typeof(Color), "WindowText")]
        [XmlElement(typeof(XmlColor))]
        public Color WindowTextColor { get; set; }

        [Category("Colors and Fonts")]
        [DisplayName("Window Color")]
        [Description("The background color in the line display area.")]
        [DefaultValue(typeof(Color), "Window")]
        [XmlElement(typeof(XmlColor))]
        public Color WindowColor { get; set; }

        [Category("Colors and Fonts")]
        [DisplayName("Gray Text Color")]
        [Description("The text color used both in the Markers Column and for the grayed out text in the line display area.")]
        [DefaultValue(typeof(Color), "GrayText")]
        [XmlElement(typeof(XmlColor))]
        public Color GrayTextColor { get; set; }

        [Category("Colors and Fonts")]
        [DisplayName("Gray Background Color")]
        [Description("The background color used both in the Markers Column and for the grayed out text in the line display area.")]
        [DefaultValue(typeof(Color), "MenuBar")]
        [XmlElement(typeof(XmlColor))]
        public Color GrayBackgroundColor { get; set; }

        [Category("Colors and Fonts")]
        [DisplayName("Highlight Text Color")]
        [Description("The text color used for the selected lines in the line display area.")]
        [DefaultValue(typeof(Color), "HighlightText")]
        [XmlElement(typeof(XmlColor))]
        public Color HighlightTextColor { get; set; }

        [Category("Colors and Fonts")]
        [DisplayName("Highlight Color")]
        [Description("The background color used for the selected lines in the line display area.")]
        [DefaultValue(typeof(Color), "Highlight")]
        [XmlElement(typeof(XmlColor))]
        public Color HighlightColor { get; set; }

        [Category("Colors and Fonts")]
        [DisplayName("Filter Highlight Color")]
        [Description("The background color used for the selected filters in the filter display area.")]
        [DefaultValue(typeof(Color), "ControlDark")]
        [XmlElement(typeof(XmlColor))]
        public Color FilterHighlightColor { get; set; }

        [Category("Colors and Fonts")]
        [DisplayName("Filter Highlight Box Color")]
        [Description("The focus box color drawn around the selected filters in the filter display area.")]
        [DefaultValue(typeof(Color), "ControlDarkDark")]
        [XmlElement(typeof(XmlColor))]
        public Color FilterHighlightBoxColor { get; set; }
        /// <summary>
        /// Font cannot be stored by XmlSerializer, so it is ignored here and saved as a string
        /// through Serializable_LineFont.
        /// </summary>
        [XmlIgnore]
        [Category("Colors and Fonts")]
        [DisplayName("Line Font")]
        [Description("The font used for displaying lines.")]
        [TypeConverter(typeof(FontConverterNameAndSize))]
        public Font LineFont { get; set; }
        [Browsable(false)]
        public string Serializable_LineFont
        {
            get { return TypeDescriptor.GetConverter(typeof(Font)).ConvertToString(LineFont); }
            set
            {
                var converter = TypeDescriptor.GetConverter(typeof(Font));
                // A malformed string makes the converter throw while the options are being read.
                LineFont = (Font)converter.ConvertFromString(value);
            }
        }
        [Browsable(false)]
        public string FilterColumnLayout { get; set; }

        public override bool Equals(object obj)
        {
            var options = obj as OptionsBehaviorProperties;
            return Equals(options);
        }

        /// <summary>
        /// Font family and encoding names are compared case-insensitively, while the font style is
        /// ignored. A null LineFont on either side throws.
        /// </summary>
        public bool Equals(OptionsBehaviorProperties options)
        {
            if (options == null)
            {
                return false;
            }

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

        /// <summary>
        /// A constant hash stays consistent with Equals, which compares mutable properties.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        public OptionsBehaviorProperties Clone()
        {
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
                    this.LineFont.Size,
                    100,
                    null),
                DefaultEncodingName = DefaultEncodingName,
            };
        }

        /// <summary>
        /// XmlSerializer calls this by name; a font equal to the default family at 10 points is not
        /// written out.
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

    public class FileNameDisplayLengthTypeConverter : IntRangeTypeConverter
    {
        public FileNameDisplayLengthTypeConverter()
            : base(0, int.MaxValue)
        {
        }
    }

    /// <summary>
    /// Accepts only integer strings inside [min, max] and reports parse failures and out-of-range
    /// values as FormatException, the same way in both cases.
    /// </summary>
    public abstract class IntRangeTypeConverter : TypeConverter
    {
        public IntRangeTypeConverter(int minimumValue, int maximumValue)
        {
            m_minimumValue = minimumValue;
            m_maximumValue = maximumValue;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string)
                || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            var invalidValueMessage = string.Format(
                "The value should be an integer between {0} and {1}.",
                m_minimumValue,
                m_maximumValue);

            if (value is string)
            {
                var i = 0;
                try
                {
                    // Convert.ToInt32 throws OverflowException for strings outside the int range.
                    i = (int)Convert.ToInt32(value);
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

            if (destinationType == typeof(string))
            {
                return Convert.ToInt32(value).ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        private int m_minimumValue;
        private int m_maximumValue;
    }
}
