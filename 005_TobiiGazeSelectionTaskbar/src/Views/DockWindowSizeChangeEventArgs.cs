/*
 * Event data for a dock window resize, holding the previous and new WPF Size values; both are set
 * once in the constructor and have private setters, so handlers can only read them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Tobii.GazeSelection.Taskbar.ViewModels;
using Tobii.GazeSelection.Taskbar.Views.BarWindows;

namespace Tobii.GazeSelection.Taskbar.Views
{
    public class DockWindowSizeChangeEventArgs : EventArgs
    {
        public DockWindowSizeChangeEventArgs(Size oldValue, Size newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
        public Size OldValue { get; private set; }
        public Size NewValue { get; private set; }
    }
}
