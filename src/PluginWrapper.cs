using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TextAnalysisTool.NET.Plugin;
using ToolBox;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// Wraps a plug-in type found through reflection and calls its methods by name, so a plug-in
    /// needs only matching public method signatures. After the first failure in any call the
    /// wrapper stays disabled and returns each method's failure value.
    /// </summary>
    sealed class PluginWrapper : IComparable, ITextAnalysisToolPlugin
    {
        /// <summary>
        /// Used for Name and the assembly properties, which work even after the plug-in is
        /// disabled.
        /// </summary>
        readonly Type m_type;
        readonly object m_pluginInstance;

        /// <summary>
        /// Looked up once in the constructor; a null here for a required method makes construction
        /// throw.
        /// </summary>
        readonly MethodInfo m_GetFileTypeDescription;
        readonly MethodInfo m_GetFileTypePattern;
        readonly MethodInfo m_IsFileTypeSupported;
        readonly MethodInfo m_GetReaderForFile;
        /// <summary>
        /// Optional; null when the plug-in has no parameterless GetSettingsDialog, and
        /// GetSettingsDialog then returns null without a call.
        /// </summary>
        readonly MethodInfo m_GetSettingsDialog;

        /// <summary>
        /// Set true at the end of construction and only ever cleared by CallPluginSafely; it is
        /// never set back, so a disabled plug-in stays disabled for the life of this wrapper.
        /// </summary>
        bool m_enabled;

        public PluginWrapper(Type t)
        {
            // Save the type.
            m_type = t;

            // This relies on each plug-in having a public, default ctor.
            m_pluginInstance = m_type.GetConstructor(Type.EmptyTypes).Invoke(null);

            // Save the methods for later.
            m_GetFileTypeDescription = m_type.GetMethod("GetFileTypeDescription", Type.EmptyTypes);
            // Each lookup gives the exact parameter list, so an overload with other parameters is
            // not picked up and leaves the field null.
            m_GetFileTypePattern = m_type.GetMethod("GetFileTypePattern", Type.EmptyTypes);
            // The single string argument is the file name passed by IsFileTypeSupported.
            m_IsFileTypeSupported = m_type.GetMethod("IsFileTypeSupported", new Type[] { typeof(string) });
            m_GetReaderForFile = m_type.GetMethod("GetReaderForFile", new Type[] { typeof(string) });

            // Make sure we found the required methods.
            Utility.ThrowExceptionIf((null == m_pluginInstance)
                || (null == m_GetFileTypeDescription)
                || (null == m_GetFileTypePattern)
                || (null == m_IsFileTypeSupported)
                || (null == m_GetReaderForFile), null);

            // This one is optional.
            m_GetSettingsDialog = m_type.GetMethod("GetSettingsDialog", Type.EmptyTypes);

            // Everything is (so far) okay.
            m_enabled = true;
        }

        // Interface members.

        public string Name
        {
            // The short type name without namespace; CompareTo sorts by it and the plug-in error
            // message shows it.
            get { return (m_type.Name); }
        }

        public string AssemblyLocation
        {
            // The path of the file the plug-in type was loaded from, shown in the error message
            // when the plug-in is disabled.
            get { return (m_type.Assembly.Location); }
        }

        public Version AssemblyVersion
        {
            get { return (m_type.Assembly.GetName().Version); }
        }

        public string GetFileTypeDescription()
        {
            // Returns null after a failure or once the plug-in is disabled.
            return ((string)CallPluginSafely(typeof(string), m_GetFileTypeDescription, null, null));
        }

        public string GetFileTypePattern()
        {
            return ((string)CallPluginSafely(typeof(string), m_GetFileTypePattern, null, null));
        }

        public bool IsFileTypeSupported(string fileName)
        {
            // The failure value is false, so a failing or disabled plug-in claims no files; the
            // cast cannot fail because false is boxed as Boolean.
            return ((bool)CallPluginSafely(typeof(Boolean), m_IsFileTypeSupported, new object[] { fileName }, false));
        }

        public TextReader GetReaderForFile(string fileName)
        {
            // Null after a failure or once disabled; callers have to handle a null reader.
            return ((TextReader)CallPluginSafely(typeof(TextReader), m_GetReaderForFile, new object[] { fileName }, null));
        }

        public Form GetSettingsDialog()
        {
            // Without this check, a plug-in lacking the optional method would be invoked with a
            // null MethodInfo and get disabled.
            if (null == m_GetSettingsDialog)
            {
                return (null);
            }

            return ((Form)CallPluginSafely(typeof(Form), m_GetSettingsDialog, null, null));
        }

        // Private methods.

        private object CallPluginSafely(Type returnType, MethodInfo method, object[] arguments, object failedReturn)
        {
            // Returned unchanged when the plug-in is already disabled, so no call is made and no
            // further message is shown.
            object returnValue = failedReturn;

            if (m_enabled)
            {
                // A null return from the plug-in makes returnValue.GetType() throw, so null also
                // counts as a failure and disables the plug-in.
                try
                {
                    // Call the method.
                    try
                    {
                        // Invoke wraps any exception thrown inside the plug-in in a
                        // TargetInvocationException; the inner one is thrown on so the
                        // FileLoadException filter below can see it.
                        returnValue = method.Invoke(m_pluginInstance, arguments);
                    }
                    catch (TargetInvocationException ex)
                    {
                        // Call to plugin method failed; get actual exception.
                        throw (ex.GetBaseException());
                    }

                    // Make sure the return type is correct.
                    Utility.ThrowExceptionIf(!returnType.IsAssignableFrom(returnValue.GetType()), null);
                }
                catch (FileLoadException)
                {
                    // Let this go; otherwise, we'll think it's a bug in the plugin and disable the plugin.
                    throw;
                }
                catch (Exception)
                {
                    // We've encountered a major error; assume the plug-in is faulty.  Disable it, show an error, and set up a failure return.
                    CTextAnalysisTool.ShowMessageBox(string.Format(Resource.PluginUseError, Name, AssemblyLocation, Resource.ApplicationName), MessageBoxIcon.Asterisk);
                    // Cleared only after the message box closes, so each failing plug-in reports
                    // once and later calls return failedReturn quietly.
                    m_enabled = false;
                    // Also throws away a value of the wrong type that Invoke did return.
                    returnValue = failedReturn;
                }
            }

            // The cast in each caller relies on this being either a value of type returnType or
            // failedReturn.
            return (returnValue);
        }

        #region IComparable Members

        /// <summary>
        /// Orders wrappers by plug-in type name with culture-aware string comparison; obj has to be
        /// a non-null PluginWrapper, or the cast or the dereference throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            PluginWrapper that = (PluginWrapper)obj;
            return (Name.CompareTo(that.Name));
        }

        #endregion IComparable Members
    }
}
