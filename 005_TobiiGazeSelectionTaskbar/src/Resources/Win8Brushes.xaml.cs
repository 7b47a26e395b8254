/*
 * Code-behind for a resource dictionary that maps its AccentColor resource to the system's
 * immersive accent color. When the mapping cannot be made, it logs the error instead of failing.
 */
using System;
using System.Windows;
using Tobii.GazeSelection.Common.Win8;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.Taskbar.Resources
{
    public partial class Win8Brushes
    {
        /// <summary>
        /// Held in a field so the mappings object stays reachable as long as the dictionary.
        /// </summary>
        private ImmersiveColorMappings _colorMappings;

        public Win8Brushes()
        {
            this.InitializeComponent();

            SetupColorMappings();
        }

        private void SetupColorMappings()
        {
            _colorMappings = new ImmersiveColorMappings(ImmersiveColorMapper.Instance, this);

            try
            {
                _colorMappings.AddMapping("AccentColor", ImmersiveColorMapper.AccentColorIdentifier);
            }
            catch (InvalidOperationException exception)
            {
                Log.Error("Unable to map resource id to immersive color", exception);
            }
        }
    }
}
