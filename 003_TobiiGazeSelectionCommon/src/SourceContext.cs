/*
 * Names the source context as EyeX or Tec, or None when neither applies.
 */
namespace Tobii.GazeSelection.Common
{
    public enum SourceContext
    {
        EyeX,
        Tec,
        None
    }
}
