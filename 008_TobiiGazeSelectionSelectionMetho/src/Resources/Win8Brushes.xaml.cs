/*
 * Loads the XAML brush dictionary, then links its ClickMarkerColor resource to the system accent
 * color through an immersive color mapping. If that mapping cannot be added, the
 * InvalidOperationException is logged and not rethrown.
 */
namespace Tobii.GazeSelection.SelectionMethods.Resources
{
    using System;
    using System.Windows;

    using Common.Win8;

    using ZalreRia.SharedComponents.Logging;

    /// <summary>
    /// Interaction logic for Win8Brushes.xaml
    /// </summary>
    public partial class Win8Brushes : ResourceDictionary
    {
        /// <summary>
        /// Held in a field so the mapping object stays referenced for as long as the dictionary
        /// lives.
        /// </summary>
        private ImmersiveColorMappings _colorMappings;

        public Win8Brushes()
        {
            InitializeComponent();

            SetupColorMappings();
        }

        private void SetupColorMappings()
        {
            _colorMappings = new ImmersiveColorMappings(ImmersiveColorMapper.Instance, this);

            try
            {
                _colorMappings.AddMapping("ClickMarkerColor", ImmersiveColorMapper.AccentColorIdentifier);
            }
            catch (InvalidOperationException ex)
            {
                Log.Error("Unable to map resource id to immersive color", ex);
            }
        }
    }
}
