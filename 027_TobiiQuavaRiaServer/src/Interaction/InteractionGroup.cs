/*
 * Builds an interaction group from client object data, passing the data's object id and owner to
 * the base constructor.
 */
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Server.Interaction;

namespace Tobii.QuavaRia.Server.Interaction
{
    public class InteractionGroup : ClientInteractionObject
    {
        public InteractionGroup(ClientObjectData objectData, IClientApplication owner) : base(objectData.ObjectId, owner)
        {
            // The base constructor runs first, so the full data is applied only after it has
            // received the id and owner.
            UpdateObjectData(objectData);
        }
    }
}
