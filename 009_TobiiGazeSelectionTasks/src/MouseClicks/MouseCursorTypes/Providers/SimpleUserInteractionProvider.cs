using Tobii.GazeSelection.Tasks.MouseClicks.UserInteractionTypes.Providers;

namespace Tobii.GazeSelection.Tasks.MouseClicks.MouseCursorTypes.Providers {
    /// <summary>
    /// Always hands out the one interaction it was given.
    /// </summary>
    public class SimpleUserInteractionProvider : IUserInteractionProvider {
        public SimpleUserInteractionProvider(IUserInteraction userInteraction) {
            UserInteraction = userInteraction;
        }

        public IUserInteraction UserInteraction { get; private set; }
    }
}
