/*
 * Picks a default dock layout from the running Windows version. It tries 10, then 8.1, then 8.0,
 * and otherwise falls back to the empty base layout. Every read of DefaultDockLayout builds a new
 * layout object over the same display-area provider.
 */
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using System;
using ZalreRia.SharedComponents.Extensions;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class DefaultDockLayoutProvider : IDefaultDockLayoutProvider
    {
        private readonly IDisplayAreaProvider _displayAreaProvider;

        public DefaultDockLayoutProvider(IDisplayAreaProvider displayAreaProvider)
        {
            if (displayAreaProvider == null)
            {
                throw new ArgumentNullException("displayAreaProvider");
            }

            _displayAreaProvider = displayAreaProvider;
        }

        /// <summary>
        /// The version tests run in a fixed order and the first match wins. A new layout instance
        /// is returned on every read, so callers never share one.
        /// </summary>
        public IDefaultDockLayout DefaultDockLayout
        {
            get
            {
                if (Environment.OSVersion.IsWindows10())
                {
                    return new DefaultDockLayoutWin10(_displayAreaProvider);
                }
                if (Environment.OSVersion.IsWindows81())
                {
                    return new DefaultDockLayoutWin81(_displayAreaProvider);
                }
                if (Environment.OSVersion.IsWindows80())
                {
                    return new DefaultDockLayoutWin80(_displayAreaProvider);
                }
                return new DefaultDockLayoutBase(_displayAreaProvider);
            }
        }
    }
}
