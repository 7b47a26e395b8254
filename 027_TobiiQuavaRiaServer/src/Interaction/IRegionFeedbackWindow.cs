/*
 * Contract for a window that shows focus or activation feedback for a client interaction object,
 * hides it, and displays dwell progress as a remaining fraction.
 */
namespace Tobii.QuavaRia.Server.Interaction
{
    using System;

    using Tobii.QuavaRia.Common.Settings;

    public interface IRegionFeedbackWindow : IDisposable
    {
        FeedbackSettings FeedbackSettings { get; set; }

        void ShowFeedback(ClientInteractionObject interactionObject, FeedbackState state);

        /// <summary>
        /// Hides both activation and focus feedback.
        /// </summary>
        void HideFeedback();
        
        void HideActivation();

        void SetDwellProgress(double remainingFraction, ClientInteractionObject dwellObject);
    }
}
