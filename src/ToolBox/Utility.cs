using System;

namespace ToolBox
{
    static class Utility
    {
        #region Throw appropriate exception

        /// <summary>
        /// Throws an exception if the condition is met with base exception type of System.Exception.
        /// </summary>
        /// <param name="condition">
        /// Represents conditional expression to evaluate.
        /// </param>
        /// <param name="exceptionMessage">
        /// Represents the localized string to use for the exception message.
        /// </param>
        public static void ThrowExceptionIf(bool condition, string exceptionMessage)
        {
            // Plain Exception is used when no type is given, so callers cannot catch it more
            // narrowly than Exception.
            ThrowExceptionIf(condition, exceptionMessage, typeof(Exception));
        }

        /// <summary>
        /// Throws the specified exception if the condition is met.
        /// </summary>
        /// <param name="condition">
        /// Represents the conditional expression to evaluate.
        /// </param>
        /// <param name="exceptionMessage">
        /// Represents the localized string to use for the exception message.
        /// </param>
        /// <param name="exceptionType">
        /// Represents the exception type to throw.
        /// </param>
        public static void ThrowExceptionIf(bool condition, string exceptionMessage, Type exceptionType)
        {
            // test for condition and create an instance of the exception using exceptionMessage string value
            if (condition)
            {
                // Looking up the one-string constructor by reflection lets the caller pick any
                // exception type without a generic parameter.
                Type[] signature = { typeof(string) };
                Object[] args = { exceptionMessage };
                // The type must have a public constructor taking a single string; otherwise
                // GetConstructor returns null and the call fails instead of throwing the chosen
                // type.
                throw (Exception)exceptionType.GetConstructor(signature).Invoke(args);
            }
        }

        #endregion
    }
}
