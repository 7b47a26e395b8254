/*
 * Shared server context. It exposes the main and WCF dispatchers, the error reporting service, and
 * a shutdown call with its notification event. It also holds the current culture and a
 * Windows-control flag, each paired with a change event.
 */
namespace Tobii.QuavaRia.Server
{
    using System;
    using System.Globalization;
    using System.Windows.Threading;

    using Tobii.QuavaRia.Common;

    public interface ITecServerContext
    {
        Dispatcher MainDispatcher { get; }

        Dispatcher WcfDispatcher { get; }

        IErrorReportingService ErrorReportingService { get; }

        void ShutDown();

        event EventHandler<EventArgs> ShutDownInvoked;

        CultureInfo CurrentCulture { get; set; }

        event EventHandler<EventArgs> CurrentCultureChanged;

        bool IsWindowsControlEnabled { get; set; }

        event EventHandler IsWindowsControlEnabledChanged;
    }
}
