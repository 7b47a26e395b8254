namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Defines keyboard keys responsible for editing.
    /// </summary>
    public sealed class EditingKey : KeyBase
    {
        static EditingKey()
        {
            // Values are hardware scan codes. Insert and Delete carry 0xE0 in the high byte (57426
            // = 0xE052), which makes SendKey set the extended-key flag.
            Enter = new EditingKey(28);
            Backspace = new EditingKey(14);
            Insert = new EditingKey(57426);
            Delete = new EditingKey(57427);
        }

        /// <summary>
        /// Private so that only the static instances above exist; HasSameScanCode compares these
        /// values.
        /// </summary>
        private EditingKey(uint scanCode)
            : base(scanCode)
        {
        }
        
        /// <summary>
        /// Gets a representative for Enter key that can create and emulate output.
        /// </summary>
        public static EditingKey Enter { get; private set; }

        /// <summary>
        /// Gets a representative for Backspace key that can create and emulate output.
        /// </summary>
        public static EditingKey Backspace { get; private set; }

        /// <summary>
        /// Gets a representative for Insert key that can create and emulate output.
        /// </summary>
        public static EditingKey Insert { get; private set; }

        /// <summary>
        /// Gets a representative for Delete key that can create and emulate output.
        /// </summary>
        public static EditingKey Delete { get; private set; }
    }
}
