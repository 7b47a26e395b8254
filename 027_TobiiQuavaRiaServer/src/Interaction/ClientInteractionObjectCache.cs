/*
 * Caches the interaction objects of each client application in a map from client to a map of
 * object id to object, all guarded by one ReaderWriterLockSlim. UpdateObject is the single entry
 * point for changes: it registers unknown clients, creates a region or group for a new id,
 * refreshes an existing object, or, given null data, drops the object under a point. Before an
 * existing object is refreshed, other objects under the point that the new rectangle contains or
 * partly overlaps are discarded. GetObject hit-tests a point against one client's objects, and
 * RemoveObjectsForClient invalidates and drops all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Utilities;

namespace Tobii.QuavaRia.Server.Interaction
{
    public class ClientInteractionObjectCache
    {
        private readonly IErrorReportingService _errorReportingService;
        /// <summary>
        /// Protected, so subclasses can read the map, but the lock guarding it is private to this
        /// class.
        /// </summary>
        protected readonly IDictionary<IClientApplication, IDictionary<Guid, ClientInteractionObject>> _objectCache = new Dictionary<IClientApplication, IDictionary<Guid, ClientInteractionObject>>();
        private readonly ReaderWriterLockSlim _objectCacheLock = new ReaderWriterLockSlim();

        public ClientInteractionObjectCache(IErrorReportingService errorReportingService)
        {
            _errorReportingService = errorReportingService;
        }

        public InteractionRegion GetObject(Point point, IClientApplication app)
        {
            _objectCacheLock.EnterReadLock();
            try
            {
                // Objects are tried from narrowest to widest, so the narrowest one containing the
                // point wins: with widths 200 and 50 both containing it, the 50-wide one is
                // chosen. The `as` cast yields null when that object is a group, and an unknown
                // client also yields null.
                return _objectCache.ContainsKey(app) ? _objectCache[app].Values.OrderBy(obj => obj.BoundingRect.Width).FirstOrDefault(obj => obj.BoundingRect.Contains(point)) as InteractionRegion : null;
            }
            finally
            {
                _objectCacheLock.ExitReadLock();
            }
        }

        public void UpdateObject(ClientObjectData objectData, IClientApplication clientApp, Point point)
        {
            _objectCacheLock.EnterWriteLock();
            try
            {
                bool objectExists = false;
                // A new client is added to the cache further down, even when only its first object
                // is being stored.
                bool clientAppContained =_objectCache.ContainsKey(clientApp);
                // No object data given for a known client app.
                if (clientAppContained && objectData == null)
                {
                    // When null data is passed for a known client, the first object containing the
                    // point is found. That object is then marked invalid and removed from the client's map.
                    _objectCache[clientApp].Values
                                           .FirstOrDefault(obj => obj.BoundingRect.Contains(point))
                                           .DoUnlessNull(obj => { obj.Valid = false; _objectCache[clientApp].Remove(obj.Id); });
                }

                // Null data for a client the cache does not know changes nothing.
                if (objectData == null)
                {
                    return;     // Nothing to do here - return.
                }

                // Try to get the object to use.
                if (clientAppContained)
                {
                    objectExists = _objectCache[clientApp].ContainsKey(objectData.ObjectId);
                }
                else
                {
                    // No record of this client - register it.
                    _objectCache.Add(clientApp, new Dictionary<Guid, ClientInteractionObject>());
                }

                if (objectExists)
                {
                    // Check bounding rect for smaller objects and remove/discard them from the object collection if found.
                    RemoveContainedOrIntersectingRegions(objectData, clientApp, point);
                    _objectCache[clientApp][objectData.ObjectId].UpdateObjectData(objectData);
                }
                else
                {
                    if (clientApp == null)
                    {
                        throw new ArgumentNullException("clientApp", "Client application must be specified to add new object to cache.");
                    }
                    // A Region type becomes an InteractionRegion; any other type becomes an
                    // InteractionGroup.
                    if (objectData.Type == ClientObjectType.Region)
                    {
                        _objectCache[clientApp].Add(objectData.ObjectId, new InteractionRegion(objectData, clientApp));
                    }
                    else
                    {
                        _objectCache[clientApp].Add(objectData.ObjectId, new InteractionGroup(objectData, clientApp));
                    }
                }

            }
            finally
            {
                _objectCacheLock.ExitWriteLock();
            }
        }

        public void RemoveObjectsForClient(IClientApplication app)
        {
            _objectCacheLock.EnterWriteLock();
            try
            {
                if (_objectCache.ContainsKey(app))
                {
                    // Objects are marked invalid before the client's map is dropped, so references
                    // still held elsewhere report Valid false. An unknown client is a no-op.
                    _objectCache[app].Select(kvp => kvp.Value).ForEach(obj => obj.Valid = false);
                    _objectCache.Remove(app);
                }
            }
            finally
            {
                _objectCacheLock.ExitWriteLock();
            }
        }
        
        public void RemoveContainedOrIntersectingRegions(ClientObjectData objectData, IClientApplication clientApp, Point point)
        {
            // Takes no lock itself, so callers must already hold the write lock, and clientApp
            // must be in the cache or the indexer throws KeyNotFoundException. An object is
            // removed when it contains the point and either lies inside the new rectangle or
            // intersects it without enclosing it. For a new rectangle (0,0,100,100), an object at
            // (10,10,20,20) is removed, while one at (-10,-10,200,200) is kept. ToList takes a
            // copy of the matches first, so the removals do not change the collection while it is
            // being enumerated.
            _objectCache[clientApp].Values.Where(obj => obj.Id != objectData.ObjectId &&
                                                        obj.BoundingRect.Contains(point) &&
                                                        ((objectData.BoundingRect != null && objectData.BoundingRect.Value.Contains(obj.BoundingRect)) || // Contained
                                                         (objectData.BoundingRect != null &&
                                                          (objectData.BoundingRect.Value.IntersectsWith(obj.BoundingRect) && // Intersecting
                                                          !obj.BoundingRect.Contains(objectData.BoundingRect.Value))))).ToList()
                                                         .ForEachDo(obj => _objectCache[obj.Owner].Remove(obj.Id));

        }
    }
}
