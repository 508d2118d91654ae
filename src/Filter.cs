using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using ToolBox;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// Abstract base class for all filters.
    /// It should be able to check if a line of text complies with a filter.
    /// FilterLines goes through a line collection asking each it that complies with the filter.
    /// </summary>
    abstract class Filter
    {
        /// <summary>
        /// Datum of source lines.
        /// </summary>
        protected LineCollection m_sourceLines;

        /// <summary>
        /// Collection of filtered lines.
        /// </summary>
        protected LineCollection m_filteredLines;

        #region Class methods.

        /// <summary>
        /// Initializes a new instance of the <see cref="Filter"/> class.
        /// </summary>
        /// <param name="enabled">The enabled property.</param>
        /// <param name="excluding">Whether the filter is excluding.</param>
        /// <param name="foreColor">The foreground color of the filter.</param>
        /// <param name="backColor">The background color of the filter.</param>
        /// <param name="description">The description for filter.</param>
        public Filter(bool enabled, bool excluding, Color foreColor, Color backColor, string description)
        {
            // The base class stores only the shared display state. Each subclass supplies its
            // matching rule through Accepts.
            Enabled = enabled;
            Excluding = excluding;
            ForegroundColor = foreColor;
            BackgroundColor = backColor;
            Description = description;
        }

        #region Base Class methods.

        /// <summary>
        /// Return true if the line with number lineNumber passes the filter, false otherwise.
        /// </summary>
        /// <param name="lineCollection">Line collection object on which the method is invoked.</param>
        /// <param name="lineNumber">lineNumber to verify.</param>
        /// <returns>Whether a line is accepted.</returns>
        public abstract bool Accepts(LineCollection lineCollection, int lineNumber);

        /// <summary>
        /// Type of the filter. The string is used in the UI.
        /// </summary>
        /// <value>The type of the filter.</value>
        public abstract string FilterType { get; }

        /// <summary>
        /// String representation of the filter.
        /// </summary>
        public abstract string FilterPattern { get; }

        #endregion
        #endregion

        #region Class properties.

        /// <summary>
        /// Indicates if the filter is enabled. Only enabled filters will be applied.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled { get; set; }

        /// <summary>
        /// Excluding lines are not displayed, Not-excluding lines are displayed.
        /// </summary>
        /// <value><c>true</c> if lines are excluded; otherwise, <c>false</c>.</value>
        public bool Excluding { get; protected set; }

        /// <summary>
        /// Gets the foreground color of the filter.
        /// </summary>
        /// <value>The color of the foreground.</value>
        public Color ForegroundColor { get; protected set; }

        /// <summary>
        /// Gets the background color of the filter.
        /// </summary>
        /// <value>The color of the background.</value>
        public Color BackgroundColor { get; protected set; }

        /// <summary>
        /// The line collection after filtering has completed.
        /// </summary>
        public LineCollection FilteredLines
        {
            get
            {
                return m_filteredLines;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the filter is case sensitive.
        /// </summary>
        /// <value><c>true</c> if case sensitive; otherwise, <c>false</c>.</value>
        public bool CaseSensitive { get; protected set; }

        /// <summary>
        /// Gets the description associated with each filter.
        /// </summary>
        public string Description { get; protected set; }

        #endregion
        #region Public class methods.

        /// <summary>
        /// Interface function to be called before a series of Accepts function calls upon iteration over LineCollection object.
        /// </summary>
        public virtual void InitializeAccepts()
        {
        }

        /// <summary>
        /// Interface function to be called after a series of Accepts function calls upon iteration over LineCollection object.
        /// </summary>
        public virtual void UninitializeAccepts()
        {
        }

        /// <summary>
        /// Determines whether [filter lines necessary] [the specified source lines].
        /// </summary>
        /// <param name="sourceLines">The source lines.</param>
        /// <returns>
        /// 	<c>true</c> if [filter lines necessary] [the specified source lines]; otherwise, <c>false</c>.
        /// </returns>
        public bool FilterLinesNecessary(LineCollection sourceLines)
        {
            // A different source collection invalidates the cached result. Only reference identity
            // is checked, so in-place changes to the same collection are not detected.
            if (!object.ReferenceEquals(m_sourceLines, sourceLines))
            {
                m_sourceLines = sourceLines;
                m_filteredLines = null;
            }

            // A disabled filter never asks for refiltering, but it keeps the source reference so
            // that enabling it later filters the current lines.
            return (Enabled && m_filteredLines == null);
        }

        /// <summary>
        /// Constructs a filtered line collection in m_filteredLines out of the text lines in m_sourceLines.
        /// </summary>
        public void FilterLines()
        {
            // The cached result is reused. Callers reset m_filteredLines to null to force a new
            // pass.
            if (m_filteredLines == null)
            {
                // Subclasses set up per-pass state here. MatchesTextFilter, for example, reads the
                // current culture, which Accepts depends on.
                InitializeAccepts();
                m_filteredLines = new LineCollection(m_sourceLines, this);
                UninitializeAccepts();
            }
        }

        /// <summary>
        /// Returns true only when this filter's cached lines depend on the given marker and need
        /// refiltering. The base class depends on no marker.
        /// </summary>
        public virtual bool MarkersChanged(int marker)
        {
            return false;
        }

        /// <summary>
        /// A filter that has not filtered yet has no lines to refresh, so this is a no-op for it.
        /// </summary>
        public void RefreshLinesLength()
        {
            if (m_filteredLines != null)
            {
                m_filteredLines.RefreshLinesLength();
            }
        }

        #endregion

        #region Class Constants.

        // Node.
        protected const string m_xmlString_filterNode = "filter";

        // Attributes.
        protected const string m_xmlString_enabled = "enabled";
        protected const string m_xmlString_excluding = "excluding";
        protected const string m_xmlString_foreColor = "foreColor";
        protected const string m_xmlString_backColor = "backColor";
        /// <summary>
        /// Older files store the foreground as "color". FromXml reads it only when "foreColor" is
        /// absent.
        /// </summary>
        protected const string m_xmlString_backCompatibilityColor = "color";
        protected const string m_xmlString_description = "description";

        protected const string m_xmlString_type = "type";
        //    matches_text
        protected const string m_xmlString_case_sensitive = "case_sensitive";
        protected const string m_xmlString_regular_expression = "regex";
        protected const string m_xmlString_text = "text";
        //    marked
        protected const string m_xmlString_marker = "marker";

        // Values:
        protected const string m_xmlString_filterTypeMarked = "marked";
        protected const string m_xmlString_filterTypeMatchesText = "matches_text";

        /// <summary>
        /// Booleans are serialised as "y" or "n", and FromXml parses them back with FromYNToBool.
        /// </summary>
        protected const string m_xmlString_yes = "y";
        protected const string m_xmlString_no = "n";

        #endregion

        #region XML support
        /// <summary>
        /// Adds filter node to the existing XMLTextWriter instance. 
        /// Uses constant String values to populate the filter as a single node.
        /// </summary>
        /// <param name="xmlWriter">An instance of XmlTextWriter.</param>
        public void ToXml(XmlTextWriter xmlWriter)
        {
            #region Write the filter node with associated attributes.
            xmlWriter.WriteStartElement(m_xmlString_filterNode);
            // Attribute order and names form the file format read by FromXml. Renaming one breaks
            // existing filter files.
            xmlWriter.WriteAttributeString(m_xmlString_enabled, Enabled ? m_xmlString_yes : m_xmlString_no);
            xmlWriter.WriteAttributeString(m_xmlString_excluding, Excluding ? m_xmlString_yes : m_xmlString_no);
            // A null description is written as an empty attribute, so FromXml always reads back a
            // string.
            xmlWriter.WriteAttributeString(m_xmlString_description, ((Description != null) ? Description : string.Empty));

            // An empty colour is omitted entirely. FromXml then leaves it as Color.Empty, meaning
            // no colour.
            if (Color.Empty != ForegroundColor)
            {
                xmlWriter.WriteAttributeString(m_xmlString_foreColor, ForegroundColor.ToRgbString());
            }

            if (Color.Empty != BackgroundColor)
            {
                xmlWriter.WriteAttributeString(m_xmlString_backColor, BackgroundColor.ToRgbString());
            }

            // Type-specific attributes are chosen by the concrete class. Any other subclass is
            // written without a type and reads back as null.
            if (this is MatchesTextFilter)
            {
                MatchesTextFilter matchesTextFilter = (MatchesTextFilter)this;
                xmlWriter.WriteAttributeString(m_xmlString_type, m_xmlString_filterTypeMatchesText);
                xmlWriter.WriteAttributeString(m_xmlString_case_sensitive, matchesTextFilter.CaseSensitive ? m_xmlString_yes : m_xmlString_no);
                xmlWriter.WriteAttributeString(m_xmlString_regular_expression, matchesTextFilter.RegularExpression ? m_xmlString_yes : m_xmlString_no);
                xmlWriter.WriteAttributeString(m_xmlString_text, matchesTextFilter.Text);
            }
            else if (this is MarkedFilter)
            {
                MarkedFilter markedFilter = (MarkedFilter)this;
                xmlWriter.WriteAttributeString(m_xmlString_type, m_xmlString_filterTypeMarked);
                // Markers are stored 1-based. Internal marker 0 is written as "1", matching the
                // display in FilterPattern.
                xmlWriter.WriteAttributeString(m_xmlString_marker,
                    (markedFilter.Marker + 1).ToString(System.Globalization.CultureInfo.CurrentCulture));
            }

            xmlWriter.WriteEndElement();
            #endregion
        }

        /// <summary>
        /// Takes a xml node and parses it into instance of a filter. XmlTextReader also uses the same approach to parse but
        /// perhaps instead we should use this approach of building from a node.
        /// </summary>
        /// <param name="filterNode">The filter node.</param>
        /// <returns>An instance of 'Filter'.</returns>
        public static Filter FromXml(XmlNode filterNode)
        {
            // enabled, excluding and type are required. If one is missing, GetNamedItem returns
            // null and the Value access throws NullReferenceException.
            XmlAttributeCollection attributeCollection = filterNode.Attributes;

            // Enabled and Excluding are parsed in the same way, so we can parse them outside the validation chain.
            bool enabled = attributeCollection.GetNamedItem(m_xmlString_enabled).Value.FromYNToBool();
            bool excluding = attributeCollection.GetNamedItem(m_xmlString_excluding).Value.FromYNToBool();
            
            Color foregroundColor = Color.Empty;
            Color backgroundColor = Color.Empty;
            string description = string.Empty;

            XmlNode foregroundNode = attributeCollection.GetNamedItem(m_xmlString_foreColor);
            // Sometimes the node is only referred as color due to some legacy xml documents having color instead of forecolor.
            // In such cases color and forecolor remain the same so assign the color node as forecolor, too.
            XmlNode colorNode = attributeCollection.GetNamedItem(m_xmlString_backCompatibilityColor);
            // "foreColor" takes precedence over the legacy "color" when both are present.
            XmlNode foreNode = (foregroundNode != null) ? foregroundNode : colorNode;

            if (foreNode != null)
            {
                // Alpha values are not stored, so we need to set the alpha bits in the Int32 properly.
                // This can be achieved by setting each alpha bit to 1.
                foregroundColor = Color.FromArgb(Convert.ToInt32(foreNode.Value, 16) | unchecked((int)0xFF000000));
            }

            XmlNode backgroundNode = attributeCollection.GetNamedItem(m_xmlString_backColor);

            if (backgroundNode != null)
            {
                // Alpha values are not stored, so we need to set the alpha bits in the Int32 properly.
                // This can be achieved by setting each alpha bit to 1.
                backgroundColor = Color.FromArgb(Convert.ToInt32(backgroundNode.Value, 16) | unchecked((int)0xFF000000));
            }

            XmlNode descriptionNode = attributeCollection.GetNamedItem(m_xmlString_description);

            if (descriptionNode != null)
            {
                description = descriptionNode.Value;
            }

            // An unknown type value falls through to the null return below rather than throwing.
            string type = attributeCollection.GetNamedItem(m_xmlString_type).Value;

            if (m_xmlString_filterTypeMatchesText == type)
            {
                // Case sensitivity node needed for 'matches text' filter.
                XmlNode caseSensitivityNode = attributeCollection.GetNamedItem(m_xmlString_case_sensitive);
                // RegEx node needed for 'matches text' filter.
                XmlNode useRegularExpressionNode = attributeCollection.GetNamedItem(m_xmlString_regular_expression);
                // Text node needed for 'matches text' filter.
                XmlNode textNode = attributeCollection.GetNamedItem(m_xmlString_text);

                // Ensure that we have non-null nodes, throw otherwise.
                Utility.ThrowExceptionIf(caseSensitivityNode == null || useRegularExpressionNode == null || textNode == null, null,
                    typeof(ApplicationException));

                // Parse values.
                bool caseSensitive = caseSensitivityNode.Value.FromYNToBool();
                bool useRegularExpression = useRegularExpressionNode.Value.FromYNToBool();
                string text = textNode.Value;

                // Empty text is rejected because it would match every line.
                Utility.ThrowExceptionIf(text.Length == 0, null, typeof(ApplicationException));

                return new MatchesTextFilter(enabled, excluding, foregroundColor, backgroundColor,
                    text, caseSensitive, useRegularExpression, description);
            }
            else if (m_xmlString_filterTypeMarked == type)
            {
                // Enum value for which mark do we need to filter on. This node is needed for 'marked' filter.
                XmlNode markerNode = attributeCollection.GetNamedItem(m_xmlString_marker);
                Utility.ThrowExceptionIf(markerNode == null, null, typeof(ApplicationException));

                // The value is 1-based in the file. "1" becomes marker 0, and only 1 to 8 pass the
                // range check below.
                int marker = int.Parse(markerNode.Value, System.Globalization.CultureInfo.CurrentCulture) - 1;
                Utility.ThrowExceptionIf((marker < 0) || (LineCollection.maxMark <= marker), null, typeof(ApplicationException));

                return new MarkedFilter(enabled, excluding, foregroundColor, backgroundColor, marker, description);
            }

            // Null means an unrecognised filter type, and callers must handle it.
            return null;
        }

        #endregion
    }
}
