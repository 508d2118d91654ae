using System.Drawing;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// FilterLine logic used with a 'Marked' filter.
    /// Filters lines marked with the given marker.
    /// </summary>
    sealed class MarkedFilter : Filter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MarkedFilter"/> class.
        /// </summary>
        /// <param name="enabled">a value indicating whether this instance is enabled.</param>
        /// <param name="excluding">a value indicating whether this instance is excluding.</param>
        /// <param name="foreColor">a color value indicating the foreground color of the filter.</param>
        /// <param name="backColor">a color value indicating the background color of the filter.</param>
        /// <param name="marker">The marker.</param>
        public MarkedFilter(bool enabled, bool excluding, Color foreColor, Color backColor, int marker) :
            this(enabled, excluding, foreColor, backColor, marker, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MarkedFilter"/> class.
        /// </summary>
        /// <param name="enabled">a value indicating whether this instance is enabled.</param>
        /// <param name="excluding">a value indicating whether this instance is excluding.</param>
        /// <param name="foreColor">a color value indicating the foreground color of the filter.</param>
        /// <param name="backColor">a color value indicating the background color of the filter.</param>
        /// <param name="marker">The marker.</param>
        /// <param name="description">The description.</param>
        public MarkedFilter(bool enabled, bool excluding, Color foreColor, Color backColor, int marker, string description) :
            base(enabled, excluding, foreColor, backColor, description)
        {
            // The marker is 0-based. FromXml limits it to 0 to 7, but this constructor does not
            // check it.
            Marker = marker;
        }

        #region Class Properties.

        /// <summary>
        /// Gets the filter's marker.
        /// </summary>
        /// <value>The marker.</value>
        public int Marker { get; private set; }

        #endregion

        #region Public methods.

        /// <summary>
        /// Checks if the line at line number is marked by the filter's marker.
        /// </summary>
        /// <param name="lineCollection">Line collection object on which the method is invoked.</param>
        /// <param name="lineNumber">Index to check.</param>
        /// <returns>Whether the line is accepted.</returns>
        public override bool Accepts(LineCollection lineCollection, int lineNumber)
        {
            // Acceptance depends on marker state held in the line collection, not on the line
            // text.
            return lineCollection.IsLineMarkedBy(lineNumber, Marker);
        }

        /// <summary>
        /// Markerses the changed.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <returns>Whether the markers of the line are changed.</returns>
        public override bool MarkersChanged(int marker)
        {
            bool changed = false;

            // Only this filter's own marker invalidates its cache. The cache is cleared even when
            // the filter is disabled.
            if (marker == Marker)
            {
                m_filteredLines = null;
                // A refilter is reported only for enabled filters, since disabled ones do not take
                // part in the result.
                changed = Enabled;
            }

            return changed;
        }

        //---------------------------------------------------------------------
        // Override class properties.
        public override string FilterType
        {
            get
            {
                return Resource.FilterToStringMarkedFormatString;
            }
        }

        public override string FilterPattern
        {
            get
            {
                // Shown 1-based, matching the value written to XML.
                return (Marker + 1).ToString();
            }
        }

        #endregion
    }
}
