using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// The client's registered interaction regions. The server finds them through QueryPoint,
    /// where the region added last wins among those holding the point, and addresses them by the
    /// id given to each here.
    /// </summary>
    public static class Regions
    {
        private static readonly object _lock = new object();
        private static readonly List<KeyValuePair<Guid, IInteractionRegion>> _regions = new List<KeyValuePair<Guid, IInteractionRegion>>();

        public static void Add(IInteractionRegion region)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }
            lock (_lock)
            {
                if (_regions.All(r => r.Value != region))
                {
                    _regions.Add(new KeyValuePair<Guid, IInteractionRegion>(Guid.NewGuid(), region));
                }
            }
        }

        public static void Remove(object regionIdentifier)
        {
            lock (_lock)
            {
                _regions.RemoveAll(r => Equals(r.Value.RegionIdentifier, regionIdentifier));
            }
        }

        internal static KeyValuePair<Guid, IInteractionRegion> FromPoint(Point point)
        {
            lock (_lock)
            {
                for (int i = _regions.Count - 1; i >= 0; i--)
                {
                    var region = _regions[i].Value;
                    if (region.Enabled == false)
                    {
                        continue;
                    }
                    var bounds = region.ScreenBounds;
                    if (bounds.HasValue && bounds.Value.Contains(point))
                    {
                        return _regions[i];
                    }
                }
            }
            return default(KeyValuePair<Guid, IInteractionRegion>);
        }

        internal static IInteractionRegion Find(Guid id)
        {
            lock (_lock)
            {
                return _regions.FirstOrDefault(r => r.Key == id).Value;
            }
        }
    }
}
