/*
 * Sets up the keyboard's resource dictionary and links its "HighlightColor" resource to the system
 * accent color through an immersive color mapping. If the mapping fails, the error is logged and
 * not rethrown.
 */
using Tobii.GazeSelection.Common.Win8;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.Keyboard
{
    public partial class KeyboardResourceDictionary
    {
        private ImmersiveColorMappings _colorMappings;

        public KeyboardResourceDictionary()
        {
            // Runs before InitializeComponent, so the mapping object exists before the
            // dictionary's markup loads.
            SetupColorMappings();
            InitializeComponent();
        }

        private void SetupColorMappings()
        {
            _colorMappings = new ImmersiveColorMappings(ImmersiveColorMapper.Instance, this);

            try
            {
                _colorMappings.AddMapping("HighlightColor", ImmersiveColorMapper.AccentColorIdentifier);
            }
            catch (System.InvalidOperationException exception)
            {
                Log.Error("Unable to map resource id to immersive color", exception);
            }
        }
    }
}
