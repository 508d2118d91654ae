/*
 * Gives every button-derived control in the array the system flat style, leaves others untouched,
 * and returns the same array for Controls.AddRange.
 */
namespace TextAnalysisTool.NET
{
    using System.Windows.Forms;

    internal static class FormUtility
    {
        public static Control[] SetFlatStyleSystem(Control[] controls)
        {
            foreach (var control in controls)
            {
                var button = control as ButtonBase;
                if (button != null)
                {
                    button.FlatStyle = FlatStyle.System;
                }
            }

            return controls;
        }
    }
}
