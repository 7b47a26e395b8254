using System.Text;

namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Class that contains information required to emulate key press or release events.
    /// </summary>
    public class KeyPress
    {
        /// <summary>
        /// A combined press: Down and Up are both true.
        /// </summary>
        internal KeyPress(uint scanCode) : this(scanCode, 0)
        {
        }

        internal KeyPress(uint scanCode, uint unicode)
        {
            ScanCode = scanCode;
            Unicode = unicode;
            Down = true;
            Up = true;
        }

        internal KeyPress(uint scanCode, bool down) : this(scanCode, 0, down)
        {
        }

        /// <summary>
        /// A one-way event: only one of Down or Up is set.
        /// </summary>
        internal KeyPress(uint scanCode, uint unicode, bool down)
        {
            ScanCode = scanCode;
            Unicode = unicode;
            if (down)
                Down = true;
            else
                Up = true;
        }

        /// <summary>
        /// Gets a value indicating whether the key is pressed
        /// </summary>
        public bool Down { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the key is released
        /// </summary>
        public bool Up { get; private set; }

        /// <summary>
        /// Gets the key's scan code
        /// </summary>
        public int ScanCodeInt
        {
            // Public view of the internal uint; values above int.MaxValue such as 0xE02AE037 come
            // out negative.
            get { return (int)ScanCode; }
        }

        internal uint ScanCode { get; private set; }

        internal uint Unicode { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as KeyPress;
            if (other == null)
            {
                return false;
            }

            if (other.ScanCode != ScanCode)
            {
                return false;
            }

            if (other.Unicode != Unicode)
            {
                return false;
            }

            if (other.Down != Down)
            {
                return false;
            }

            if (other.Up != Up)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Hashes the same fields Equals compares, through the string form, so equal presses
            // produce equal hashes.
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            // Example: a combined press of scan code 30 gives "Down Up 30 0".
            var str = new StringBuilder();
            if (Down)
            {
                str.Append("Down");
                str.Append(" ");
            }
            if (Up)
            {
                str.Append("Up");
                str.Append(" ");
            }
            str.Append(ScanCode);
            str.Append(" ");
            str.Append(Unicode);
            return str.ToString();
        }
    }
}
