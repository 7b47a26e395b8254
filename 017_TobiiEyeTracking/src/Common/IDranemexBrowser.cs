using System;

namespace Tobii.EyeTracking.Common
{
	/// <summary>
	/// Finds eye tracker services on the network and reports them through events; events fire only
	/// between Start and Stop.
	/// </summary>
	public interface IDranemexBrowser : IDisposable
	{
		/// <summary>
		/// Starts browsing for services.
		/// </summary>
		void Start();

		/// <summary>
		/// Stops browsing for services
		/// </summary>
		void Stop();

		/// <summary>
		/// Whether browsing for services is available or not,
		/// </summary>
		bool IsBrowsingAvailable { get; }

		/// <summary>
		/// Invoked when a service is found
		/// </summary>
		event EventHandler<DranemexBrowserEventArgs> ServiceAdded;

		/// <summary>
		/// Invoked when a service is removed (no longer available)
		/// </summary>
		event EventHandler<DranemexBrowserEventArgs> ServiceRemoved;

		/// <summary>
		/// Invoked when a service is updated (e.g. host name changed)
		/// </summary>
		event EventHandler<DranemexBrowserEventArgs> ServiceUpdated;
	}
}
