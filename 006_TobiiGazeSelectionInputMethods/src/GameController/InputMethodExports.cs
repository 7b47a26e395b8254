using System.ComponentModel.Composition;
using Tobii.GazeSelection.InputMethods.GameController.Switch;

using ZalreRia.SharedComponents.IO.Usb;

namespace Tobii.GazeSelection.InputMethods.GameController
{
    /// <summary>
    /// Container for exporting the selected input method at any given state in time.
    /// </summary>
    public class InputMethodExports
    {
        [ImportingConstructor]
        public InputMethodExports()
        {
            // Each InputMethodExports builds its own InputManager; importers of the "SwitchInput"
            // contract receive this property's value.
            SwitchInput = new SwitchInput(new InputManager());
        }

        [Export("SwitchInput")]
        public SwitchInput SwitchInput { get; private set; }
    }
}
