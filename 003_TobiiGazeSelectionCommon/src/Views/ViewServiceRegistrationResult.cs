namespace Tobii.GazeSelection.Common.Views
{
    /// <summary>
    /// The result of registering the factory.
    /// </summary>
    public enum ViewServiceRegistrationResult
    {
        /// <summary>
        /// The view factory was successfully registered with the view service.
        /// </summary>
        Success,

        /// <summary>
        /// The view factory could not be registered because a factory was already registered for the given view model.
        /// </summary>
        DuplicateRegistration
    }
}
