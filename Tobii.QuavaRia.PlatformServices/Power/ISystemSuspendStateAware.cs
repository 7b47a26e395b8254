namespace Tobii.QuavaRia.PlatformServices.Power
{
    /// <summary>
    /// A part told when the system suspends and resumes.
    /// </summary>
    public interface ISystemSuspendStateAware
    {
        void SystemSuspend();

        void SystemResume(ResumeInfo info);
    }
}
