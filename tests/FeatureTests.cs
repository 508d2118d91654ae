/*
 * End-to-end xUnit tests that drive the running window through TestUi: they click menu items, send
 * keys and close the dialogs and message boxes that open, then check lines, filters, selection and
 * Settings. Most tests load the four-line Lines file, where two lines hold "error" and one holds
 * "three", and the filter counts below depend on that. Settings is static and shared by every
 * test, so tests that change a preference or a view choice set it back before they end.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace TextAnalysisTool.NET.Tests
{
    /// <summary>
    /// One test for each feature, through the menus and the program's own classes as its window joins them.
    /// </summary>
    public class FeatureTests
    {
        static readonly string[] Lines = { "error one", "warn two", "error three", "info four" };

        /// <summary>
        /// An enabled filter with white text on red, going by the colour order that
        /// CopyAndSaveTheSelectedLines checks; with excluding set, the lines it matches are hidden.
        /// </summary>
        static MatchesTextFilter TextFilter(string text, bool excluding = false)
        {
            return new MatchesTextFilter(true, excluding, Color.White, Color.Red, text, false, false);
        }

        [Fact]
        public void StartBuildsTheMainWindow()
        {
            // An empty argument list starts the program with no file, which gives the placeholders
            // in the title checked below.
            TestUi.Run(new string[0], tool =>
            {
                MainWindow window = TestUi.Window(tool);
                // Mnemonic ampersands are removed so that the check compares the visible captions.
                Assert.Equal(new[] { "File", "Edit", "View", "Filters", "Help" }, window.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text.Replace("&", "")));
                Assert.True(TestUi.LineView(tool).Visible);
                Assert.True(((Control)TestUi.Field(window, "m_filterCollectionDisplay")).Visible);
                Assert.True(((Control)TestUi.Field(window, "m_statusStrip")).Visible);
                Assert.Equal("[No file loaded] - [No filter file] - TextAnalysisTool.NET", window.Text);
            });
        }

        [Fact]
        public void OpenDecodesByteOrderMarkAndReportsAMissingFile()
        {
            string file = TestUi.TempFile(".log");
            // Encoding.Unicode writes UTF-16 with a byte-order mark, so reading the accented
            // letters back shows that the mark chose the decoder.
            File.WriteAllText(file, "h\u00e9llo\nw\u00f6rld\n", Encoding.Unicode);
            TestUi.Run(new[] { file }, tool =>
            {
                TestUi.LineView(tool).SelectLineNumber(1);
                Assert.Equal("h\u00e9llo", TestUi.LineView(tool).GetSelectedLineText());
                // The status bar reports the two lines through an item whose trimmed text is
                // "Total: 2".
                Assert.Contains(((StatusStrip)TestUi.Field(TestUi.Window(tool), "m_statusStrip")).Items.Cast<ToolStripItem>(), i => i.Text.Trim() == "Total: 2");

                // A failed load shows exactly one message and leaves zero lines, dropping the two
                // lines loaded before.
                var messages = TestUi.CloseMessageBoxes(() => tool.LoadLinesFromFile(file + ".missing"));
                Assert.Contains("error occurred while attempting to read the file", Assert.Single(messages));
                Assert.Equal(0, tool.NumberLinesLoaded);
            });
        }

        [Fact]
        public void ReloadKeepsTheSelectedLine()
        {
            string file = TestUi.TempFile(".log", Lines);
            TestUi.Run(new[] { file }, tool =>
            {
                TestUi.LineView(tool).SelectLineNumber(3);
                File.AppendAllText(file, "added five\n");
                TestUi.Menu(TestUi.Window(tool), "File", "Reload").PerformClick();
                Assert.Equal(5, tool.NumberLinesLoaded);
                Assert.Equal("error three", TestUi.LineView(tool).GetSelectedLineText());
            });
        }

        [Fact]
        public void PasteLoadsClipboardLinesAsTheOverwriteSettingDecides()
        {
            TestUi.Run(new string[0], tool =>
            {
                ToolStripMenuItem paste = TestUi.Menu(TestUi.Window(tool), "Edit", "Paste");
                // With nothing loaded, the first paste asks nothing and loads two lines.
                Clipboard.SetText("one\ntwo");
                paste.PerformClick();
                Assert.Equal(2, tool.NumberLinesLoaded);

                Clipboard.SetText("three");
                // Never overwriting, without asking, leaves the two lines in place.
                Settings.PasteTextOverwrite = PasteTextOverwriteEnum.OverwriteNeverDontAsk;
                paste.PerformClick();
                Assert.Equal(2, tool.NumberLinesLoaded);

                // Asked, the user ticks "Don't show" and confirms: the answer is remembered.
                Settings.PasteTextOverwrite = PasteTextOverwriteEnum.AlwaysAsk;
                TestUi.CloseMessageBoxes(paste.PerformClick, onDialog: dialog =>
                {
                    dialog.Controls.OfType<CheckBox>().Single().Checked = true;
                    dialog.Controls.OfType<Button>().Single(b => b.Text == "&OK").PerformClick();
                });
                // The confirmed overwrite replaces both lines with the single pasted line.
                Assert.Equal(1, tool.NumberLinesLoaded);
                Assert.Equal(PasteTextOverwriteEnum.OverwriteAlwaysDontAsk, Settings.PasteTextOverwrite);
                // Restores the shared default for later tests.
                Settings.PasteTextOverwrite = PasteTextOverwriteEnum.AlwaysAsk;
            });
        }

        [Fact]
        public void FiltersColourHideCountAndMove()
        {
            TestUi.Run(new[] { TestUi.TempFile(".log", Lines) }, tool =>
            {
                var display = (FilterCollectionDisplay)TestUi.Field(TestUi.Window(tool), "m_filterCollectionDisplay");
                tool.FilterCollection.Add(TextFilter("error"));
                tool.FilterCollection.Add(TextFilter("three", excluding: true));
                tool.FilterCollection.Add(new MarkedFilter(true, false, Color.Empty, Color.Empty, 0));
                Assert.Equal(1, tool.NumberLinesFiltered);
                // The fifth column counts each filter's matches: 2, 1 and 0, including the line
                // that the excluding filter hides.
                Assert.Equal(new[] { "2", "1", "0" }, display.Items.Cast<ListViewItem>().Select(i => i.SubItems[4].Text));

                // Ctrl+Shift+B turns the second filter off.
                TestUi.LineView(tool).CallOnKeyDown(new KeyEventArgs(Keys.Control | Keys.Shift | Keys.B));
                // Without the excluding filter, both error lines, 1 and 3, are counted.
                Assert.Equal(2, tool.NumberLinesFiltered);

                // Move Down twice carries the first filter to the bottom.
                display.Items[0].Selected = true;
                var moveDown = display.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text.Replace("&", "") == "Move Down");
                moveDown.PerformClick();
                moveDown.PerformClick();
                // Two moves take the filter from index 0 to index 2, the last of the three.
                Assert.Equal("error", ((MatchesTextFilter)tool.FilterCollection.Filters[2]).Text);
            });
        }

        [Fact]
        public void AFilterWorkItemThatFailsReachesTheWaitingCaller()
        {
            // Runs the work runner alone, without the window: one item throws, and
            // RunWorkItemsToCompletion must rethrow that exception to its caller even though the
            // other item succeeds.
            System.Threading.WaitCallback fails = _ => throw new InvalidOperationException("filter failed");
            System.Threading.WaitCallback works = _ => { };
            var runner = new ToolBox.WorkItemRunner();
            Assert.Throws<InvalidOperationException>(() => runner.RunWorkItemsToCompletion(new[] { works, fails }));
        }

        [Fact]
        public void DoubleClickEditsAFilterOrAddsOneBelowTheLast()
        {
            TestUi.Run(new[] { TestUi.TempFile(".log", Lines) }, tool =>
            {
                var display = (FilterCollectionDisplay)TestUi.Field(TestUi.Window(tool), "m_filterCollectionDisplay");
                tool.FilterCollection.Add(TextFilter("error"));
                // Mono's list view takes the mouse in an inner control: a double-click is sent there.
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                var inner = (Control)typeof(ListView).GetField("item_control", flags).GetValue(display);
                Func<int, string> doubleClick = y =>
                {
                    string title = null;
                    TestUi.CloseMessageBoxes(() =>
                    {
                        // Win32 left-button down, up, double-click and up messages; wParam 1 marks
                        // the button as held on the press messages, and lParam packs y into the
                        // high word and an x of 100 into the low word.
                        foreach (int msg in new[] { 0x0201, 0x0202, 0x0203, 0x0202 })
                            typeof(Control).GetMethod("WndProc", flags).Invoke(inner, new object[] { Message.Create(inner.Handle, msg, (IntPtr)(msg == 0x0202 ? 0 : 1), (IntPtr)(y << 16 | 100)) });
                        Application.DoEvents();
                    }, onDialog: dialog => { title = dialog.Text; dialog.Close(); });
                    return title;
                };

                // Three pixels into the first row hits the filter and opens its editor; 20 pixels
                // below the last row hits empty space and opens Add Filter.
                Assert.Equal("Edit Filter", doubleClick(display.Items[0].Bounds.Y + 3));
                // The double-click must leave both the row's check box and the filter's Enabled
                // flag set.
                Assert.True(display.Items[0].Checked && ((Filter)tool.FilterCollection.Filters[0]).Enabled);
                Assert.Equal("Add Filter", doubleClick(display.Items[0].Bounds.Bottom + 20));
            });
        }

        [Fact]
        public void ShowOnlyFilteredLinesHidesTheOthersAndShowsTheIndicator()
        {
            TestUi.Run(new[] { TestUi.TempFile(".log", Lines) }, tool =>
            {
                tool.FilterCollection.Add(TextFilter("error"));
                TestUi.Menu(TestUi.Window(tool), "View", "Show Only Filtered Lines").PerformClick();
                TestUi.LineView(tool).SelectAll();
                Assert.Equal(2, TestUi.LineView(tool).NumberLinesSelected);
                var status = (StatusStrip)TestUi.Field(TestUi.Window(tool), "m_statusStrip");
                // The filtering indicator item must be among the status strip's items in this
                // mode.
                Assert.Contains(TestUi.Field(TestUi.Window(tool), "m_statusFiltering"), status.Items.Cast<object>());
            });
        }

        [Fact]
        public void UnsavedFiltersMarkTheTitleAndRemoveAllAsksToSave()
        {
            TestUi.Run(new string[0], tool =>
            {
                // Saving first gives the filters a file and a clean state, so the filter added
                // next is what puts the '*' in the title.
                tool.SaveFiltersToFile(TestUi.TempFile(".tat"));
                tool.FilterCollection.Add(TextFilter("error"));
                Assert.Contains("*", TestUi.Window(tool).Text);
                // Load Filters asks first; Cancel leaves the filters as they are.
                var messages = TestUi.CloseMessageBoxes(TestUi.Menu(TestUi.Window(tool), "File", "Load Filters...").PerformClick, DialogResult.Cancel);
                Assert.Contains("Do you want to save the filters?", Assert.Single(messages));
                Assert.Single(tool.FilterCollection.Filters);
                // No means continue without saving, so Remove All still goes ahead and empties the
                // list.
                messages = TestUi.CloseMessageBoxes(TestUi.Menu(TestUi.Window(tool), "Filters", "Remove All Filters").PerformClick, DialogResult.No);
                Assert.Contains("Do you want to save the filters?", Assert.Single(messages));
                Assert.Empty(tool.FilterCollection.Filters);
            });
        }

        [Fact]
        public void FiltersCopyAndPasteThroughTheClipboard()
        {
            TestUi.Run(new string[0], tool =>
            {
                var display = (FilterCollectionDisplay)TestUi.Field(TestUi.Window(tool), "m_filterCollectionDisplay");
                tool.FilterCollection.Add(TextFilter("error"));
                display.Items[0].Selected = true;
                // The filter goes to the clipboard; Edit > Paste must then add a copy after the
                // original instead of loading text lines.
                display.CopySelectedFiltersToClipboard();
                TestUi.Menu(TestUi.Window(tool), "Edit", "Paste").PerformClick();
                Assert.Equal(2, tool.FilterCollection.Filters.Count);
                Assert.Equal("error", ((MatchesTextFilter)tool.FilterCollection.Filters[1]).Text);
            });
        }

        [Fact]
        public void CopyAndSaveTheSelectedLines()
        {
            TestUi.Run(new[] { TestUi.TempFile(".log", Lines) }, tool =>
            {
                // Text colour 1,2,3 and background 4,5,6, so the HTML below shows which argument
                // is which.
                tool.FilterCollection.Add(new MatchesTextFilter(true, false, Color.FromArgb(1, 2, 3), Color.FromArgb(4, 5, 6), "one", false, false));
                TestUi.Menu(TestUi.Window(tool), "Edit", "Select All").PerformClick();
                string html = TestUi.LineView(tool).GetSelectedLinesAsString(true);
                Assert.Contains("<span style=\"background-color:#040506;color:#010203\">1 error one</span>", html);
                TestUi.Menu(TestUi.Window(tool), "Edit", "Copy").PerformClick();
                // The plain copy keeps the line numbers and ends every line, the last one
                // included, with CRLF.
                Assert.Equal("1 error one\r\n2 warn two\r\n3 error three\r\n4 info four\r\n", Clipboard.GetText());

                string saved = TestUi.TempFile(".txt");
                tool.SaveCurrentLinesToFile(saved);
                // Saving writes the bare lines without numbers, the same four that were loaded.
                Assert.Equal(Lines, File.ReadAllLines(saved));
            });
        }

        [Fact]
        public void FindSearchesForwardAndBackFromTheSelectedLine()
        {
            TestUi.Run(new[] { TestUi.TempFile(".log", Lines) }, tool =>
            {
                TestUi.LineView(tool).SelectLineNumber(2);
                TestUi.CloseMessageBoxes(TestUi.Menu(TestUi.Window(tool), "Edit", "Find...").PerformClick, onDialog: dialog =>
                {
                    dialog.Controls.Find("m_textCombo", true)[0].Text = "ERROR";
                    ((FindDialog)dialog).AcceptButton.PerformClick();
                });
                Assert.Equal("error three", TestUi.LineView(tool).GetSelectedLineText());
                TestUi.Menu(TestUi.Window(tool), "Edit", "Find Next").PerformClick();
                Assert.Equal("error one", TestUi.LineView(tool).GetSelectedLineText());
                TestUi.Menu(TestUi.Window(tool), "Edit", "Find Previous").PerformClick();
                Assert.Equal("error three", TestUi.LineView(tool).GetSelectedLineText());
            });
        }

        [Fact]
        public void GoToRefusesANumberOutOfRange()
        {
            TestUi.Run(new[] { TestUi.TempFile(".log", Lines) }, tool =>
            {
                bool outOfRangeRefused = false;
                TestUi.CloseMessageBoxes(TestUi.Menu(TestUi.Window(tool), "Edit", "Go To...").PerformClick, onDialog: dialog =>
                {
                    Control text = (Control)TestUi.Field(dialog, "m_lineText");
                    // Only four lines exist, so 5 must disable OK, while 4 is accepted and jumps
                    // to "info four".
                    text.Text = "5";
                    outOfRangeRefused = !((Button)dialog.AcceptButton).Enabled;
                    text.Text = "4";
                    ((Button)dialog.AcceptButton).PerformClick();
                });
                Assert.True(outOfRangeRefused);
                Assert.Equal("info four", TestUi.LineView(tool).GetSelectedLineText());
            });
        }

        [Fact]
        public void MarkersToggleAndJump()
        {
            TestUi.Run(new[] { TestUi.TempFile(".log", Lines) }, tool =>
            {
                LineCollectionDisplayListBox view = TestUi.LineView(tool);
                // A filter for marker 1; it matches nothing until a line is marked.
                tool.FilterCollection.Add(new MarkedFilter(true, false, Color.Empty, Color.Empty, 1));
                view.SelectLineNumber(3);
                view.CallOnKeyDown(new KeyEventArgs(Keys.Control | Keys.D2));
                Assert.Equal(1, tool.NumberLinesFiltered);

                view.SelectLineNumber(1);
                view.CallOnKeyDown(new KeyEventArgs(Keys.D2));
                Assert.Equal("error three", view.GetSelectedLineText());
                view.SelectLineNumber(4);
                view.CallOnKeyDown(new KeyEventArgs(Keys.Space));
                Assert.Equal("error three", view.GetSelectedLineText());
            });
        }

        [Fact]
        public void ViewZoomsAndMovesTheFilterList()
        {
            TestUi.Run(new string[0], tool =>
            {
                MainWindow window = TestUi.Window(tool);
                float size = TestUi.LineView(tool).Font.Size;
                TestUi.Menu(window, "View", "Zoom In").PerformClick();
                // One Zoom In adds 10 to the default of 100, and the line font grows with it.
                Assert.Equal(110, Settings.ZoomPercent);
                Assert.True(TestUi.LineView(tool).Font.Size > size);
                TestUi.Menu(window, "View", "Reset Zoom").PerformClick();
                Assert.Equal(100, Settings.ZoomPercent);

                TestUi.Menu(window, "View", "Filter List Location", "Left").PerformClick();
                Assert.Equal(DockStyle.Left, Settings.FilterListLocation);
                // With the filter list on the left, the line view's parent docks to the right.
                Assert.Equal(DockStyle.Right, TestUi.LineView(tool).Parent.Dock);
                // Back to Bottom, the default, because Settings outlives this test.
                TestUi.Menu(window, "View", "Filter List Location", "Bottom").PerformClick();
            });
        }

        [Fact]
        public void EncodingMenuRereadsTheFile()
        {
            string file = TestUi.TempFile(".log");
            // Four bytes with no byte-order mark; the last one is above 0x7F, so how it reads
            // depends on the chosen encoding.
            File.WriteAllBytes(file, new byte[] { 0x63, 0x61, 0x66, 0xE9 });
            TestUi.Run(new[] { file }, tool =>
            {
                // Choosing an encoding re-reads the open file, so the assertion sees the text as
                // decoded under Windows 1252.
                TestUi.Menu(TestUi.Window(tool), "View", "Encoding", "Windows 1252").PerformClick();
                TestUi.LineView(tool).SelectLineNumber(1);
                Assert.Equal("caf\u00e9", TestUi.LineView(tool).GetSelectedLineText());
                // Restores the default encoding for later tests.
                TestUi.Menu(TestUi.Window(tool), "View", "Encoding", "System Default").PerformClick();
            });
        }

        [Fact]
        public void PreferencesApplyAndPersist()
        {
            TestUi.Run(new string[0], tool =>
            {
                // A non-default encoding is chosen first, so that the check below can show that
                // applying preferences keeps it.
                TestUi.Menu(TestUi.Window(tool), "View", "Encoding", "Windows 1252").PerformClick();
                TestUi.CloseMessageBoxes(TestUi.Menu(TestUi.Window(tool), "Edit", "Preferences...").PerformClick, onDialog: dialog =>
                {
                    // The dialog's property grid edits an OptionsBehaviorProperties object;
                    // changing TabSize there and pressing OK must reach Settings.
                    var grid = dialog.Controls.OfType<PropertyGrid>().Single();
                    ((OptionsBehaviorProperties)grid.SelectedObject).TabSize = 2;
                    ((Button)dialog.AcceptButton).PerformClick();
                });
                Assert.Equal(2, Settings.TabSize);
                // A copy of the options keeps their own line font.
                var options = new OptionsBehaviorProperties { LineFont = new Font(Settings.DefaultFontFamily, 14) };
                Assert.Equal(14, options.Clone().LineFont.Size);
                // The Line Font row expands to its Name and Size.
                var lineFont = TypeDescriptor.GetProperties(typeof(OptionsBehaviorProperties))["LineFont"];
                Assert.Equal(new[] { "Name", "Size" }, lineFont.Converter.GetProperties(new Font(Settings.DefaultFontFamily, 10)).Cast<PropertyDescriptor>().Select(p => p.Name).OrderBy(n => n));
                // The default encoding did not change, so the chosen one stays.
                Assert.Equal(1252, tool.CurrentEncoding.CodePage);
                Settings.TabSize = 4;
                // Load re-reads the file from disk, so getting 2 back shows that OK also saved the
                // settings.
                Settings.Load();
                Assert.Equal(2, Settings.TabSize);
                // Restores the value in memory only; the file on disk still holds 2.
                Settings.TabSize = 4;
            });
        }

        [Fact]
        public void DocumentationLoadsItsLinesMarkersAndSampleFilters()
        {
            TestUi.Run(new[] { TestUi.TempFile(".log", Lines) }, tool =>
            {
                // The single message box is answered OK, and the documentation then replaces the
                // loaded lines and filters.
                var messages = TestUi.CloseMessageBoxes(TestUi.Menu(TestUi.Window(tool), "Help", "Documentation").PerformClick, DialogResult.OK);
                Assert.Single(messages);
                Assert.True(tool.NumberLinesLoaded >= 27);
                Assert.Equal(5, tool.FilterCollection.Filters.Count);
                // The sample filters start out clean, not dirty.
                Assert.False(tool.FilterCollection.IsDirty);
                var marked = (Filter)tool.FilterCollection.Filters[1];
                // Enabling the second sample filter through SetEnable must raise the filtered
                // count to 18, which checks that the documentation's lines hold what that filter
                // matches.
                tool.FilterCollection.SetEnable(marked, true);
                Assert.Equal(18, tool.NumberLinesFiltered);
            });
        }
    }
}
