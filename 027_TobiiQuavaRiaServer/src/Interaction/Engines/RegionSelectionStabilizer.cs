using System;
using System.Collections.Generic;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking;

namespace Tobii.QuavaRia.Server.Interaction.Engines
{
    /// <summary>
    /// Filters eye-tracking data to make region selection more stable.
    /// </summary>
    class RegionSelectionStabilizer
    {
        #region Constructor

        /// <summary>
        /// Sets the trace age from the default slowness of 30: 60 + 0.3 * 150 = 105 ms.
        /// </summary>
        public RegionSelectionStabilizer()
        {
            AdjustTraceLengthToSlowness();
        }
        
        #endregion

        #region Public members
        /// <summary>
        /// Gets or sets the slowness level to be used when stabilizing eye-tracking data.
        /// Values should be between 0 to 100 where 0 means that no stabilization/filtering 
        /// should be applied and 100 means that the filtering should be applied for 
        /// as long as possible. 
        /// </summary>
        public int Slowness
        {
            get
            {
                return _slowness;
            }
            set
            {
                // Recomputes the trace length only on change. Values outside 0..100 are stored as
                // given but clamped when the length is computed.
                if (_slowness != value)
                {
                    _slowness = value;
                    AdjustTraceLengthToSlowness();
                }
            }
        }

        /// <summary>
        /// Returns the most recently reported region, based on the eye-tracking input,
        /// filtering and stabilization applied.
        /// </summary>
        public InteractionRegion Current
        {
            get
            {
                // Majority vote over the regions still in the trace.
                lock (_regionTraceLock)
                {
                    if (_regionTrace.Count == 0)
                    {
                        return null;
                    }

                    List<KeyValuePair<InteractionRegion, int>> regionFrequency =
                        new List<KeyValuePair<InteractionRegion, int>>();
                    foreach (RegionSelectionItem sel in _regionTrace)
                    {
                        bool keyExists = false;
                        for (int i = 0; i < regionFrequency.Count && !keyExists; i++)
                        {
                            // Compares by reference, so only the same region instance counts as a
                            // repeat; null regions are counted like any other value.
                            if (regionFrequency[i].Key == sel.Region)
                            {
                                // Found a match, updates the corresponding key/value pair
                                // and stops further search
                                regionFrequency[i] = 
                                    new KeyValuePair<InteractionRegion, int>(regionFrequency[i].Key, regionFrequency[i].Value + 1); 
                                keyExists = true;
                            }
                        }

                        if (!keyExists)
                        {
                            regionFrequency.Add(new KeyValuePair<InteractionRegion, int>(sel.Region, 1));
                        }
                    }

                    // Sorts by count, highest first. On ties the winner is not defined, because
                    // List.Sort is not stable.
                    regionFrequency.Sort(delegate(KeyValuePair<InteractionRegion, int> a, KeyValuePair<InteractionRegion, int> b)
                        {
                            return (a.Value.CompareTo(b.Value) * -1);
                        });

                    return regionFrequency[0].Key;
                    
                }
            }
        }

        /// <summary>
        /// Update filtering engine.
        /// Should be called for each report of measured eye-tracking coordinate source.
        /// </summary>
        public void Update(InteractionRegion region, UInt64 timestamp)
        {
            lock (_regionTraceLock)
            {
                // Ages entries against the newest timestamp in microseconds. The subtraction is
                // unsigned, so a timestamp earlier than the oldest entry wraps to a huge value and
                // clears the whole trace.
                while (_regionTrace.Count > 0 && timestamp - _regionTrace.Peek().Timestamp > _maxAgeMicroseconds)
                {
                    _regionTrace.Dequeue();
                }
                // The new item is always kept, so the trace is never empty after Update.
                _regionTrace.Enqueue(new RegionSelectionItem(region, timestamp));
            }
        }

        /// <summary>
        /// Resets filtering engine.
        /// This will effectively clear the data trace being used by the filtering engine.
        /// </summary>
        public void Reset()
        {
            lock (_regionTraceLock)
            {
                _regionTrace.Clear();
            }
        }

        #endregion

        #region Private members

        private void AdjustTraceLengthToSlowness()
        {
            // Protect against out of range values;
            int protectedSlowness = _slowness < 0 ? 0 : _slowness > 100 ? 100 : _slowness;
            // Slowness 0 gives 60 ms and 100 gives 210 ms, converted to microseconds: slowness 50
            // gives 135000.
            _maxAgeMicroseconds = (UInt64)(1000.0 * (_minTraceLengthMs + ((double)protectedSlowness * 0.01) * (_maxTraceLengthMs - _minTraceLengthMs)));
        }

        private const int _minTraceLengthMs = 60;
        private const int _maxTraceLengthMs = 210;

        private UInt64 _maxAgeMicroseconds;

        private readonly Queue<RegionSelectionItem> _regionTrace = new Queue<RegionSelectionItem>();

        private readonly object _regionTraceLock = new object();

        private int _slowness = 30;

        #endregion
    }
}
