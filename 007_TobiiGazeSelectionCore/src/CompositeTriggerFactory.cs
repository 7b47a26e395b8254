/*
 * Combines several exported triggers into one composite trigger, looked up by their export Id
 * through the composition facade, leaving out the keyboard trigger when it is disabled.
 */
using System.Linq;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Core
{
    internal class CompositeTriggerFactory : ITriggerFactory
    {
        private readonly string[] _triggerNames;

        public CompositeTriggerFactory(string triggerName, string iseriesTriggerName, string keyboardTriggerName)
        {
            _triggerNames = new[] { triggerName, iseriesTriggerName, keyboardTriggerName };
        }

        public ITrigger CreateTrigger(ICompositionFacade container, bool enableKeyboardTrigger)
        {
            // The keyboard name is stored third, so the count 2 keeps only the first two names and
            // 3 keeps all three.
            int noOfTriggers = enableKeyboardTrigger ? 3 : 2;
            return new CompositeTrigger(_triggerNames.Take(noOfTriggers).Select(container.GetExportWithId<ITrigger>));
        }
    }
}
