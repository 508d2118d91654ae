using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// PropertyGrid editor that edits an encoding name in a modal EncodingDialog. It stores either
    /// the literal "System Default" or the encoding's web name.
    /// </summary>
    public class EncodingNameEditor : UITypeEditor
    {
        /// <summary>
        /// Displays a modal dialog window, returns data from the modal window when it is closed.
        /// Uses System.Windows.Forms.Design.IWindowsFormsEditorService's ShowDialog() method to display the modal window.
        /// </summary>
        /// <param name="context">The context instances to determine what to edit and how to edit it.</param>
        /// <param name="provider">The service provider.</param>
        /// <param name="value">The original encoding name string.</param>
        /// <returns>The updated property value.</returns>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context,
            System.IServiceProvider provider, object value)
        {
            // The service is missing outside a Windows Forms editing context. In that case the
            // value passes through unchanged.
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(
                typeof(IWindowsFormsEditorService));

            if (service != null)
            {
                using (EncodingDialog dialog = new EncodingDialog())
                {
                    // A non-string or null value skips initialisation, and the dialog opens in its
                    // own default state.
                    string inputValue = value as string;

                    if (inputValue != null)
                    {
                        // Initialize dialog state with the provided value.
                        dialog.SetEncoding(String.Compare(inputValue, "System Default") == 0, inputValue);
                    }

                    if (DialogResult.OK == service.ShowDialog(dialog))
                    {
                        if (dialog.IsSystemDefault)
                        {
                            // This sentinel string must match the one compared above, or a round
                            // trip loses the system-default choice.
                            return "System Default";
                        }
                        else
                        {
                            try
                            {
                                // The web name is normalised, so any accepted alias such as a code
                                // page name is stored in its canonical form.
                                return Encoding.GetEncoding(dialog.EncodingName).WebName;
                            }
                            // If the Encoding base class is unable to resolve the encoding name then it could throw a variety of exceptions,
                            // hence a catch all here. Not letting that exception propagate up since reflection could be calling into this method
                            // in a context where it may not be able to handle it correctly.
                            catch
                            {
                                // An unresolvable name falls back to the system default rather
                                // than to the previous value.
                                return "System Default";
                            }
                        }
                    }
                }
            }

            // In corner cases just return the value unaltered.
            return value;
        }

        /// <summary>
        /// Gets the editor style code.
        /// </summary>
        /// <param name="context">The context instances to determine what to edit and how to edit it.</param>
        /// <returns>The editor style.</returns>
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Modal makes the grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }
    }
}
