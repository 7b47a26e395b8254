namespace Tobii.GazeSelection.InputMethods.Tests
{
    using System;
    using Xunit;

    /// <summary>
    /// A fact that needs WPF (the fixation trigger measures gaze angles with PresentationCore's
    /// Media3D types; the eye tracking engine contract names a PresentationFramework window);
    /// where it is missing, as under Mono, the test is reported as skipped.
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("System.Windows.Window, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
            {
                Skip = "WPF is not available here.";
            }
        }
    }
}
