using System;

namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    public class ScreenChangedEventArgs : EventArgs
    {
        public ScreenChangedEventArgs(IScreen screen)
        {
            Screen = screen;
        }

        public IScreen Screen { get; private set; }
    }
}
