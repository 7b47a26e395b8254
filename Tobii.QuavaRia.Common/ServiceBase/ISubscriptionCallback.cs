using System.ServiceModel;

namespace Tobii.QuavaRia.Common.ServiceBase
{
    /// <summary>
    /// Callback part of a subscription service: a subscribed event reaches the client here.
    /// </summary>
    [ServiceContract]
    public interface ISubscriptionCallback<TEventId>
    {
        [OperationContract(IsOneWay = true)]
        void OnEvent(TEventId eventId, object[] args);
    }
}
