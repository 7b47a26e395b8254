/*
 * Creates a trigger by resolving the export whose "Id" metadata equals the stored id; the keyboard
 * flag is ignored.
 */
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Core
{
    class ExportIdTriggerFactory : ITriggerFactory
    {
        private readonly string _triggerId;

        public ExportIdTriggerFactory(string triggerId)
        {
            _triggerId = triggerId;
        }

        public ITrigger CreateTrigger(ICompositionFacade container, bool enableKeyboardTrigger)
        {
		    return container.GetExportWithId<ITrigger>(_triggerId);
        }
    }
}
