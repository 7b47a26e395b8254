using System;
using System.Windows;

namespace Tobii.QuavaRia.WindowsControl.Magnifier
{
    /// <summary>
    /// The magnifier that zooms the screen around a point so that a small target can be clicked.
    /// </summary>
    public interface IMagnifierModel
    {
        event EventHandler ZoomedOut;

        event EventHandler<MagnifierClickEventArgs> Clicked;

        event EventHandler WindowBroughtToTop;

        bool IsEnabled { get; set; }

        double ZoomFactor { get; set; }

        double MagnifierWidth { get; set; }

        double MagnifierHeight { get; set; }

        void CenterAround(Point diuPoint);

        void SetCursorPosition(Point diuPoint);

        void ZoomIn();

        void ZoomOut();

        void Click();
    }
}
