/*
 * Base class for a server-side object that a client application has described to the server,
 * holding that object's latest ClientObjectData snapshot and its owner. Interaction properties
 * resolve in layers: the object's own value first, then the owner's EffectiveInteractionSettings
 * for Enabled, DwellTime and HideFeedbackIndicator, or the built-in constants for CanActivate,
 * ModallyExclusive and AlwaysInteractive. Every setter throws, so UpdateObjectData is the only way
 * to change the data, the bounding rectangle it carries, and the timestamp.
 */
using System;
using System.Windows;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Logging;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Server.Interaction
{
    public abstract class ClientInteractionObject : IInteractionProperties
    {
        /// <summary>
        /// Replaced as a whole on each update, never merged, so a value left out of the new data
        /// falls back to the defaults again.
        /// </summary>
        private ClientObjectData _data;
        /// <summary>
        /// Starts true; the object caches set it to false when they drop the object, so references
        /// held elsewhere can see it is stale.
        /// </summary>
        private bool _valid = true;

        /// <summary>
        /// Fallbacks used when the object's data leaves a property unset; unlike Enabled or
        /// DwellTime, these do not consult the owner's settings.
        /// </summary>
        public const bool _defaultCanActivate = true;
        public const bool _defaultModallyExclusive = false;
        public const bool _defaultAlwaysInteractive = false;
        public const bool _defaultUsesCoordinate = false;

        protected ClientInteractionObject(Guid id, IClientApplication owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            Id = id;
            Owner = owner;
            // Seeds the object with empty data for its own id, so the id check passes and
            // Timestamp is set from construction onward.
            UpdateObjectData(new ClientObjectData(id));
        }

        public Guid Id { get; private set; }

        public IClientApplication Owner { get; private set; }

        public bool Valid
        {
            get { return _valid; }
            set { _valid = value; }
        }

        public DateTime Timestamp { get; private set; }

        public Rect BoundingRect { get; set; }

        public void UpdateObjectData(ClientObjectData objectData)
        {
            if (objectData == null)
            {
                throw new ArgumentNullException("objectData");
            }

            // Guards against applying another object's data, since the cache finds objects by id.
            if (objectData.ObjectId != Id)
            {
                throw new NotSupportedException("Trying to update object with data from object with different id.");
            }

            _data = objectData;
            // When the incoming data carries no rectangle, the previous BoundingRect is kept
            // rather than reset.
            if (objectData.BoundingRect.HasValue)
            {
                BoundingRect = objectData.BoundingRect.Value;
            }
            // UTC, refreshed on every update, including the one made from the constructor.
            Timestamp = DateTime.UtcNow;
        }

    
        public virtual bool? Enabled
        {
            get
            {
                EnsureDataExists();
                // For example, if the object's data leaves Enabled null and the owner's effective
                // settings say false, this returns false; a value set on the object always wins.
                return _data.Enabled ?? Owner.EffectiveInteractionSettings.Enabled;
            }

            // Since we are inheriting from IInteractionProperties - the properties must be publicly settable even if
            // it is not really allowed to set them. 
            set
            {
                throw new NotSupportedException("Interaction properties may only be set using UpdateObjectData.");
            }
        }


        public virtual TimeSpan? DwellTime
        {
            get
            {
                EnsureDataExists();
                return _data.DwellTime ?? Owner.EffectiveInteractionSettings.DwellTime;
            }
            set
            {
                throw new NotSupportedException("Interaction properties may only be set using UpdateObjectData.");
            }
        }
        
        public virtual bool? HideFeedbackIndicator
        {
            get
            {
                EnsureDataExists();
                return _data.HideFeedbackIndicator ?? Owner.EffectiveInteractionSettings.HideFeedbackIndicator;
            }
            set
            {
                throw new NotSupportedException("Interaction properties may only be set using UpdateObjectData.");
            }
        }

        public virtual bool? CanActivate
        {
            get
            {
                EnsureDataExists();
                // With no value from the client this is true, and the two properties below are
                // false.
                return _data.CanActivate ?? _defaultCanActivate;
            }
            set
            {
                throw new NotSupportedException("Interaction properties may only be set using UpdateObjectData.");
            }
        }

        public virtual bool? ModallyExclusive
        {
            get
            {
                EnsureDataExists();
                return _data.ModallyExclusive ?? _defaultModallyExclusive;
            } 
            set
            {
                throw new NotSupportedException("Interaction properties may only be set using UpdateObjectData.");
            }
        }

        public virtual bool? AlwaysInteractive
        {
            get
            {
                EnsureDataExists();
                return _data.AlwaysInteractive ?? _defaultAlwaysInteractive;
            } 
            set
            {
                throw new NotSupportedException("Interaction properties may only be set using UpdateObjectData.");
            }
        }

        public ActivationMethod? ActivationMethod
        {
            get
            {
                EnsureDataExists();
                // No fallback applies here, so null is returned when the client gave no activation
                // method.
                return _data.ActivationMethod;
            }
            set
            {
                throw new NotSupportedException("Interaction properties may only be set using UpdateObjectData.");
            }
        }

        /// <summary>
        /// If <see cref="UpdateObjectData"/> has not been called yet for this object, the <see cref="_data"/> field
        /// will be null. In that case, create a default instance. This can happen for a child object created when 
        /// a grooup is added to the cache.
        /// </summary>
        private void EnsureDataExists()
        {
            if (_data == null)
            {
                _data = new ClientObjectData(Id);
            }
        }
    }
}
