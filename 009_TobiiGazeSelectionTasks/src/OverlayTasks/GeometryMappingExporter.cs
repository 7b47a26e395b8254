/*
 * Chooses one geometry-mapping implementation when it is built, based on the running Windows
 * version, and publishes it through MEF as the IOverlayTaskGeometryMapping export. Windows 10 gets
 * the mapping that also takes the gaze type. Windows 8.0 and 8.1 get a mapping that uses the
 * coordinate provider, trigger locator and hook wrapper. Every other version gets the basic
 * mapping, which needs only the display area and the settings. Disposing the exporter disposes
 * whichever mapping was chosen.
 */
using System;
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Keyboard;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class GeometryMappingExporter : IDisposable
    {
        /// <summary>
        /// MEF calls this constructor with all six services, even though the basic branch uses only
        /// two of them.
        /// </summary>
        [ImportingConstructor]
        public GeometryMappingExporter(IGazeType gazeType, IDisplayAreaProvider displayArea, ICoordinateProvider coordinateProvider, 
            ITriggerLocator triggerLocator, ISettingsStore settingsStore, ILowLevelHooksWrapper mouseHook)
        {
            if (Environment.OSVersion.IsWindows10())
            {
                OverlayTaskGeometryMapping = new Windows10GeometryMapping(gazeType, displayArea, coordinateProvider, triggerLocator, settingsStore, mouseHook);
            }
            else if (Environment.OSVersion.IsWindows80() || Environment.OSVersion.IsWindows81())
            {
                OverlayTaskGeometryMapping = new Windows8GeometryMapping(displayArea, coordinateProvider, triggerLocator, settingsStore, mouseHook);
            }
            else
            {
                OverlayTaskGeometryMapping = new BasicWindowsGeometryMapping(displayArea, settingsStore);
            }
        }

        #region Public Properties

        /// <summary>
        /// Because this is a property export, importers receive the instance built in the
        /// constructor.
        /// </summary>
        [Export(typeof(IOverlayTaskGeometryMapping))]
        public IOverlayTaskGeometryMapping OverlayTaskGeometryMapping { get; private set; }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// The mapping is disposed only on the disposing path, that is, when called from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                OverlayTaskGeometryMapping.Dispose();
            }
        }
    }
}
