/*
 * Tests that the static Settings class keeps its values when they are saved to and loaded from its
 * settings file, and when options are exported and imported. It also checks that importing a
 * broken file fails with a message, and that zoom values are held within bounds. Each test changes
 * shared static values, so some of them put a value back to its default at the end.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace TextAnalysisTool.NET.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SaveThenLoadRestoresTheSettings()
        {
            Settings.ZoomPercent = 130;
            Settings.FilterListLocation = DockStyle.Left;
            Settings.TabSize = 8;
            Settings.RecentFiles.Add("/logs/a.log");
            Settings.Save();

            // These values differ from the saved ones, so the asserts below pass only if Load
            // really reads them back from the file.
            Settings.ZoomPercent = 100;
            Settings.FilterListLocation = DockStyle.Bottom;
            Settings.TabSize = 4;
            Settings.RecentFiles.Clear();
            Settings.Load();

            Assert.Equal(130, Settings.ZoomPercent);
            Assert.Equal(DockStyle.Left, Settings.FilterListLocation);
            Assert.Equal(8, Settings.TabSize);
            Assert.Equal(new[] { "/logs/a.log" }, Settings.RecentFiles);

            // Without the file, Load gives the defaults again.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TextAnalysisTool.NET", "Settings.xml"));
            Settings.Load();
            Assert.Equal(100, Settings.ZoomPercent);
        }

        [Fact]
        public void ExportThenImportGivesTheSameOptions()
        {
            // Values equal to their DefaultValue are left out of the file and must come back too.
            OptionsBehaviorProperties options = Settings.ToDefaultOptions();
            options.TabSize = 8;
            options.WindowColor = Color.FromArgb(10, 20, 30);
            options.LineFont = new Font(Settings.DefaultFontFamily, 12);
            // TempFile with no lines creates an empty file, which ExportConfiguration then writes
            // over.
            string fileName = TestUi.TempFile(".xml");

            Settings.ExportConfiguration(fileName, options);
            OptionsBehaviorProperties imported;

            Assert.True(Settings.ImportConfiguration(fileName, out imported));
            Assert.Equal(options, imported);
        }

        [Fact]
        public void ImportOfABrokenFileFails()
        {
            // The XML stops inside an unclosed element, so the file cannot be parsed.
            string fileName = TestUi.TempFile(".xml", "<OptionsBehaviorProperties><TabSize>8");
            OptionsBehaviorProperties imported = null;
            bool result = true;

            // ImportConfiguration shows a message box on failure; CloseMessageBoxes closes it so
            // the call returns, and collects its text for the check below.
            var messages = TestUi.CloseMessageBoxes(() => result = Settings.ImportConfiguration(fileName, out imported));

            Assert.False(result);
            Assert.Contains("is not a valid TextAnalysisTool.NET configuration file", Assert.Single(messages));
        }

        [Fact]
        public void ZoomIsClamped()
        {
            // A value of 0 is raised to the lower bound of 10, and 1000 is lowered to the upper
            // bound of 500.
            Settings.ZoomPercent = 0;
            Assert.Equal(10, Settings.ZoomPercent);
            Settings.ZoomPercent = 1000;
            Assert.Equal(500, Settings.ZoomPercent);
            // ZoomPercent is static, so it is set back to 100 for the tests that follow.
            Settings.ZoomPercent = 100;
        }
    }
}
