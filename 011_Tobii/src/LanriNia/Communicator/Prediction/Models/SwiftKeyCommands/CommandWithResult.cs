/*
 * Base for commands that hand back a value through Result after running.
 */
namespace LanriNia.Communicator.Prediction.Models.SwiftKeyCommands
{
    internal abstract class CommandWithResult<T> : CommandBase
    {
        public virtual T Result { get; protected set; }
    }
}
