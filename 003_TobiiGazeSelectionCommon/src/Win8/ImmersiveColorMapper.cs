/*
 * Reads named system colours through native calls, converts them to WPF colours, replaces any that
 * sit too close to the default background or to a ContrastColors entry, and caches the results by
 * name. A single lazily built instance reads the user's colour set preference when it is created
 * and again in OnColorSetChanged, which also empties the cache and raises ColorSetChanged. The
 * first access violation, missing entry point or missing DLL clears a flag that blocks all later
 * native calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media;
using ZalreRia.SharedComponents.Color;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.Common.Win8
{
    public class ImmersiveColorMapper
    {
        public const string GazeSelectionImmersiveColor = "ImmersiveStartSystemTilesBackground";
        public const string AccentColorIdentifier = GazeSelectionImmersiveColor;
        /// <summary>
        /// Minimum DeltaE between a mapped colour and each colour it is checked against; any
        /// smaller distance swaps in the default accent colour.
        /// </summary>
        private const int BackgroundToAccentColorMinimumDeltaE = 20;
        private static ImmersiveColorMapper _instance;
        /// <summary>
        /// Colour set index passed to each native colour lookup; it stays 0 if reading the
        /// preference fails.
        /// </summary>
        private int _colorSet;
        private readonly Color _defaultAccentColor = Color.FromRgb(39, 160, 218);
        private readonly Color _defaultBackgroundColor = Color.FromRgb(26, 26, 26);
        private readonly IDictionary<string, Color> _colorCache = new Dictionary<string, Color>();
        /// <summary>
        /// Once false it never turns true again, so every later native call is skipped.
        /// </summary>
        private bool _isNativeDllAccessible = true;

        protected ImmersiveColorMapper()
        {
            // Reads the colour set before any lookup so that GetColor has an index to pass.
            UpdateColorSet();
        }

        public static ImmersiveColorMapper Instance
        {
            // Builds the instance on first access and hands back the same one afterwards.
            get { return _instance ?? (_instance = new ImmersiveColorMapper()); }
        }

        public event EventHandler<EventArgs> ColorSetChanged;

        /// <summary>
        /// Colours that a mapped colour must stand out from, besides the default background.
        /// </summary>
        public IList<Color> ContrastColors { get; } = new List<Color>();

        public Color GetColor(string name)
        {
            // Cached names are answered first, even after native access has been switched off.
            if (_colorCache.ContainsKey(name))
            {
                return _colorCache[name];
            }

            if (!_isNativeDllAccessible)
            {
                throw new InvalidOperationException("Immersive color handling with uxtheme.dll is broken, bailing out.");
            }

            // Unmanaged UTF-16 copy of the name for the native call; the finally block frees it.
            var namePointer = Marshal.StringToHGlobalUni(name);
            try
            {
                var colorType = NativeMethods.GetImmersiveColorTypeFromName(namePointer);
                var argbColor = NativeMethods.GetImmersiveColorFromColorSetEx((uint)_colorSet, colorType, false, 0);

                // The native value holds alpha in its top byte and red in its lowest, so
                // 0xFF2080C0 splits into A=255, B=0x20, G=0x80, R=0xC0.
                var abgrColor = new[]
                {
                    (byte) ((argbColor & 0xff000000) >> 24), // A
                    (byte) ((argbColor & 0x00ff0000) >> 16), // B
                    (byte) ((argbColor & 0x0000ff00) >> 8),  // G
                    (byte) ((argbColor & 0x000000ff) >> 0)   // R
                };

                // Reorders to A, R, G, B, giving R=0xC0, G=0x80, B=0x20 for the example above.
                var color = Color.FromArgb(abgrColor[0], abgrColor[3], abgrColor[2], abgrColor[1]);

                // Patch the accent color to a calculaded default value if it's too close in
                // color to the background color (because of bad color sets)...
                if (color.DeltaE(_defaultBackgroundColor) < BackgroundToAccentColorMinimumDeltaE
                    || ContrastColors.Any(contrastColor => color.DeltaE(contrastColor) < BackgroundToAccentColorMinimumDeltaE))
                {
                    // Colours already cached are not checked again when ContrastColors changes
                    // later.
                    color = _defaultAccentColor;
                }

                _colorCache[name] = color;
                return color;
            }
            catch (AccessViolationException ex)
            {
                // Each of the three failures turns off native access and is rethrown as
                // InvalidOperationException.
                _isNativeDllAccessible = false;
                throw new InvalidOperationException("Failed to get immersive color due to access violation", ex);
            }
            catch (EntryPointNotFoundException ex)
            {
                _isNativeDllAccessible = false;
                throw new InvalidOperationException("Failed to get immersive color, entrypoint not found", ex);
            }
            catch (DllNotFoundException ex)
            {
                _isNativeDllAccessible = false;
                throw new InvalidOperationException("Failed to get immersive color, uxtheme.dll not found", ex);
            }
            finally
            {
                Marshal.FreeHGlobal(namePointer);
            }
        }

        public void OnColorSetChanged()
        {
            // The cache is cleared before the new colour set is read, so later lookups use the new
            // set.
            _colorCache.Clear();
            UpdateColorSet();
            // Copies the delegate so the null check and the call use the same value.
            var handler = ColorSetChanged;
            if (null != handler)
            {
                handler(this, new EventArgs());
            }
        }

        private void UpdateColorSet()
        {
            if (!_isNativeDllAccessible)
            {
                return;
            }

            try
            {
                // Failures are logged rather than thrown, so the constructor and OnColorSetChanged
                // still finish.
                _colorSet = NativeMethods.GetImmersiveUserColorSetPreference(false, false);
            }
            catch (AccessViolationException ex)
            {
                _isNativeDllAccessible = false;
                Log.Error("Failed to get immersive color due to access violation", ex);
            }
            catch (EntryPointNotFoundException ex)
            {
                _isNativeDllAccessible = false;
                Log.Error("Failed to get immersive color, entrypoint not found", ex);
            }
            catch (DllNotFoundException ex)
            {
                _isNativeDllAccessible = false;
                Log.Error("Failed to get immersive color, uxtheme.dll not found", ex);
            }
        }
    }
}
