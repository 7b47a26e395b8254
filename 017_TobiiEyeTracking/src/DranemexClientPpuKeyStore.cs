/*
 * Holds one authorization key string per realm id and hands back the key for a realm or for a PPU
 * info's realm. An unknown realm yields an empty string rather than an error. AddKey replaces any
 * existing key for the realm and accepts only positive realm ids with a non-empty key.
 */
using System;
using System.Collections.Generic;

namespace Tobii.EyeTracking
{
    public sealed class DranemexClientPpuKeyStore : IDranemexPpuKeyStore
    {
        public DranemexClientPpuKeyStore()
        {
            // Realm 0 starts with an empty key; because AddKey rejects ids of 0 or less, this
            // entry can be removed but never given a real key.
            _keyStore = new Dictionary<int,string>{{ 0, string.Empty }};
        }

        public void AddKey(int realmId, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("The key cannot be null or empty string");
            }

            if (realmId <= 0)
            {
                throw new ArgumentException("Realm id must be larger than 0");
            }

            // Removing first turns AddKey into add-or-replace, since Dictionary.Add throws on a
            // duplicate key.
            if (_keyStore.ContainsKey(realmId))
            {
                _keyStore.Remove(realmId);
            }

            _keyStore.Add(realmId, key);
        }

        public void RemoveKey(int realmId)
        {
            if (_keyStore.ContainsKey(realmId))
            {
                _keyStore.Remove(realmId);
            }
        }

        public string GetKey(int realmId)
        {
            // For example, GetKey(7) with nothing stored for realm 7 returns an empty string.
            if (!_keyStore.ContainsKey(realmId))
            {
                return string.Empty;
            }

            return _keyStore[realmId];
        }

        public string GetKey(DranemexPpuInfo ppuInfo)
        {
            return GetKey(ppuInfo.RealmId);
        }

        private readonly Dictionary<int, string> _keyStore;
    }
}
