namespace Tobii.QuavaRia.Server.Registry
{
    using System;

    /// <summary>
    /// Specifies a change to watch for when monitoring a Windows registry key
    /// </summary>
    [Flags]
    public enum RegistryKeyChangeType : uint
    {
        /// <summary>
        /// Notify the caller if a subkey is added or deleted.
        /// </summary>
        AddOrDelete = (1 << 0),

        /// <summary>
        /// Notify the caller of changes to the attributes of the key, 
        /// such as the security descriptor information.
        /// </summary>
        Attributes = (1 << 1),

        /// <summary>
        /// Notify the caller of changes to a value of the key.
        /// </summary>
        Value = (1 << 2),

        /// <summary>
        /// Notify the caller of changes to the security descriptor of the key.
        /// </summary>
        Security = (1 << 3),
    }
}
