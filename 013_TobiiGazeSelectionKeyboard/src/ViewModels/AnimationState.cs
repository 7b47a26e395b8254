/*
 * Names the animation states of the keyboard view: center, left, right, and smooth center.
 */
namespace Tobii.GazeSelection.Keyboard.ViewModels
{
    public enum AnimationState
    {
        AnimateCenter,
        AnimateLeft,
        AnimateRight,
        AnimateCenterSmooth
    }
}
