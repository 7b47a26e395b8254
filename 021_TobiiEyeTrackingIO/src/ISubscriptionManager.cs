/*
 * Registers a message-passer callback per integer channel and removes it by channel.
 */
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
	interface ISubscriptionManager
	{
		void Subscribe(int channel, MessagePasserWrapper.CallbackHandler handler);
        void Unsubscribe(int channel);
	}
}
