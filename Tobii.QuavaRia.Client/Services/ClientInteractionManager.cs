using System;
using System.ServiceModel;
using System.Windows;
using System.Windows.Threading;
using Tobii.QuavaRia.Client.Interaction;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.ServiceContracts;

namespace Tobii.QuavaRia.Client.Services
{
    /// <summary>
    /// The client's side of the server's callbacks: answers QueryPoint from the registered
    /// regions, moves the focus between them and activates them, and hands the subscribed events
    /// to TecClient. Focus, activation and events run on the given dispatcher when there is one
    /// (in the order they came), else on the calling thread.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class ClientInteractionManager : IEyeControlServiceCallback
    {
        private readonly Dispatcher _dispatcher;
        private readonly IErrorReportingService _errorReportingService;
        private readonly object _lock = new object();
        private Guid _focusedObjectId = Guid.Empty;

        public ClientInteractionManager(Dispatcher dispatcher, IErrorReportingService errorReportingService)
        {
            _dispatcher = dispatcher;
            _errorReportingService = errorReportingService;
        }

        public ClientObjectData QueryPoint(Point point)
        {
            var hit = Regions.FromPoint(point);
            if (hit.Value == null)
            {
                return null;
            }
            var region = hit.Value;
            return new ClientObjectData(hit.Key)
            {
                BoundingRect = region.ScreenBounds,
                Enabled = region.Enabled,
                DwellTime = region.DwellTime,
                HideFeedbackIndicator = region.HideFeedbackIndicator,
                CanActivate = region.CanActivate,
                AlwaysInteractive = region.AlwaysInteractive,
                Type = ClientObjectType.Region
            };
        }

        public bool SetFocusedObject(Guid objectId)
        {
            IInteractionRegion from;
            IInteractionRegion to;
            lock (_lock)
            {
                to = objectId == Guid.Empty ? null : Regions.Find(objectId);
                if (objectId != Guid.Empty && to == null)
                {
                    return false;
                }
                from = Regions.Find(_focusedObjectId);
                _focusedObjectId = objectId;
            }
            if (from == to)
            {
                return true;
            }
            Run(() =>
            {
                if (from != null)
                {
                    from.OnFocusLeave(to);
                }
                if (to != null)
                {
                    to.OnFocusEnter(from);
                }
            });
            return true;
        }

        public void ActivateObject(Guid objectId, ActivationAction action)
        {
            if (action != ActivationAction.Press)
            {
                return;
            }
            var region = Regions.Find(objectId);
            if (region != null)
            {
                Run(() => region.OnActivate(ActivationSource.Server));
            }
        }

        public void OnEvent(EyeControlServiceEventId eventId, object[] args)
        {
            Run(() => TecClient.OnServerEvent(eventId, args));
        }

        private void Run(Action action)
        {
            Action guarded = () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    if (_errorReportingService != null)
                    {
                        _errorReportingService.LogError("A handler of a server callback failed.", ex);
                    }
                    else
                    {
                        System.Diagnostics.Trace.TraceError("A handler of a server callback failed: {0}", ex);
                    }
                }
            };
            if (_dispatcher == null || _dispatcher.CheckAccess())
            {
                guarded();
            }
            else
            {
                _dispatcher.BeginInvoke(guarded);
            }
        }
    }
}
