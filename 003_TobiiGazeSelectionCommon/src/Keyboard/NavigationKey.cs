namespace Tobii.GazeSelection.Common.Keyboard
{
    public sealed class NavigationKey : KeyBase
    {
        static NavigationKey()
        {
            // Only Tab is a plain scan code; the others carry 0xE0 and are sent as extended keys.
            Tab = new NavigationKey(0x0F);
            Home = new NavigationKey(0xE047);
            End = new NavigationKey(0xE04F);
            PageUp = new NavigationKey(0xE049);
            PageDown = new NavigationKey(0xE051);
            Up = new NavigationKey(0xE048);
            Left = new NavigationKey(0xE04B);
            Right = new NavigationKey(0xE04D);
            Down = new NavigationKey(0xE050);
        }

        private NavigationKey(uint scanCode)
            : base(scanCode)
        {
        }

        public static NavigationKey Tab { get; private set; }

        public static NavigationKey Home { get; private set; }

        public static NavigationKey End { get; private set; }

        public static NavigationKey PageUp { get; private set; }

        public static NavigationKey PageDown { get; private set; }

        public static NavigationKey Up { get; private set; }

        public static NavigationKey Left { get; private set; }

        public static NavigationKey Right { get; private set; }

        public static NavigationKey Down { get; private set; }
    }
}
