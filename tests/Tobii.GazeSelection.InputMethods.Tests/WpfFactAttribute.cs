namespace Tobii.GazeSelection.InputMethods.Tests
{
    using System;
    using Xunit;

    /// <summary>
    /// A fact that needs WPF's PresentationCore (the fixation trigger measures gaze angles with its
    /// Media3D types); where it is missing, as under Mono, the test is reported as skipped.
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("System.Windows.Media.Media3D.Point3D, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
            {
                Skip = "PresentationCore (WPF) is not available here.";
            }
        }
    }
}
