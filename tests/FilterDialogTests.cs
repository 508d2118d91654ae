/*
 * Tests the filter dialog without showing it: each test fills the dialog's named controls, runs
 * the non-public OK handler, and then reads the result. A single filter comes back through
 * FilterObject, and a multi-edit comes back through FilterList. The tests cover how text, colour,
 * check and marker fields map onto MatchesTextFilter and MarkedFilter. They also cover when the OK
 * button must stay disabled. MatchesTextFilter arguments run in this order: enabled, excluding,
 * foreground, background, text, case sensitive, regex and an optional description.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TextAnalysisTool.NET.Tests
{
    public class FilterDialogTests
    {
        static T Get<T>(FilterDialog dialog, string name) where T : Control
        {
            // The search includes nested children. Indexing [0] throws if no control has that
            // name, so a renamed field fails the test at once.
            return (T)dialog.Controls.Find(name, true)[0];
        }

        static void ClickOK(FilterDialog dialog)
        {
            // Asserting the button is enabled first means the test never accepts input that a user
            // could not submit.
            Assert.True(Get<Button>(dialog, "m_okButton").Enabled);
            // The non-public click handler is invoked through reflection with a null sender and
            // null event args, so the dialog never has to be shown or given a message loop.
            typeof(FilterDialog).GetMethod("OK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, null });
        }

        /// <summary>
        /// This matches the colour-source delegate the dialog takes, called with a flag for the
        /// background box. It returns an empty array for either box, so no extra colours come from
        /// the caller.
        /// </summary>
        static int[] NoColors(bool background)
        {
            return new int[0];
        }

        [Fact]
        public void AddMakesAnEnabledTextFilterFromTheFields()
        {
            // The text passed to this constructor seeds the text box, which the next assertion
            // checks before the test overwrites it.
            using (var dialog = new FilterDialog("ERROR", NoColors))
            {
                Assert.Equal("ERROR", Get<ComboBox>(dialog, "m_textCombo").Text);
                Get<ComboBox>(dialog, "m_textCombo").Text = @"err\d+";
                Get<CheckBox>(dialog, "m_caseSensitiveCheck").Checked = true;
                Get<CheckBox>(dialog, "m_regularExpressionCheck").Checked = true;
                Get<CheckBox>(dialog, "m_excludingCheck").Checked = true;
                Get<ColorComboBox>(dialog, "m_foreColorCombo").SelectedColor = Color.Red;
                Get<ColorComboBox>(dialog, "m_backColorCombo").SelectedColor = Color.Yellow;
                Get<TextBox>(dialog, "m_descriptionTextBox").Text = "errors";
                ClickOK(dialog);

                var filter = (MatchesTextFilter)dialog.FilterObject;
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.True(filter.Enabled && filter.Excluding && filter.CaseSensitive && filter.RegularExpression);
                Assert.Equal(@"err\d+", filter.Text);
                Assert.Equal(Color.Red.ToArgb(), filter.ForegroundColor.ToArgb());
                Assert.Equal(Color.Yellow.ToArgb(), filter.BackgroundColor.ToArgb());
                Assert.Equal("errors", filter.Description);
            }
            // A custom colour stays in its own box: another box's custom entry is still empty.
            new ColorComboBox(true).SelectedColor = Color.FromArgb(1, 2, 3);
            var other = new ColorComboBox(true);
            // The custom entry is the last item in the box, so Count - 1 selects it.
            other.SelectedIndex = other.Items.Count - 1;
            Assert.Equal(Color.Empty, other.SelectedColor);
        }

        [Fact]
        public void EditKeepsTheEnabledStateAndCanMakeAMarkerFilter()
        {
            // The filter starts disabled, excluding and case sensitive, with a blue background and
            // the description "old".
            var old = new MatchesTextFilter(false, true, Color.Empty, Color.Blue, "abc", true, false, "old");
            using (var dialog = new FilterDialog(null, old, NoColors))
            {
                Assert.Equal("abc", Get<ComboBox>(dialog, "m_textCombo").Text);
                Assert.True(Get<CheckBox>(dialog, "m_excludingCheck").Checked);
                // Index 1 of the type box switches the dialog to a marker filter, which the cast
                // to MarkedFilter confirms.
                Get<ComboBox>(dialog, "m_filterTypeCombo").SelectedIndex = 1;
                Get<ComboBox>(dialog, "m_markerCombo").Text = "4";
                ClickOK(dialog);

                var filter = (MarkedFilter)dialog.FilterObject;
                // The marker box shows values one higher than the stored marker, so typing "4"
                // stores 3.
                Assert.Equal(3, filter.Marker);
                // Enabled is not a dialog field, so it carries over from the edited filter even
                // though the type changed.
                Assert.False(filter.Enabled);
                Assert.True(filter.Excluding);
                Assert.Equal(Color.Blue.ToArgb(), filter.BackgroundColor.ToArgb());
                Assert.Equal("old", filter.Description);
            }
        }

        [Fact]
        public void MultiEditChangesOneFieldAndKeepsEachFiltersOwnValues()
        {
            var a = new MatchesTextFilter(true, false, Color.Empty, Color.Yellow, "abc", true, false, "one");
            var b = new MatchesTextFilter(false, true, Color.Red, Color.Empty, @"x\d", false, true, "two");
            // The two filters differ in text, regex and every check, so those fields open as
            // "multiple" or indeterminate rather than picking either filter's value.
            using (var dialog = new FilterDialog(null, new List<Filter> { a, b }, NoColors))
            {
                Assert.Equal(Resource.MultipleValuesTextboxText, Get<ComboBox>(dialog, "m_textCombo").Text);
                Assert.Equal(CheckState.Indeterminate, Get<CheckBox>(dialog, "m_regularExpressionCheck").CheckState);
                // Black is not the default entry that "multiple" moves down to second place.
                Get<ColorComboBox>(dialog, "m_foreColorCombo").SelectedColor = Color.Black;
                ClickOK(dialog);

                // A multi-edit leaves FilterObject null and returns one edited filter per input,
                // in input order, in FilterList.
                Assert.Null(dialog.FilterObject);
                var x = (MatchesTextFilter)dialog.FilterList[0];
                var y = (MatchesTextFilter)dialog.FilterList[1];
                Assert.Equal(2, dialog.FilterList.Count);
                Assert.Equal(Color.Black.ToArgb(), x.ForegroundColor.ToArgb());
                Assert.Equal(Color.Black.ToArgb(), y.ForegroundColor.ToArgb());
                // Only the foreground colour was touched, so each filter keeps its own enabled,
                // excluding, case and regex flags.
                Assert.True(x.Enabled && !x.Excluding && x.CaseSensitive && !x.RegularExpression);
                Assert.True(!y.Enabled && y.Excluding && !y.CaseSensitive && y.RegularExpression);
                Assert.Equal(new[] { "abc", @"x\d" }, new[] { x.Text, y.Text });
                Assert.Equal(new[] { "one", "two" }, new[] { x.Description, y.Description });
                Assert.Equal(new[] { Color.Yellow.ToArgb(), Color.Empty.ToArgb() }, new[] { x.BackgroundColor.ToArgb(), y.BackgroundColor.ToArgb() });
            }
        }

        [Fact]
        public void OKStaysDisabledForEmptyTextBadRegexAndBadMarker()
        {
            using (var dialog = new FilterDialog(null, NoColors))
            {
                var ok = Get<Button>(dialog, "m_okButton");
                Assert.False(ok.Enabled);
                // "a(b" is acceptable as plain text. Only once the regex box is ticked does its
                // unbalanced parenthesis make it invalid.
                Get<ComboBox>(dialog, "m_textCombo").Text = "a(b";
                Assert.True(ok.Enabled);
                Get<CheckBox>(dialog, "m_regularExpressionCheck").Checked = true;
                Assert.False(ok.Enabled);

                Get<ComboBox>(dialog, "m_filterTypeCombo").SelectedIndex = 1;
                // In marker mode the bad regex text no longer blocks OK.
                Assert.True(ok.Enabled);
                // The marker box accepts "4", as the edit test shows, but "9" disables OK.
                Get<ComboBox>(dialog, "m_markerCombo").Text = "9";
                Assert.False(ok.Enabled);
            }
        }

        [Fact]
        public void MultiEditRefusesARegexThatAKeptTextCannotBe()
        {
            // Both filters have regex off, and the texts differ, so the text box shows "multiple"
            // and each filter keeps its own text.
            var a = new MatchesTextFilter(true, false, Color.Empty, Color.Empty, "a(b", false, false);
            var b = new MatchesTextFilter(true, false, Color.Empty, Color.Empty, "cd", false, false);
            using (var dialog = new FilterDialog(null, new List<Filter> { a, b }, NoColors))
            {
                Assert.True(Get<Button>(dialog, "m_okButton").Enabled);
                // Ticking regex would turn each kept text into a pattern. Because "a(b" cannot
                // parse, OK must disable even though neither text is visible.
                Get<CheckBox>(dialog, "m_regularExpressionCheck").Checked = true;
                Assert.False(Get<Button>(dialog, "m_okButton").Enabled);
            }
        }
    }
}
