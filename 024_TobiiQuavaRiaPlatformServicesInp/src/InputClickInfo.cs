using System;

namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// Describes a key or button, with its modifiers, that an input device reports clicks for.
    /// </summary>
    /// <remarks>
    /// Two infos are the same input when key code and modifiers match; whether the click is consumed
    /// is how the input is handled, not which input it is.
    /// </remarks>
    public struct InputClickInfo : IEquatable<InputClickInfo>
    {
        /// <summary>
        /// Gets or sets the key code of the key or button.
        /// </summary>
        public int KeyCode { get; set; }

        /// <summary>
        /// Gets or sets the modifiers that must be active.
        /// </summary>
        public int Modifiers { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the click is kept from other applications.
        /// </summary>
        public bool TryConsumeClick { get; set; }

        public bool Equals(InputClickInfo other)
        {
            return this.KeyCode == other.KeyCode && this.Modifiers == other.Modifiers;
        }

        public override bool Equals(object obj)
        {
            return obj is InputClickInfo && this.Equals((InputClickInfo)obj);
        }

        public override int GetHashCode()
        {
            return (this.KeyCode * 397) ^ this.Modifiers;
        }
    }
}
