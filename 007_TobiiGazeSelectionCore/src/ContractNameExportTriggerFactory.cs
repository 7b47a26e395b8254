/*
 * Creates a trigger by resolving the export with a fixed contract name from the facade; the
 * keyboard flag is ignored.
 */
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Core
{
    class ContractNameExportTriggerFactory : ITriggerFactory
    {
        private readonly string _contractName;

        public ContractNameExportTriggerFactory(string contractName)
        {
            _contractName = contractName;
        }

        public ITrigger CreateTrigger(ICompositionFacade container, bool enableKeyboardTrigger)
        {
            return container.GetExportByContractName<ITrigger>(_contractName);
        }
    }
}
