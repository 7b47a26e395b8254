/*
 * Contract for showing and hiding a keyboard, with matching request events. ShowKeyboard takes an
 * optional dock side and a flag for closing on an Enter click.
 */
namespace Tobii.QuavaRia.Server.Keyboard
{
    using System;

    using Tobii.QuavaRia.Common.Data;

    /// <summary>
    /// Provides lifecycle services for keyboards
    /// </summary>
    public interface IKeyboardManager
    {
        event EventHandler<ShowKeyboardRequestedArgs> ShowKeyboardRequested;
        event EventHandler HideKeyboardRequested;
        void ShowKeyboard(WindowsControlKeyboardDockSide? dock, bool closeOnEnterClick);
        void HideKeyboard();
    }
}
