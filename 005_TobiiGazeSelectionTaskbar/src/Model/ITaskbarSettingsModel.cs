using System;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Taskbar.ViewModels;

namespace Tobii.GazeSelection.Taskbar.Model
{
    /// <summary>
    /// The settings the taskbar's settings dialog edits, in the units the dialog shows.
    /// </summary>
    public interface ITaskbarSettingsModel
    {
        bool UseSwitch { get; set; }
        double Speed { get; set; }
        double Precision { get; set; }
        string KeyboardLanguageFilePath { get; set; }
        string KeyboardToPredictionLanguageMapping { get; set; }
        bool PlaySoundOnKeyPress { get; set; }
        bool UseWordPredictionWhenTyping { get; set; }
        double TypingSpeed { get; set; }
        bool MaximizeExpandableTasks { get; set; }
        KeyboardSize KeyboardSize { get; set; }

        event EventHandler<ActivationMethodEventArgs> ActivationMethodChanged;
    }
}
