namespace Tobii.GazeSelection.Tasks.MouseClicks.UserInteractionTypes.Providers {
    /// <summary>
    /// Hands out the interaction a scroll override names.
    /// </summary>
    public interface IUserInteractionProvider {
        IUserInteraction UserInteraction { get; }
    }
}
