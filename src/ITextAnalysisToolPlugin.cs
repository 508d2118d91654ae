using System.IO;
using System.Windows.Forms;

namespace TextAnalysisTool.NET.Plugin
{
    /// <summary>
    /// The plug-in contract: a plug-in type needs only these public methods, which PluginWrapper
    /// looks up by name; GetSettingsDialog is optional.
    /// </summary>
    public interface ITextAnalysisToolPlugin
    {
        string GetFileTypeDescription();
        string GetFileTypePattern();
        bool IsFileTypeSupported(string fileName);
        TextReader GetReaderForFile(string fileName);
        Form GetSettingsDialog();
    }
}
