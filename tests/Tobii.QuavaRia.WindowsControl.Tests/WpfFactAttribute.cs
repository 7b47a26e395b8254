namespace Tobii.QuavaRia.WindowsControl.Tests
{
    using System;
    using Xunit;

    /// <summary>
    /// A fact that needs WPF (Windows Control's state names its click button by PresentationCore's
    /// MouseButton); where WPF is missing, as under Mono, the test is reported as skipped.
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("System.Windows.Input.MouseButton, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
            {
                Skip = "WPF is not available here.";
            }
        }
    }
}
