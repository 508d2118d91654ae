using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

// The program's windows share one UI thread and the static Settings: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TextAnalysisTool.NET.Tests
{
    /// <summary>
    /// Reaches the program's main window and menus, and keeps message boxes from staying open.
    /// </summary>
    static class TestUi
    {
        public static MainWindow Window(CTextAnalysisTool tool)
        {
            return (MainWindow)typeof(CTextAnalysisTool).GetField("m_mainWindow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tool);
        }

        public static LineCollectionDisplayListBox LineView(CTextAnalysisTool tool)
        {
            var display = (LineCollectionDisplay)typeof(CTextAnalysisTool).GetField("m_lineCollectionDisplay", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tool);
            return display.ListBox;
        }

        public static ToolStripMenuItem Menu(Form form, params string[] path)
        {
            ToolStripItemCollection items = form.MainMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == text);
                items = item.DropDownItems;
            }
            return item;
        }

        /// <summary>
        /// Runs the action while a timer closes every message box it opens; returns their texts.
        /// </summary>
        public static List<string> CloseMessageBoxes(Action action)
        {
            var texts = new List<string>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                action();
                Application.DoEvents();
            }
            return texts;
        }

        /// <summary>
        /// Starts the program as Main does, runs the check once its window is up, then closes it.
        /// </summary>
        public static List<string> Run(string[] args, Action<CTextAnalysisTool> check)
        {
            using (var tool = new CTextAnalysisTool())
            using (var timer = new Timer { Interval = 100 })
            {
                Exception failure = null;
                timer.Tick += (s, e) =>
                {
                    if (!Window(tool).Visible || Application.OpenForms.Count > 1)
                        return;
                    timer.Stop();
                    try { check(tool); }
                    catch (Exception ex) { failure = ex; }
                    Window(tool).Close();
                };
                timer.Start();
                List<string> texts = CloseMessageBoxes(() => tool.Run(args));
                if (failure != null)
                    throw failure;
                return texts;
            }
        }

        public static string TempFile(string extension, params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllLines(path, lines);
            return path;
        }
    }
}
