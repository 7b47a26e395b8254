/*
 * Base for filters that sit between a coordinate provider and its consumers. The constructor
 * subscribes to the wrapped provider, and each subclass turns incoming samples into a new value
 * and assigns it to LastCoordinate. That assignment re-raises CoordinateChanged with the decorator
 * as sender. Enable and Disable pass straight through to the wrapped provider, so stacked
 * decorators switch on and off as one chain. Disposing detaches the handler and drops the wrapped
 * provider.
 */
using System;
using Tobii.GazeSelection.Common.Selection;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common.EyeTracking
{
	public abstract class CoordinateProviderDecorator : DisposableBase, ICoordinateProvider
	{

		#region events

		public event EventHandler<CoordinateChangedEventArgs> CoordinateChanged;

		#endregion

		#region properties

		public TimestampedCoordinate LastCoordinate
		{
			get { return _lastCoordinate; }
			// Assigning null stores it but raises no event, so consumers never receive a change
			// without a coordinate.
			protected set
			{
				_lastCoordinate = value;

				if (null != _lastCoordinate)
				{
					OnCoordinateChanged(_lastCoordinate.Coordinate, _lastCoordinate.Timestamp);
				}
			}
		}

		#endregion
		
		#region Constructors

		protected CoordinateProviderDecorator(ICoordinateProvider decoratedProvider)
		{
			_decoratedProvider = decoratedProvider;

			// Attach to coordinate changed event from the decorated coordinate provider
			_decoratedProvider.CoordinateChanged += CoordinateChangedHandler;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Does nothing once Dispose has cleared the wrapped provider.
		/// </summary>
		public void Enable()
		{
			if (_decoratedProvider != null)
			{
				_decoratedProvider.Enable();
			}
		}

		public void Disable()
		{
			if (_decoratedProvider != null)
			{
				_decoratedProvider.Disable();
			}
		}

		protected override void Dispose(bool disposeManaged)
		{
			if (!disposeManaged)
			{
				return;
			}

			// Detach coordinate changed event from the decorated coordinate provider
			_decoratedProvider.CoordinateChanged -= CoordinateChangedHandler;
			_decoratedProvider = null;
		}

		#endregion

		#region Event raisers

		private void OnCoordinateChanged(DiuPoint coordinate, DateTime timestamp)
		{
			var handler = CoordinateChanged;
			if (handler != null)
			{
				handler(this, new CoordinateChangedEventArgs(coordinate, timestamp));
			}
		}

		#endregion

		#region Abstract methods

		/// <summary>
		/// Runs for each sample from the wrapped provider; the subclasses shown publish their
		/// result by assigning LastCoordinate.
		/// </summary>
		protected abstract void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e);

		#endregion

		/// <summary>
		/// Set to null by Dispose.
		/// </summary>
		private ICoordinateProvider _decoratedProvider;
		private TimestampedCoordinate _lastCoordinate;
	}
}
