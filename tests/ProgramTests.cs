/*
 * Tests the program end to end through command-line runs, filter-file saving and loading, the
 * window title and plug-in discovery. TestUi.Run starts the tool with the given arguments, runs
 * the callback against it, and returns the text of every message raised. CloseMessageBoxes does
 * the same for a single call. Settings is shared static state, so tests that change it put it back
 * in a finally block.
 */
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.CSharp;
using Xunit;

namespace TextAnalysisTool.NET.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void CommandLineLoadsFileFiltersAndLine()
        {
            string log = TestUi.TempFile(".log", "alpha", "beta", "gamma");
            string filters = TestUi.TempFile(".tat");
            // A separate tool instance writes the filter file that the command-line run reads
            // back.
            using (var tool = new CTextAnalysisTool())
            {
                tool.FilterCollection.Add(new MatchesTextFilter(true, false, Color.Red, Color.Empty, "beta", false, false));
                tool.SaveFiltersToFile(filters);
            }

            // The same filter file given twice yields two filters, so each /filters flag appends.
            // /line:2 is one-based and selects "beta".
            var messages = TestUi.Run(new[] { log, "/filters:" + filters, "/filters:" + filters, "/line:2" }, tool =>
            {
                Assert.Equal(3, tool.NumberLinesLoaded);
                Assert.Equal(2, tool.FilterCollection.Filters.Count);
                Assert.Equal("beta", TestUi.LineView(tool).GetSelectedLineText());
            });
            Assert.Empty(messages);

            // /config before the file: the preferences apply before any lines are shown.
            string config = TestUi.TempFile(".xml");
            // The configuration turns line numbers off and sets the tab size to 8, so both differ
            // from the defaults and their effect can be checked.
            Settings.ExportConfiguration(config, new OptionsBehaviorProperties { ShowLineNumbers = false, TabSize = 8 });
            try
            {
                messages = TestUi.Run(new[] { "/config:" + config, log }, tool =>
                {
                    Assert.Equal(3, tool.NumberLinesLoaded);
                    Assert.False(Settings.ShowLineNumbers);
                    Assert.Equal(8, Settings.TabSize);
                });
                Assert.Empty(messages);
            }
            finally
            {
                // Defaults are restored and saved, so later tests do not run with hidden line
                // numbers or a tab size of 8.
                Settings.FromOptions(Settings.ToDefaultOptions());
                Settings.Save();
            }
        }

        [Fact]
        public void CommandLineRefusesBadArguments()
        {
            string config = TestUi.TempFile(".xml", "not a configuration");
            // With the clipboard empty, /clipboard has nothing it can read and reports the
            // unsupported-format message.
            Clipboard.Clear();
            // One run collects a separate message for each bad argument: the empty clipboard, the
            // non-numeric /line value, the unknown /bogus flag and the repeated /config.
            var messages = TestUi.Run(new[] { "/clipboard", "/line:x", "/bogus", "/config:" + config, "/config:" + config }, tool => { });
            Assert.Contains(messages, m => m.Contains("The data on the clipboard is in an unsupported format."));
            Assert.Contains(messages, m => m.Contains("/Line"));
            Assert.Contains(messages, m => m.Contains("/bogus"));
            Assert.Contains(messages, m => m.Contains("/Config flag has already been supplied"));
        }

        [Fact]
        public void FilterFileRoundTripKeepsEveryField()
        {
            string file = TestUi.TempFile(".tat");
            using (var tool = new CTextAnalysisTool())
            {
                tool.FilterCollection.Add(new MatchesTextFilter(true, true, Color.FromArgb(10, 20, 30), Color.Yellow, @"er+or\d", true, true, "errors"));
                tool.FilterCollection.Add(new MarkedFilter(false, false, Color.Empty, Color.Blue, 3));
                tool.SaveFiltersToFile(file);
                // Saving clears the collection's dirty flag.
                Assert.False(tool.FilterCollection.IsDirty);

                // Passing false appends: the two existing filters plus the two loaded ones give 4.
                // The plain overload on the next line replaces the list, leaving 2.
                tool.LoadFiltersFromFile(file, false);
                Assert.Equal(4, tool.FilterCollection.Filters.Count);
                tool.LoadFiltersFromFile(file);
                var text = (MatchesTextFilter)tool.FilterCollection.Filters[0];
                var marked = (MarkedFilter)tool.FilterCollection.Filters[1];
                Assert.Equal(2, tool.FilterCollection.Filters.Count);
                Assert.True(text.Enabled && text.Excluding && text.CaseSensitive && text.RegularExpression);
                Assert.Equal(@"er+or\d", text.Text);
                Assert.Equal("errors", text.Description);
                Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), text.ForegroundColor.ToArgb());
                Assert.Equal(Color.Yellow.ToArgb(), text.BackgroundColor.ToArgb());
                Assert.False(marked.Enabled);
                Assert.Equal(3, marked.Marker);
                // The empty foreground is compared as a Color, not by ARGB, so the round trip must
                // give back Color.Empty itself.
                Assert.Equal(Color.Empty, marked.ForegroundColor);
            }
        }

        [Fact]
        public void BadFilterFileGivesMessageAppendKeepsAndLoadClearsFilters()
        {
            // The value "maybe" is not accepted for enabled, which makes the whole file invalid.
            string file = TestUi.TempFile(".tat", "<TextAnalysisTool.NET version=\"1\"><filters>",
                "<filter enabled=\"maybe\" excluding=\"n\" type=\"matches_text\" case_sensitive=\"n\" regex=\"n\" text=\"x\"/>",
                "</filters></TextAnalysisTool.NET>");
            using (var tool = new CTextAnalysisTool())
            {
                tool.FilterCollection.Add(new MatchesTextFilter(true, false, Color.Empty, Color.Empty, "x", false, false));
                // An appending load of an invalid file reports one message and leaves the existing
                // filter in place.
                var messages = TestUi.CloseMessageBoxes(() => tool.LoadFiltersFromFile(file, false));
                Assert.Contains("not a valid", Assert.Single(messages));
                Assert.Single(tool.FilterCollection.Filters);
                // A replacing load clears the list even when the file it reads is rejected, so no
                // filters remain.
                messages = TestUi.CloseMessageBoxes(() => tool.LoadFiltersFromFile(file));
                Assert.Contains("not a valid", Assert.Single(messages));
                Assert.Empty(tool.FilterCollection.Filters);
            }
        }

        [Fact]
        public void TitleShortensLongPathKeepingRootAndEnd()
        {
            // Four nested folders make the full path longer than the 30-character limit set below.
            string folder = Path.Combine(Path.GetTempPath(), "first", "second", "third", "fourth");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "server.log");
            File.WriteAllText(file, "line\n");
            Settings.FileNameDisplayStyle = FileNameDisplayStyle.RetainPathRootAndEnd;
            Settings.FileNameDisplayLength = 30;
            try
            {
                using (var tool = new CTextAnalysisTool())
                {
                    tool.LoadLinesFromFile(file);
                    string title = TestUi.Window(tool).Text;
                    // The shown file name is the title text before " - ".
                    string shown = title.Substring(0, title.IndexOf(" - "));
                    // The shortened name keeps the path root, puts "..." in place of the middle
                    // folders, and keeps the last folder and file name.
                    Assert.StartsWith("/tmp/...", shown);
                    Assert.EndsWith("/fourth/server.log", shown);
                    Assert.True(shown.Length <= 30);
                }
            }
            finally
            {
                Settings.FileNameDisplayStyle = FileNameDisplayStyle.FileNameOnly;
            }
        }

        [Fact]
        public void PluginBesideTheProgramReadsItsFileType()
        {
            // The plug-in must sit beside the program's assembly under this file name. It is
            // compiled only when absent, so later runs reuse the existing file.
            string pluginPath = Path.Combine(Path.GetDirectoryName(typeof(CTextAnalysisTool).Assembly.Location), "TATPlugin_Reverse.dll");
            if (!File.Exists(pluginPath))
            {
                var parameters = new CompilerParameters(new[] { "System.dll", "System.Core.dll" }, pluginPath);
                // Each class exposes the same four methods by name. BrokenPlugin throws when asked
                // about a .rev file, and ReversePlugin returns the file's characters in reverse
                // order.
                var results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, @"
                    using System; using System.IO; using System.Linq;
                    public class ReversePlugin {
                        public string GetFileTypeDescription() { return ""Reversed files""; }
                        public string GetFileTypePattern() { return ""*.rev""; }
                        public bool IsFileTypeSupported(string fileName) { return fileName.EndsWith("".rev""); }
                        public TextReader GetReaderForFile(string fileName) { return new StringReader(new string(File.ReadAllText(fileName).Reverse().ToArray())); }
                    }
                    public class BrokenPlugin {
                        public string GetFileTypeDescription() { return ""Broken""; }
                        public string GetFileTypePattern() { return ""*.broken""; }
                        public bool IsFileTypeSupported(string fileName) { if (fileName.EndsWith("".rev"")) throw new InvalidOperationException(); return false; }
                        public TextReader GetReaderForFile(string fileName) { return null; }
                    }");
                Assert.False(results.Errors.HasErrors);
            }

            string file = TestUi.TempFile(".rev");
            File.WriteAllText(file, "cba\nfed");
            var messages = TestUi.Run(new[] { file }, tool =>
            {
                // Plug-ins are listed by class name, with BrokenPlugin ahead of ReversePlugin.
                Assert.Equal(new[] { "BrokenPlugin", "ReversePlugin" }, tool.Plugins.Cast<PluginWrapper>().Select(p => p.Name));
                Assert.Equal(2, tool.NumberLinesLoaded);
                TestUi.LineView(tool).SelectLineNumber(1);
                Assert.Equal("def", TestUi.LineView(tool).GetSelectedLineText());
            });
            // The broken plug-in is asked first, fails once with a message and is disabled.
            Assert.Contains("BrokenPlugin", Assert.Single(messages));
        }
    }
}
