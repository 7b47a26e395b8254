/*
 * Event arguments for a track box change, which carries no data, and for an XConfiguration change,
 * which carries a configuration.
 */
using System;

namespace Tobii.EyeTracking.IO
{
	public class TrackBoxChangedEventArgs : EventArgs
	{
	}
	public class XConfigurationChangedEventArgs : EventArgs
	{
		public XConfiguration Configuration
		{
			get;
			set;
		}

		public XConfigurationChangedEventArgs()
		{
		}

		public XConfigurationChangedEventArgs(XConfiguration configuration)
		{
			Configuration = configuration;
		}
	}
}
