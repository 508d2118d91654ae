using System.Drawing;
using System.Windows.Forms;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// DPI scaling and redraw pausing for forms and controls.
    /// </summary>
    static class ControlExtensions
    {
        /// <summary>
        /// The screen's DPI against the 96 DPI that the layouts are written for: 1.5 at 144 DPI.
        /// </summary>
        public static float GetDPIScalingFactor()
        {
            using (Graphics graphics = Graphics.FromHwnd(System.IntPtr.Zero))
            {
                return graphics.DpiX / 96F;
            }
        }

        /// <summary>
        /// Scales a form that does no automatic scaling of its own.
        /// </summary>
        public static void RescaleForDPI(this Form form)
        {
            float scale = GetDPIScalingFactor();
            if (form.AutoScaleMode == AutoScaleMode.None)
            {
                form.Scale(new SizeF(scale, scale));
            }
        }

        /// <summary>
        /// Sizes the error icon for the screen's DPI.
        /// </summary>
        public static void RescaleForDPI(this ErrorProvider errorProvider)
        {
            int size = (int)(16 * GetDPIScalingFactor());
            errorProvider.Icon = new Icon(errorProvider.Icon, size, size);
        }

        /// <summary>
        /// Stops layout and drawing of the control until ResumeRedraw.
        /// </summary>
        public static void SuspendRedraw(this Control control)
        {
            control.SuspendLayout();
        }

        public static void ResumeRedraw(this Control control)
        {
            control.ResumeLayout();
            control.Invalidate(true);
        }
    }
}
