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
        static int s_nesting;

        public static MainWindow Window(CTextAnalysisTool tool)
        {
            return (MainWindow)Field(tool, "m_mainWindow");
        }

        public static LineCollectionDisplayListBox LineView(CTextAnalysisTool tool)
        {
            return ((LineCollectionDisplay)Field(tool, "m_lineCollectionDisplay")).ListBox;
        }

        public static ToolStripMenuItem Menu(Form form, params string[] path)
        {
            ToolStripItemCollection items = form.MainMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().First(i => (i.Text ?? "").Replace("&", "") == text);
                items = item.DropDownItems;
            }
            return item;
        }

        /// <summary>
        /// Runs the action while a timer answers every message box it opens (with the button of
        /// the given result, or by closing it) and hands the first other modal dialog to
        /// onDialog; returns the message boxes' texts.
        /// </summary>
        public static List<string> CloseMessageBoxes(Action action, DialogResult answer = DialogResult.None, Action<Form> onDialog = null)
        {
            var texts = new List<string>();
            int level = ++s_nesting;
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // Only the innermost call answers.
                    if (level != s_nesting)
                        return;
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        if (box.GetType().Name != "MessageBoxForm")
                        {
                            Action<Form> handle = onDialog ?? (f => f.Close());
                            onDialog = null;
                            handle(box);
                            continue;
                        }
                        texts.Add((string)Field(box, "msgbox_text"));
                        Button button = ((Button[])Field(box, "buttons")).FirstOrDefault(b => b != null && b.Text.Replace("&", "") == answer.ToString());
                        if (button != null)
                            button.PerformClick();
                        else
                            box.Close();
                    }
                };
                timer.Start();
                try { action(); }
                finally { s_nesting--; }
                Application.DoEvents();
            }
            return texts;
        }

        public static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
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
                    tool.FilterCollection.ClearDirtyFlag();
                    Window(tool).Close();
                };
                timer.Start();
                List<string> texts = CloseMessageBoxes(() => tool.Run(args));
                if (failure != null)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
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
