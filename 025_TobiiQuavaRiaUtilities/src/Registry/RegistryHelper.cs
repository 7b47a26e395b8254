namespace Tobii.QuavaRia.Utilities.Registry
{
    using System;
    using System.IO;
    using System.Security;
    using Microsoft.Win32;

    /// <summary>
    ///     Provides simplified access to the windows registry. The class handles null values from the
    ///     registry, the values that is returned from the registry is always strings.If the specified
    ///     registry key does not exist the methods returns null.
    /// </summary>
    public sealed class RegistryHelper : IDisposable
    {
        /// <summary>
        ///     state of sub keys.
        /// </summary>
        private enum KeyState
        {
            NotOpened,
            ReadOnly,
            ReadWrite
        }
        
        private RegistryKey _baseKey;
        private readonly string _subKey;
        private RegistryKey _key;
        private KeyState _keyState;

        /// <summary>
        ///     Initializes a new instance of the <see cref="RegistryHelper"/> class.
        /// </summary>
        /// <param name="baseKey">
        ///     The base key.
        /// </param>
        /// <param name="subKey">
        ///     The sub key.
        /// </param>
        private RegistryHelper(RegistryKey baseKey, string subKey)
        {
            _baseKey = baseKey;
            _subKey = subKey;
        }
        
        /// <summary>
        ///     Releases resources.
        /// </summary>
        /// <param name="disposing">
        ///     True if object is being disposed.
        /// </param>
        private void Dispose(bool disposing)
        {
            if ((_key != null) && disposing)
            {
                _key.Close();
            }

            _key = null;
            _baseKey = null;
        }
        
        /// <summary>
        ///     Releases all resources used by this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Creates a registry helper for a subkey of CurrentUser.
        /// </summary>
        /// <param name="subkey">
        ///     The subkey.
        /// </param>
        /// <returns>
        ///     A RegistryHelper instance of the specified subkey.
        /// </returns>
        public static RegistryHelper OpenSubkeyOfCurrentUser(string subkey)
        {
            return new RegistryHelper(Registry.CurrentUser, subkey);
        }
        
        /// <summary>
        ///     Creates a registry helper for a subkey of LocalMachine.
        /// </summary>
        /// <param name="subkey">
        ///     The subkey.
        /// </param>
        /// <returns>
        ///     A RegistryHelper instance of the specified subkey.
        /// </returns>
        public static RegistryHelper OpenSubkeyOfLocalMachine(string subkey)
        {
            return new RegistryHelper(Registry.LocalMachine, subkey);
        }

        /// <summary>
        ///     Creates a RegistryHelper object for a specified sub key.
        /// </summary>
        /// <param name="keyName">
        ///     The key name.
        /// </param>
        /// <returns>
        ///     A RegistryHelper instance of the specific key.
        /// </returns>
        public RegistryHelper GetKey(string keyName)
        {
            return new RegistryHelper(this._baseKey, string.Format("{0}\\{1}", this._subKey, keyName));
        }

        /// <summary>
        ///     Gets the specified value from the registry.
        /// </summary>
        /// <param name="keyName">
        ///     The key name.
        /// </param>
        /// <returns>
        ///     The value if it is found, otherwise Null.
        /// </returns>
        /// <exception cref="RegistryException">
        ///     Registry exception.
        /// </exception>
        public string GetValue(string keyName)
        {
            RegistryKey subkey = GetSubKey(false);
            if (subkey != null)
            {
                try
                {
                    return subkey.GetValue(keyName) as string;
                }
                catch (SecurityException exception)
                {
                    throw new RegistryException("Cannot retreive registry value.", exception);
                }
                catch (IOException exception)
                {
                    throw new RegistryException("Cannot retreive registry value.", exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    throw new RegistryException("Cannot retreive registry value.", exception);
                }
            }

            return null;
        }
        
        /// <summary>
        ///     Sets a registry value for specified key name.
        /// </summary>
        /// <param name="keyName">
        ///     The name of the key.
        /// </param>
        /// <param name="value">
        ///     The string to set.
        /// </param>
        /// <returns>
        ///     True if the value was set.
        /// </returns>
        /// <exception cref="RegistryException">
        ///     Registry exception.
        /// </exception>
        public bool SetValue(string keyName, string value)
        {
            RegistryKey subkey = GetSubKey(true);
            if (subkey != null)
            {
                try
                {
                    subkey.SetValue(keyName, value, RegistryValueKind.String);
                    return true;
                }
                catch (SecurityException exception)
                {
                    throw new RegistryException("Cannot set registry value.", exception);
                }
                catch (IOException exception)
                {
                    throw new RegistryException("Cannot set registry value.", exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    throw new RegistryException("Cannot set registry value.", exception);
                }
            }

            return false;
        }
        
        /// <summary>
        ///     Deletes the specified value from this key.
        /// </summary>
        /// <param name="keyName">
        ///     The name of the key to delete.
        /// </param>
        /// <exception cref="RegistryException">
        ///     Registry exception.
        /// </exception>
        public void DeleteValue(string keyName)
        {
            RegistryKey subkey = GetSubKey(true);
            if (subkey != null)
            {
                try
                {
                    subkey.DeleteValue(keyName);
                }
                catch (InvalidOperationException exception)
                {
                    throw new RegistryException("Cannot delete registry key.", exception);
                }
                catch (SecurityException exception)
                {
                    throw new RegistryException("Cannot delete registry key.", exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    throw new RegistryException("Cannot delete registry key.", exception);
                }
            }
        }

        /// <summary>
        ///     Gets a reference to the subkey.
        /// </summary>
        /// <param name="writable">
        ///     True if the key should be opened with write permissions.
        /// </param>
        /// <returns>
        ///     The key if it could be opened, otherwise null.
        /// </returns>
        /// <exception cref="RegistryException">
        ///     Registry exception.
        /// </exception>
        private RegistryKey GetSubKey(bool writable)
        {
            if (writable && (_keyState == KeyState.ReadOnly))
            {
                if (_key != null)
                {
                    _key.Close();
                    _key = null;
                }

                _keyState = KeyState.NotOpened;
            }

            if (_keyState == KeyState.NotOpened)
            {
                try
                {
                    this._key = this._baseKey.OpenSubKey(this._subKey, writable);
                    this._keyState = writable ? KeyState.ReadWrite : KeyState.ReadOnly;
                }
                catch (ArgumentException exception)
                {
                    throw new RegistryException("Cannot open registry key.", exception);
                }
                catch (SecurityException exception)
                {
                    throw new RegistryException("Cannot open registry key.", exception);
                }
            }
            
            return this._key;
        }
    }
}
