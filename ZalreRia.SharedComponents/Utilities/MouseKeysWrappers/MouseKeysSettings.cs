namespace ZalreRia.SharedComponents.Utilities.MouseKeysWrappers
{
    /// <summary>
    /// Windows' Mouse Keys settings: whether the feature is available and on, whether the number
    /// keys move the pointer, and the pointer's top speed, the time to reach it and the Ctrl speed
    /// factor.
    /// </summary>
    public class MouseKeysSettings
    {
        public bool IsAvailable { get; set; }
        public bool IsMouseKeysOn { get; set; }
        public bool IsReplaceNumbers { get; set; }
        public int MaxSpeed { get; set; }
        public int TimeToMaxSpeed { get; set; }
        public int CtrlSpeed { get; set; }

        /// <summary>
        /// The other Mouse Keys flags as read, kept so that settings read and set back change nothing.
        /// </summary>
        internal uint OtherFlags { get; set; }
    }
}
