using System;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// A log target that the error reporting service writes to.
    /// </summary>
    public interface ILog
    {
        void Debug(object message, Exception e);
        void Info(object message, Exception e);
        void Warn(object message, Exception e);
        void Error(object message, Exception e);
        void Fatal(object message, Exception e);
    }
}
