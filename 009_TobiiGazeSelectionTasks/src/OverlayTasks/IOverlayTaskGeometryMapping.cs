/*
 * Maps overlay geometry to tasks. GetMappedTask returns the task for a DIU point, and the
 * interface also exposes the area infos, display provider and background outline; MappingChanged
 * signals a new mapping, and implementations are disposable.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public interface IOverlayTaskGeometryMapping : IDisposable
    {
        event EventHandler<MappingChangedEventArgs> MappingChanged;

        IEnumerable<OverlayAreaInfo> AreaInfoCollection { get; }

        IDisplayAreaProvider DisplayAreaProvider { get; }

        IEnumerable<Point> BackgroundGeometry { get; }

        IOverlayTask GetMappedTask(DiuPoint point);
    }
}
