namespace Tobii.EyeTracking.IO
{
    using System;
    using Glue;

    /// <summary>
    /// Provides information about an eye tracker
    /// </summary>
    public class EyeTrackerInfo : IEquatable<EyeTrackerInfo>
    {
        private readonly DeviceInfoWrapper _deviceInfo;

        internal EyeTrackerInfo(DeviceInfoWrapper deviceInfo)
        {
            _deviceInfo = deviceInfo;
        }

        /// <summary>
        /// Gets the serial number of the eye tracker (also an internal id).
        /// This is a unique string for each eye tracker.
        /// </summary>
        public string ProductId
        {
            get { return _deviceInfo.ProductId; }
        }

        /// <summary>
        /// Gets the given name of the eye tracker.
        /// This corresponds to the 'given name' property in device.config
        /// </summary>
        public string GivenName
        {
            // The string keys here and below are device.config property names and must match them
            // exactly.
            get { return _deviceInfo["given-name"]; }
        }

        /// <summary>
        /// Gets the model of the eye tracker. (ex: 1750-103 for 'T120')
        /// This corresponds to the 'model' property in device.config.
        /// </summary>
        public string Model
        {
            get { return _deviceInfo["model"]; }
        }

        /// <summary>
        /// Gets the generation of the eye tracker.
        /// This corresponds to the 'generation' property in device.config.
        /// </summary>
        public string Generation
        {
            get { return _deviceInfo["generation"]; }
        }

        /// <summary>
        /// Gets the version of the firmware of the eye tracker.
        /// This corresponds to the 'firmware-version' property in device.config.
        /// </summary>
        public string Version
        {
            get { return _deviceInfo["firmware-version"]; }
        }

        /// <summary>
        /// Gets the status of the eye tracker. This could for instance be "Ok" if the eye tracker is fully functional,
        /// or "Upgrade needed" (if the firmware version is below the minimum required version of this SDK).
        /// </summary>
        public string Status
        {
            get { return _deviceInfo["status"]; }
        }

        /// <summary>
        /// Gets the factory info associated with this eye tracker.
        /// This information is only present in the engine when the tracker is running in factory mode.
        /// </summary>
        public IEyeTrackerFactoryInfo Factory
        {
            // A new wrapper is built on every access, so successive reads return distinct objects
            // over the same factory info.
            get { return new EyeTrackerFactoryInfo(_deviceInfo.FactoryInfo); }
        }

        internal DeviceInfoWrapper InternalDeviceInfo
        {
            get
            {
                return _deviceInfo;
            }
        }

        internal FactoryInfoWrapper InternalFactoryInfo
        {
            get
            {
                return _deviceInfo.FactoryInfo;
            }
        }

        /// <summary>
        /// Identity is the ProductId alone, so instances wrapping different device info objects are
        /// equal when their ids match. Two null ids are also equal.
        /// </summary>
        public bool Equals(EyeTrackerInfo other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return Equals(other.ProductId, this.ProductId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Exact type match, so an instance of a derived type never equals a plain
            // EyeTrackerInfo, even with the same ProductId.
            if (obj.GetType() != typeof (EyeTrackerInfo))
            {
                return false;
            }
            return Equals((EyeTrackerInfo) obj);
        }

        /// <summary>
        /// Hashes only the ProductId to stay consistent with Equals; a null id hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.ProductId == null)
                return 0;
            return this.ProductId.GetHashCode();
        }

        /// <summary>
        /// object.Equals handles nulls first: two null references are equal, and one null is
        /// unequal before Equals(object) runs.
        /// </summary>
        public static bool operator ==(EyeTrackerInfo left, EyeTrackerInfo right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(EyeTrackerInfo left, EyeTrackerInfo right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            // Never returns null; a missing id yields an empty string.
            return this.ProductId ?? string.Empty;
        }
    }
}
