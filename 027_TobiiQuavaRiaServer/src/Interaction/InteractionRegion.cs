using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.WindowsControl;
using Tobii.QuavaRia.Utilities;

namespace Tobii.QuavaRia.Server.Interaction
{
    /// <summary>
    /// An interaction object that represents a region defined by a client application.
    /// </summary>
    public class InteractionRegion : ClientInteractionObject
    {
        /// <summary>
        /// Builds the region from client-supplied object data; the object id goes to the base and
        /// the remaining data is applied afterwards.
        /// </summary>
        public InteractionRegion(ClientObjectData objectData, IClientApplication owner)
            : base(objectData.ObjectId, owner)
        {
            UpdateObjectData(objectData);
        }
    }
}
