/*
 * Command whose derived classes set a typed Result during Execute.
 */
namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal abstract class CommandWithResult<T>: CommandBase
    {
        public virtual T Result { get; protected set; }
    }
}
