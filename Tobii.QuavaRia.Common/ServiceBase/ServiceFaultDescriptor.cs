using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.ServiceBase
{
    /// <summary>
    /// Detail of a FaultException sent to a client: the message and the kind of fault.
    /// </summary>
    [DataContract]
    public class ServiceFaultDescriptor
    {
        public ServiceFaultDescriptor(string message, ServiceFault fault)
        {
            Message = message;
            Fault = fault;
        }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public ServiceFault Fault { get; set; }
    }
}
