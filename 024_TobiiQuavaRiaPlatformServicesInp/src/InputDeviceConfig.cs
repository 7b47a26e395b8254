using System;
using System.Collections.Generic;

namespace Tobii.QuavaRia.PlatformServices.Input
{
    using System.Threading;

    /// <summary>
    /// Provides input device configuration options
    /// </summary>
    public sealed class InputDeviceConfig
    {
        /// <summary>
        /// Contains device information
        /// </summary>
        private readonly InputDeviceInfo _deviceInfo;

        /// <summary>
        /// Contains AI supported data.
        /// </summary>
        private readonly List<InputClickInfo> _supportedInputs;

        /// <summary>
        /// Thread locking mechanism of the supported input list.
        /// </summary>
        private readonly ReaderWriterLock _inputLock;

        /// <summary>
        /// Thread locking mechanism of the options.
        /// </summary>
        private readonly ReaderWriterLock _optionsLock;

        /// <summary>
        /// Mask list of options
        /// </summary>
        private InputDeviceFilterOptions _filterOptions;

        /// <summary>
        /// Value of the repeat timer in milliseconds
        /// </summary>
        private long _clickRepeatDurationMs = 3000;

        /// <summary>
        /// Value of the press timer in milliseconds
        /// </summary>
        private long _clickPressDurationMs = 3000;

        /// <summary>
        /// Instantiates a new instance of the <see cref="InputDeviceConfig"/> class.
        /// </summary>
        /// <param name="deviceInfo">Device info for this config.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the device info is null.</exception>
        public InputDeviceConfig(InputDeviceInfo deviceInfo)
        {
            if (deviceInfo == null)
            {
                throw new ArgumentNullException("deviceInfo");                
            }

            this._deviceInfo = deviceInfo;
            this._supportedInputs = new List<InputClickInfo>();
            this._inputLock = new ReaderWriterLock();
            this._optionsLock = new ReaderWriterLock();
        }

        /// <summary>
        /// Add a supported input info.
        /// </summary>
        /// <param name="value">Contains key code and modifiers describing this info</param>
        public void AddSupportedInput(InputClickInfo value)
        {
            try
            {
                this._inputLock.AcquireWriterLock(-1);
                if (!this._supportedInputs.Contains(value))
                {
                    this._supportedInputs.Add(value);
                }
            }
            finally
            {
                this._inputLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Removes an input info from the list of supported inputs.
        /// </summary>
        /// <param name="value">The value to remove</param>
        public void RemoveSupportedInput(InputClickInfo value)
        {
            try
            {
                this._inputLock.AcquireWriterLock(-1);
                if (this._supportedInputs.Contains(value))
                {
                    this._supportedInputs.Remove(value);
                }
            }
            finally
            {
                this._inputLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Gets a supported input based on a key code and modifiers.
        /// </summary>
        /// <param name="keyCode">Key code to match against</param>
        /// <param name="modifier">Modifier to match against</param>
        /// <returns>The input if found. Null if not.</returns>
        internal InputClickInfo? SupportedInputClickInfoFrom(int keyCode, int modifier)
        {
            int index;
            try
            {
                this._inputLock.AcquireReaderLock(-1);
                index = this._supportedInputs.FindIndex(info => info.KeyCode == keyCode && info.Modifiers == modifier);
                return index != -1 ? (InputClickInfo?)this._supportedInputs[index] : null;
            }
            finally
            {
                this._inputLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Gets a supported input info from a key code.
        /// </summary>
        /// <param name="keyCode">Key code to match against</param>
        /// <returns>The input if found. Null if not.</returns>
        public InputClickInfo? SupportedInputClickInfoFrom(int keyCode)
        {
            int index;
            try
            {
                this._inputLock.AcquireReaderLock(-1);
                index = this._supportedInputs.FindIndex(info => info.KeyCode == keyCode);
                return index != -1 ? (InputClickInfo?)this._supportedInputs[index] : null;
            }
            finally
            {
                this._inputLock.ReleaseReaderLock();
            }
        }
        
        /// <summary>
        /// gets or sets the mask list of options
        /// </summary>
        public InputDeviceFilterOptions FilterOptions
        {
            get
            {
                try
                {
                    this._optionsLock.AcquireReaderLock(-1);
                    return this._filterOptions;
                }
                finally
                {
                    this._optionsLock.ReleaseReaderLock();
                }
            }

            set
            {
                try
                {
                    this._optionsLock.AcquireWriterLock(-1);
                    this._filterOptions = value;
                }
                finally
                {
                    this._optionsLock.ReleaseWriterLock();
                }
            }
        }
        
        /// <summary>
        /// gets or sets the value of the repeat timer in milliseconds.
        /// </summary>
        public long ClickRepeatDurationMs
        {
            get
            {
                return this._clickRepeatDurationMs;
            }

            set
            {
                this._clickRepeatDurationMs = value;
            }
        }

        /// <summary>
        /// gets or sets the value of the press timer in milliseconds.
        /// </summary>
        public long ClickPressDurationMs
        {
            get
            {
                return this._clickPressDurationMs;
            }

            set
            {
                this._clickPressDurationMs = value;
            }
        }
    }
}
