using System;

namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// Focus came to a region from another one, or left it for another one (null: none).
    /// </summary>
    public class RegionFocusEventArgs : EventArgs
    {
        public RegionFocusEventArgs(IFeedbackApplicable otherRegion)
        {
            OtherRegion = otherRegion;
        }

        public IFeedbackApplicable OtherRegion { get; private set; }
    }
}
