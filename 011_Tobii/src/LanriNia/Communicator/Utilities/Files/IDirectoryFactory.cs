/*
 * Declares a factory whose single method returns an IDirectory.
 */
namespace LanriNia.Communicator.Utilities.Files
{
    public interface IDirectoryFactory
    {
        IDirectory Get();
    }
}
