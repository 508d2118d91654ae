using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TextAnalysisTool.NET;
using Xunit;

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

        Settings.ZoomPercent = 100;
        Settings.FilterListLocation = DockStyle.Bottom;
        Settings.TabSize = 4;
        Settings.RecentFiles.Clear();
        Settings.Load();

        Assert.Equal(130, Settings.ZoomPercent);
        Assert.Equal(DockStyle.Left, Settings.FilterListLocation);
        Assert.Equal(8, Settings.TabSize);
        Assert.Equal(new[] { "/logs/a.log" }, Settings.RecentFiles);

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
        string fileName = Path.GetTempFileName();

        Settings.ExportConfiguration(fileName, options);
        OptionsBehaviorProperties imported;

        Assert.True(Settings.ImportConfiguration(fileName, out imported));
        Assert.Equal(options, imported);
        File.Delete(fileName);
    }

    [Fact]
    public void ImportOfABrokenFileFails()
    {
        string fileName = Path.GetTempFileName();
        File.WriteAllText(fileName, "<Settings><TabSize>8");
        OptionsBehaviorProperties imported;
        bool closed = false;

        using (Timer timer = new Timer { Interval = 200 })
        {
            // The import shows a message box; close it so the test does not wait on it.
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    form.Close();
                    closed = true;
                }
            };
            timer.Start();
            Assert.False(Settings.ImportConfiguration(fileName, out imported));
        }

        Assert.True(closed);
        File.Delete(fileName);
    }

    [Fact]
    public void ZoomIsClamped()
    {
        Settings.ZoomPercent = 0;
        Assert.Equal(10, Settings.ZoomPercent);
        Settings.ZoomPercent = 1000;
        Assert.Equal(500, Settings.ZoomPercent);
        Settings.ZoomPercent = 100;
    }
}
