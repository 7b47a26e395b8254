/*
 * Builds a text dump of an exception and, recursively, of each inner exception, each starting on a
 * new line after a marker.
 */
namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    using System;

    static class ExceptionExtension
    {
        public static string ToDeepString(this Exception ex)
        {
            var text = ex.GetType() + ": " + ex.Message + "\nStacktrace:\n" + ex.StackTrace;
            if (ex.InnerException != null)
                text += Environment.NewLine + ">> inner: " + ToDeepString(ex.InnerException);

            return text;
        }
    }
}
