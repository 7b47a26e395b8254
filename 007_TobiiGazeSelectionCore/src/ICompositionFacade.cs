/*
 * Declares how composed exports are looked up, by id or contract name, and how parts are composed.
 */
namespace Tobii.GazeSelection.Core
{
    public interface ICompositionFacade
    {
        T GetExportWithId<T>(string id);

        T GetExportByContractName<T>(string contractName);

        void ComposeParts(params object[] attributedParts);
    }
}
