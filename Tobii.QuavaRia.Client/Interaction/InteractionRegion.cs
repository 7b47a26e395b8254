using System;
using System.Windows;

namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// What screen- and window-bound regions share: the settings the server reads through
    /// QueryPoint, and the focus and activation events the server's calls raise.
    /// </summary>
    public abstract class InteractionRegion : IInteractionRegion
    {
        object IInteractionRegion.RegionIdentifier
        {
            get { return Identifier; }
        }

        /// <summary>
        /// What identifies the region in Regions.Remove; each kind of region shows it typed as
        /// its RegionIdentifier.
        /// </summary>
        protected abstract object Identifier { get; }

        public abstract Rect? ScreenBounds { get; }

        public bool? Enabled { get; set; }
        public bool? AlwaysInteractive { get; set; }
        public bool? HideFeedbackIndicator { get; set; }
        public bool? CanActivate { get; set; }
        public TimeSpan? DwellTime { get; set; }

        public event EventHandler<RegionFocusEventArgs> FocusEnter;
        public event EventHandler<RegionFocusEventArgs> FocusLeave;
        public event EventHandler<ActivateEventArgs> Activate;

        public virtual void OnFocusEnter(IFeedbackApplicable fromRegion)
        {
            var handler = FocusEnter;
            if (handler != null)
            {
                handler(this, new RegionFocusEventArgs());
            }
        }

        public virtual void OnFocusLeave(IFeedbackApplicable toRegion)
        {
            var handler = FocusLeave;
            if (handler != null)
            {
                handler(this, new RegionFocusEventArgs());
            }
        }

        public virtual void OnActivate(ActivationSource source)
        {
            var handler = Activate;
            if (handler != null)
            {
                handler(this, new ActivateEventArgs());
            }
        }
    }
}
