using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// FilterLine logic used with a 'MatchesText' filter.
    /// Filters out lines with the given literal text or regular expression.
    /// </summary>
    sealed class MatchesTextFilter : Filter
    {
        #region Member variables.

        /// <summary>
        /// The regex is built once in the constructor. Null means plain substring matching.
        /// </summary>
        private readonly Regex m_regEx;
        /// <summary>
        /// Set in InitializeAccepts. Case-insensitive Accepts calls made without it dereference
        /// null.
        /// </summary>
        private CompareInfo m_compareInfo;

        #endregion

        #region Class methods.

        /// <summary>
        /// Initializes a new instance of the MatchesTextFilter class.
        /// </summary>
        /// <param name="enabled">Whether the filter is enabled.</param>
        /// <param name="excluding">Whether the filter is excluding or not excluding.</param>
        /// <param name="foreColor">The foreground color of the filter.</param>
        /// <param name="backColor">The background color of the filter.</param>
        /// <param name="str">The filter string.</param>
        /// <param name="caseSensitive">Determine filter is case sensitive or not.</param>
        /// <param name="usesRegularExpression">Determine if filter uses regular expression.</param>
        public MatchesTextFilter(bool enabled, bool excluding, Color foreColor, Color backColor,
            string str, bool caseSensitive, bool usesRegularExpression) :
            this(enabled, excluding, foreColor, backColor, str, caseSensitive, usesRegularExpression, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the MatchesTextFilter class.
        /// </summary>
        /// <param name="enabled">Whether the filter is enabled.</param>
        /// <param name="excluding">Whether the filter is excluding or not excluding.</param>
        /// <param name="foreColor">The foreground color for use with matching.</param>
        /// <param name="backColor">The background color for use with matching.</param>
        /// <param name="str">The filter string.</param>
        /// <param name="caseSensitive">Determine filter is case sensitive or not.</param>
        /// <param name="usesRegularExpression">Determine if filter uses regular expression.</param>
        /// <param name="description">The description of the filter.</param>
        public MatchesTextFilter(bool enabled, bool excluding, Color foreColor, Color backColor,
            string str, bool caseSensitive, bool usesRegularExpression, string description) :
            base(enabled, excluding, foreColor, backColor, description)
        {
            Text = str;
            CaseSensitive = caseSensitive;
            // An invalid pattern throws ArgumentException from the Regex constructor, so
            // construction fails and no filter exists.
            m_regEx = usesRegularExpression ? new Regex(str, DefaultRegexOptions |
                ((caseSensitive) ? 0 : RegexOptions.IgnoreCase)) : null;
        }

        //---------------------------------------------------------------------
        #region Public interface functions

        /// <summary>
        /// Performs the initializations on the CultureInfo culture.
        /// </summary>
        public override void InitializeAccepts()
        {
            // The current culture is captured once per filtering pass, so every line in the pass
            // compares the same way.
            m_compareInfo = CultureInfo.CurrentCulture.CompareInfo;
        }

        /// <summary>
        /// Checks if the line at line number contains the filter text.
        /// </summary>
        /// <param name="lineCollection">Line collection object on which the method is invoked.</param>
        /// <param name="lineNumber">Line number to check against the filter.</param>
        /// <returns>True or false on whether the specified line passes the filter.</returns>
        public override bool Accepts(LineCollection lineCollection, int lineNumber)
        {
            string lineText = lineCollection.GetLineText(lineNumber);

            if (m_regEx == null)
            {
                if (CaseSensitive)
                {
                    // The case-sensitive path uses string.IndexOf(string), which compares with the
                    // current culture rather than ordinally.
                    return (-1 != lineText.IndexOf(Text));
                }
                else
                {
                    // The case-insensitive path folds case with the culture captured in
                    // InitializeAccepts.
                    return (-1 != m_compareInfo.IndexOf(lineText, Text, CompareOptions.IgnoreCase));
                }
            }
            else
            {
                // The regex already carries IgnoreCase when needed, so CaseSensitive is not
                // checked on this path.
                return (m_regEx.IsMatch(lineText));

            }
        }

        //---------------------------------------------------------------------
        // Override class properties.

        public override string FilterType
        {
            get
            {
                // "[R]" marks a regex filter in the UI. Plain-text filters show no tag.
                if (m_regEx != null)
                    return Resource.FilterToStringRegularExpression;
                else
                    return Resource.FilterToStringMatches;
            }
        }

        public override string FilterPattern
        {
            get
            {
                return Text;
            }
        }

        #endregion

        #endregion

        #region Class properties.

        /// <summary>
        /// Gets the default regex options used in this class.
        /// </summary>
        /// <value>The default regex options.</value>
        public static RegexOptions DefaultRegexOptions
        {
            // Singleline lets "." match newline characters. Compiled is left out on purpose, as
            // the note below explains.
            get
            {
                // RegexOptions.Compiled evaluated to be counterintuitive considering the performance, since compiled options requires
                // that the pattern be parsed and compiled to Intermediate Language (which takes some overhead) and initial regex
                // match is slow, however all subsequent matches are extremely fast.
                return RegexOptions.Singleline;
            }
        }

        /// <summary>
        /// The filter text to check lines against.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance uses regular expression.
        /// </summary>
        /// <value><c>true</c> if using regular expression; otherwise, <c>false</c>.</value>
        public bool RegularExpression
        {
            get
            {
                // Derived from the regex's presence, so it stays consistent with the flag passed
                // at construction.
                return (m_regEx != null);
            }
        }

        #endregion
    }
}
