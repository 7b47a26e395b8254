/*
 * Resource dictionary holding the shortcut panel colors. Three keys are mapped to the immersive
 * accent color through an ImmersiveColorMappings instance that is kept in a field. Three other
 * keys get fixed dark colors before InitializeComponent loads the XAML.
 */
namespace Tobii.GazeSelection.Tasks.Shortcuts.Resources
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    using Tobii.GazeSelection.Common.Win8;

    using ZalreRia.SharedComponents.Logging;

    /// <summary>
    /// Interaction logic for ShortcutsBrushes.xaml
    /// </summary>
    public partial class ShortcutsBrushes : ResourceDictionary
    {
        /// <summary>
        /// Immersive color mappings for matching this resource dictionary to the Windows 8 immersive colors.
        /// </summary>
        private ImmersiveColorMappings _colorMappings;

        public ShortcutsBrushes()
        {
            // The accent mappings are registered first, then the fixed colors are written, then
            // the XAML is loaded.
            this.SetupColorMappings();

            this["ShortcutsPanelBackgroundColor"] = Colors.Black;
            // These are fixed RGB values that do not follow the accent color.
            this["ShortcutButtonBackgroundColor"] = Color.FromRgb(38, 38, 38);
            this["StaticShortcutButtonIconColor"] = Color.FromRgb(38, 38, 38);

            InitializeComponent();
        }

        private void SetupColorMappings()
        {
            // This is only intended to be run once
            _colorMappings = new ImmersiveColorMappings(ImmersiveColorMapper.Instance, this);
            // If one AddMapping throws InvalidOperationException, the error is logged and the
            // remaining mappings are skipped. Mappings added before the failure stay in place.
            try
            {
                _colorMappings.AddMapping("ShortcutButtonIconColor", ImmersiveColorMapper.AccentColorIdentifier);
                _colorMappings.AddMapping(
                    "StaticShortcutButtonBackgroundColor", ImmersiveColorMapper.AccentColorIdentifier);
                _colorMappings.AddMapping("ShortcutsPanelForegroundColor", ImmersiveColorMapper.AccentColorIdentifier);
            }
            catch (InvalidOperationException ex)
            {
                Log.Error("Unable to map resource id to immersive color", ex);
                return;
            }
        }
    }
}
