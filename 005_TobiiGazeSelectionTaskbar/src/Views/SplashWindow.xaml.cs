using System;
using System.Windows;
using System.Windows.Controls;
using Tobii.GazeSelection.Common.Views;
using ZalreRia.SharedComponents.Extensions;

namespace Tobii.GazeSelection.Taskbar.Views
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow
    {
        public SplashWindow()
        {
            InitializeComponent();

            // Adjust window position and height to cover maximum height available

            Left = 0;
            Top = 0;
            // Covers the whole primary screen starting at its top-left corner.
            Height = SystemParameters.PrimaryScreenHeight;
            Width = SystemParameters.PrimaryScreenWidth;

            // Here the content row takes the full screen height with no padding.
            if (OperatingSystemExtensions.HasWindows8Capabilities(Environment.OSVersion))
            {
                _upperPadding.Height = new GridLength(0);
                _contentRow.Height = new GridLength(Height);
                _lowerPadding.Height = new GridLength(0);
            }
            else
            {
                // Adjust padding to avoid the window going under the Windows taskbar
                _upperPadding.Height = new GridLength(Math.Max(0, SystemParameters.WorkArea.Top - Top));
                _contentRow.Height = new GridLength(SystemParameters.WorkArea.Height);
            }
        }
        

    }
}
