/*
 * Runs the program on a five-line temporary log and drives the line view: it selects one line by
 * number, then selects every line and copies them, expecting no message boxes.
 */
using System;
using System.Linq;
using Xunit;

namespace TextAnalysisTool.NET.Tests
{
    public class LineViewTests
    {
        [Fact]
        public void SelectsLinesThroughTheListBoxMessages()
        {
            string[] lines = { "alpha", "beta", "gamma", "delta", "epsilon" };
            string log = TestUi.TempFile(".log", lines);

            var messages = TestUi.Run(new[] { log }, tool =>
            {
                var view = TestUi.LineView(tool);

                // Line numbers are one-based, so 4 selects "delta".
                view.SelectLineNumber(4);
                Assert.Equal(1, view.NumberLinesSelected);
                Assert.Equal("delta", view.GetSelectedLineText());

                view.SelectAll();
                string[] copied = view.GetSelectedLinesAsString(false).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(lines.Length, copied.Length);
                // Each copied line only has to end with its source text, so extra text before it
                // does not fail the check.
                Assert.All(lines.Zip(copied, (line, copy) => copy.EndsWith(line)), Assert.True);
            });
            Assert.Empty(messages);
        }
    }
}
