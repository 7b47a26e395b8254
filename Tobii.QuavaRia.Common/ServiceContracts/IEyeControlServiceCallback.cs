using System;
using System.ServiceModel;
using System.Windows;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.ServiceBase;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Common.ServiceContracts
{
    /// <summary>
    /// What the server calls on a registered client: its interaction objects and the events the
    /// client subscribed to (OnEvent, arguments as listed on EyeControlServiceEventId).
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(InteractionMode))]
    [ServiceKnownType(typeof(TimestampedPoint))]
    [ServiceKnownType(typeof(RawGazeDataItem))]
    [ServiceKnownType(typeof(Eye))]
    [ServiceKnownType(typeof(EyeTrackerInfo))]
    [ServiceKnownType(typeof(Point))]
    [ServiceKnownType(typeof(Size))]
    [ServiceKnownType(typeof(CalibrationOperationOutcome))]
    [ServiceKnownType(typeof(CalibrationResult))]
    [ServiceKnownType(typeof(FirmwareUpgradeResult))]
    [ServiceKnownType(typeof(ServerSettings))]
    [ServiceKnownType(typeof(ClientSettings))]
    [ServiceKnownType(typeof(UserProfileChangeType))]
    public interface IEyeControlServiceCallback : ISubscriptionCallback<EyeControlServiceEventId>
    {
        /// <summary>
        /// Describes the client's interaction object at the point (screen coordinates), or null.
        /// </summary>
        [OperationContract]
        ClientObjectData QueryPoint(Point point);

        /// <summary>
        /// Moves the focus to the object; Guid.Empty clears it. Returns false when the client
        /// denies the focus.
        /// </summary>
        [OperationContract]
        bool SetFocusedObject(Guid objectId);

        [OperationContract(IsOneWay = true)]
        void ActivateObject(Guid objectId, ActivationAction action);
    }
}
