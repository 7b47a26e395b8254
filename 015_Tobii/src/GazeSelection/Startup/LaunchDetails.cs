namespace Tobii.GazeSelection.Startup
{
    using System;
    using System.Collections.Generic;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.InputArgument;

    /// <summary>
    /// The keyboard and taskbar options of a start or of a forwarded start, read from its
    /// arguments. Options are matched case-insensitively; the dock side is the argument after its
    /// option ("top" or "bottom").
    /// </summary>
    public class LaunchDetails : InputArgumentsParser
    {
        private static readonly string[] ShowKeyboardOptions = { "-k", "-keyboard" };
        private static readonly string[] HideKeyboardOptions = { "-hk", "-hidekeyboard" };
        private static readonly string[] KeyboardDockSideOptions = { "-kd", "-keyboarddock" };
        private static readonly string[] CloseKeyboardOnEnterOptions = { "-ke", "-closekeyboardonenter" };
        private static readonly string[] DoNotShowTaskbarOptions = { "-nt", "-notaskbar" };

        public bool ShowKeyboard { get; private set; }
        public bool HideKeyboard { get; private set; }
        public KeyboardDockSide KeyboardDockSide { get; private set; }
        public bool CloseKeyboardOnEnterClick { get; private set; }
        public bool DoNotShowTaskbar { get; private set; }

        public static LaunchDetails Parse(IEnumerable<string> args)
        {
            KeyboardDockSide dockSide;
            if (!Enum.TryParse(GetArgumentValue(args, KeyboardDockSideOptions), true, out dockSide))
            {
                dockSide = KeyboardDockSide.None;
            }

            return new LaunchDetails
            {
                ShowKeyboard = ArgumentsContain(args, ShowKeyboardOptions),
                HideKeyboard = ArgumentsContain(args, HideKeyboardOptions),
                KeyboardDockSide = dockSide,
                CloseKeyboardOnEnterClick = ArgumentsContain(args, CloseKeyboardOnEnterOptions),
                DoNotShowTaskbar = ArgumentsContain(args, DoNotShowTaskbarOptions)
            };
        }
    }
}
