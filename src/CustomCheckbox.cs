/*
 * Check box that always draws its focus cue, even when keyboard cues are hidden.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace TextAnalysisTool.NET
{
    class CustomCheckbox : CheckBox
    {
        protected override bool ShowFocusCues
        {
            get
            {
                return true;
            }
        }
    }
}
