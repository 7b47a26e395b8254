/*
 * Keeps WPF color resources in step with the system's immersive color set. AddMapping records a
 * resource key against a color id and writes the mapped color into the resource dictionary at
 * once. When the mapper raises ColorSetChanged, the weak event reaches ReceiveWeakEvent and every
 * recorded mapping is written again. The dictionary is held weakly, and the first write that finds
 * it collected unsubscribes from the mapper.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ZalreRia.SharedComponents;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.Common.Win8
{
    public class ImmersiveColorMappings : IWeakEventListener
    {
        private readonly ImmersiveColorMapper _colorMapper;
        /// <summary>
        /// The dictionary is held weakly so this object does not keep it alive; ApplyMapping checks
        /// Target on every write.
        /// </summary>
        private readonly WeakReference _resourceDictionary;
        private readonly Color _backgroundColor = Color.FromRgb(26, 26, 26);
        private readonly Color _selectedTaskColor = Color.FromRgb(238, 238, 238);
        /// <summary>
        /// Maps resource key to color id. Adding a key a second time replaces the earlier color id.
        /// </summary>
        private readonly IDictionary<string, string> _colorMappings = new Dictionary<string, string>();

        public ImmersiveColorMappings(ImmersiveColorMapper colorMapper, ResourceDictionary resourceDictionary)
        {
            _colorMapper = colorMapper;
            // Each fixed color is added to the mapper's contrast list only if it is not already
            // there, so several instances sharing one mapper do not add duplicates.
            if (!_colorMapper.ContrastColors.Contains(_backgroundColor))
            {
                _colorMapper.ContrastColors.Add(_backgroundColor);
            }

            if (!_colorMapper.ContrastColors.Contains(_selectedTaskColor))
            {
                _colorMapper.ContrastColors.Add(_selectedTaskColor);
            }

            _resourceDictionary = new WeakReference(resourceDictionary);
            // Registration goes through the weak event manager, so the mapper's event does not
            // keep this instance alive.
            ColorSetChangedWeakEventManager.AddListener(_colorMapper, this);
        }

        public void AddMapping(string resourceId, string colorId)
        {
            _colorMappings[resourceId] = colorId;
            ApplyMapping(resourceId, colorId);
        }

        /// <summary>
        /// Returning false for any other manager type tells WPF the event was not handled here.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(ColorSetChangedWeakEventManager))
            {
                ColorSetChanged(sender, e);
            }
            else
            {
                return false;
            }
            return true;
        }

        private static void PerformColorHack(string resourceId, ResourceDictionary resourceDictionary, Color color)
        {
            // This stuff is here because some resources/styles are getting borked by directly setting the
            // dynamic resource in the ResourceDictionary. Our resources are Color and Brush, but we're getting
            // outdated broken brushes in a lot of places because the resource sets the color property directly
            // instead of creating a new SolidColorBrush.
            if (resourceId.EndsWith("Color", StringComparison.Ordinal))
            {
                // Strips the trailing "Color", so "AccentColor" gives "Accent". Both "Accent" and
                // "AccentBrush" are then updated if they are SolidColorBrush resources.
                var brushResourceId = resourceId.Substring(0, resourceId.Length - "Color".Length);
                var brush = resourceDictionary[brushResourceId] as SolidColorBrush;
                if (brush != null)
                {
                    brush.Color = color;
                }

                brush = resourceDictionary[brushResourceId + "Brush"] as SolidColorBrush;
                if (brush != null)
                {
                    brush.Color = color;
                }
            }
        }

        private void ColorSetChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateResources();
            }
            catch (InvalidOperationException exception)
            {
                // Only InvalidOperationException is caught and logged; any other exception
                // propagates to whoever raised the event.
                Log.Error("Unable to map resource id to immersive color", exception);
            }
        }

        private void UpdateResources()
        {
            foreach (var colorMapping in _colorMappings)
            {
                ApplyMapping(colorMapping.Key, colorMapping.Value);
            }
        }

        private void ApplyMapping(string resourceId, string colorId)
        {
            var color = _colorMapper.GetColor(colorId);

            // If the dictionary has been collected, there is nowhere to write, so the listener
            // detaches and later color changes no longer reach this instance.
            var resourceDictionary = _resourceDictionary.Target as ResourceDictionary;
            if (resourceDictionary == null)
            {
                ColorSetChangedWeakEventManager.RemoveListener(_colorMapper, this);
                return;
            }

            resourceDictionary[resourceId] = color;
            // This runs after the Color resource is replaced, so brush objects that already exist
            // also take the new color.
            PerformColorHack(resourceId, resourceDictionary, color);
        }
    }
}
