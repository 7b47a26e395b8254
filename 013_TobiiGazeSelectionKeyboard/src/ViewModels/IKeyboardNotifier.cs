/*
 * Contract for announcing, through an event, that the first keyboard page opened.
 */
using System;

namespace Tobii.GazeSelection.Keyboard.ViewModels
{
    public interface IKeyboardNotifier
    {
        event EventHandler<EventArgs> FirstPageOpened;
    }
}
