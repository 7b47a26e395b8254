/*
 * Fills the overlay's colour resources before the XAML is loaded. Which branch runs depends on
 * Windows 8 capability. On capable systems the icon default colour comes from an immersive colour
 * mapping and only the selected colour is set directly. Otherwise both icon colours are fixed RGB
 * values. The four background and border colours are the same in every case.
 */
namespace Tobii.GazeSelection.Tasks.Resources
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    using Tobii.GazeSelection.Common.Win8;

    using ZalreRia.SharedComponents.Extensions;
    using ZalreRia.SharedComponents.Logging;

    /// <summary>
    /// Interaction logic for OverlayBrushes.xaml
    /// </summary>
    public partial class OverlayBrushes
    {
        #region Fields

        private ImmersiveColorMappings _colorMappings;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OverlayBrushes"/> class.
        /// </summary>
        public OverlayBrushes()
        {
            // This check decides which resource keys this code sets. On the Windows 8 path,
            // OverlayIconDefaultColor is never assigned a literal value here.
            if (Environment.OSVersion.HasWindows8Capabilities())
            {
                this.SetupColorMappings();

                // On Win8 we use immersive colors
                this["OverlayIconSelectedColor"] = Color.FromRgb(255, 255, 255);
            }
            else
            {
                // These two assignments run only when the Windows 8 check fails.
                this["OverlayIconDefaultColor"] = Color.FromRgb(39, 160, 218);
                this["OverlayIconSelectedColor"] = Color.FromRgb(240, 150, 9);
            }

            this["OverlayBackgroundColor"] = Color.FromRgb(131, 131, 131);
            this["OverlayAreaBackgroundColor"] = Color.FromRgb(51, 51, 51);
            this["OverlaySelectedBackgroundColor"] = Color.FromRgb(35, 35, 35);
            this["OverlayBorderColor"] = Color.FromRgb(128, 128, 128);

            // All resource keys are assigned before InitializeComponent loads the XAML part of
            // this dictionary.
            this.InitializeComponent();
        }

        #endregion Constructors and Destructors

        #region Methods

        private void SetupColorMappings()
        {
            // The mapping object is given this dictionary and is kept in a field, so it stays
            // reachable for the lifetime of the brushes.
            this._colorMappings = new ImmersiveColorMappings(ImmersiveColorMapper.Instance, this);
            try
            {
                this._colorMappings.AddMapping(
                    "OverlayIconDefaultColor",
                    "ImmersiveStartSystemTilesBackground");
            }
            catch (InvalidOperationException e)
            {
                // If AddMapping throws InvalidOperationException, the error is logged and
                // construction continues. OverlayIconDefaultColor is then left without a value
                // from this class.
                Log.Error("Unable to map resource id to immersive color", e);
            }
        }

        #endregion Methods
    }
}
