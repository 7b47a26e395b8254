using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Filters;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking
{
    /// <summary>
    /// Filter chain whose element at index 0 is the set itself. The set feeds incoming gaze data to
    /// the first gaze filter and re-emits the final coordinates in screen pixels.
    /// </summary>
    public class EyeTrackingFilterSet : IInteractionFilter, IGazeDataProvider, ICoordinateProvider
    {

        /// <summary>
        /// Holds the filter set.
        /// </summary>
        readonly List<IInteractionFilter> _filters = new List<IInteractionFilter>();
        /// <summary>
        /// Tells the index of the current coordinate provider filter in the filters list. 
        /// Used temporarily during set construction to be able to patch coordinateProvider references correctly.
        /// </summary>
        int _currentCoordinateProvider;
        /// <summary>
        /// Tells the index of the current gazedata provider filter in the filters list. 
        /// Used temporarily during set construction to be able to patch coordinateProvider references correctly.
        /// </summary>
        int _currentGazaDataProvider;
        /// <summary>
        /// The FilterContext object holds configurable parameters applicable to any filters.
        /// </summary>
        readonly IFilterContext _filterContext;

        /// <summary>
        /// Finalization flag. No more filters may be added to a sealed filter set, and it may be used.
        /// </summary>
        bool _sealed = false;

        bool _isEnabled = true;

        public EyeTrackingFilterSet(IFilterContext filterContext)
        {
            _filterContext = filterContext;
            // Because the set sits at index 0 as the first gaze provider, the coordinate provider
            // index stays 0 until a filter that produces coordinates is added.
            _filters.Add(this);
        }

        public bool ProvidesCoordinates
        {
            // An index of 0 means the set itself, so only an index above 0 means a filter supplies
            // coordinates.
            get { return _currentCoordinateProvider > 0; }
        }

        public ReadOnlyCollection<IInteractionFilter> Filters
        {
            get
            {
                return _filters.AsReadOnly();
            }
        }

        public bool IsSealed
        {
            get { return _sealed; }
        }

        public IFilterContext FilterContext
        {
            get
            {
                return _filterContext;
            }
        }

        /// <summary>
        /// Adds a new filter to the set.
        /// </summary>
        /// <param name="filter">An instance of the filter. Must not be shared.</param>
        /// <returns>Index of the added filter in case someone wants to query for it later.</returns>
        /// <remarks>
        /// A filter that connects to something (e.g. IGazeDataProvider, or ICoordinateProvider) may
        /// subscribe the the previous filter that was previously added to the set.
        /// Anything except GazeOutput (e.g. WindowsControl) may not be the last item added to the set.
        /// Any filter may only be added once to a set.
        /// </remarks>
        public int AddFilter(IInteractionFilter filter)
        {
            if (IsSealed)
            {
                throw new InvalidOperationException("Sealed already.");
            }

            bool connectionMade = false;

            // A gaze filter always connects, at the very least to the set at index 0.
            if (filter is IGazeDataFilter)
            {
                // Automatically connect to previous filter.
                ((IGazeDataFilter)filter).GazeDataProvider = (IGazeDataProvider)_filters[_currentGazaDataProvider];
                connectionMade = true;
            }

            // A coordinate filter can connect only after some filter that produces coordinates has
            // been added.
            if (filter is ICoordinateFilter && _currentCoordinateProvider > 0)
            {
                // Automatically connect to previous filter.
                ((ICoordinateFilter)filter).CoordinateProvider = (ICoordinateProvider)_filters[_currentCoordinateProvider];
                connectionMade = true;
            }

            // A filter that has nothing to attach to is rejected, so the first filter must consume
            // gaze data.
            if (!connectionMade)
            {
                throw new ArgumentException("Filter does not connect to anything.");
            }

            // Keep index of added filter for later reference.
            int filterIndex = _filters.Count;
            _filters.Add(filter);

            // A filter that is both a consumer and a provider becomes the source for the next
            // filter added.
            if (filter is IGazeDataProvider)
            {
                _currentGazaDataProvider = filterIndex;
            }
            if (filter is ICoordinateProvider)
            {
                _currentCoordinateProvider = filterIndex;
            }

            return filterIndex;
        }

        /// <summary>
        /// Finalizes the construction of the filter set.
        /// </summary>
        /// <remarks>
        /// When the filter set is sealed, events get subscribed and the filter set may be used.
        /// Calling Seal more than once does nothing.
        /// </remarks>
        public void Seal()
        {
            if (IsSealed)
            {
                return;
            }

            // Only the last coordinate provider is subscribed, so only the end of the chain
            // reaches listeners.
            if (_currentCoordinateProvider > 0)
            {
                ((ICoordinateProvider)_filters[_currentCoordinateProvider]).Coordinate += ResendCoordinate;
            }

            _sealed = true;
            IsEnabled = true;
        }

        void ResendCoordinate(object sender, CoordinateEventArgs e)
        {
            if (IsEnabled)
            {
                // Filters work in normalized coordinates, and the conversion to pixels happens
                // only here, on output.
                var point = new TimestampedPoint(_filterContext.NormalizedToScreen(e.CoordinateItem.Point), e.CoordinateItem.Timestamp);
                if (Coordinate != null)
                {
                    Coordinate(sender, new CoordinateEventArgs(point));
                }
            }
        }

        void InputGazeData(object sender, GazeDataEventArgs e)
        {
            if (IsEnabled)
            {
                if (GazeDataReceived != null)
                {
                    GazeDataReceived(sender, e);
                }
            }
        }

        #region IInteractionFilter Members

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
            }
        }

        #endregion

        #region ICoordinateProvider Members

        public event EventHandler<CoordinateEventArgs> Coordinate;

        #endregion

        #region IGazeDataProvider Members

        public event EventHandler<GazeDataEventArgs> GazeDataReceived;

        #endregion

        #region IGazeDataConsumer Members

        public void OnNewGazeData(object sender, GazeDataEventArgs e)
        {
            InputGazeData(this, e);
        }

        #endregion
    }

    public static class EyeTrackingFilterSetFactory
    {
        /// <summary>
        /// Builds and seals a preset chain; the order matters because each filter attaches to the
        /// previous provider.
        /// </summary>
        public static EyeTrackingFilterSet Create(string type, IFilterContext filterContext)
        {
            if (String.IsNullOrEmpty(type))
            {
                // An empty string is rejected with the same exception as null.
                throw new ArgumentNullException("type");
            }
            if (filterContext == null)
            {
                throw new ArgumentNullException("filterContext");
            }

            EyeTrackingFilterSet set = new EyeTrackingFilterSet(filterContext);
            switch (type)
            {
                case "WindowsControl":
                    set.AddFilter(new FilterGToGBadGazeDataRemover());
                    set.AddFilter(new FilterGToCRawConverter());
                    set.AddFilter(new FilterCToCKalman(set));
                    set.AddFilter(new FilterCToCVelocitySmoother(set));
                    set.AddFilter(new FilterCToCAdjustableSmoother(set));
                    break;
                case "GazeInteraction":
                    set.AddFilter(new FilterGToGBadGazeDataRemover());
                    set.AddFilter(new FilterGToCRawConverter());
                    set.AddFilter(new FilterCToCKalman(set));
                    break;
                case "BlinkDetection":
                    set.AddFilter(new FilterGToGBBlinkDetector());
                    break;
                case "BadGazeDataRemovalOnly":
                    //Only return marked gaze data, but no filtering.
                    set.AddFilter(new FilterGToGBadGazeDataRemover());
                    break;
                default:
                    throw new ArgumentException(string.Format("Unknown filter set type '{0}'.", type), "type");
            }
            set.Seal();
            return set;
        }
    }
}
