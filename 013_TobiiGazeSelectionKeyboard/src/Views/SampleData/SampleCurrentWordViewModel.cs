/*
 * A sample current word view model whose constructor sets one long fixed word.
 */
namespace Tobii.GazeSelection.Keyboard.Views.SampleData
{
    using ViewModels;

    public class SampleCurrentWordViewModel : CurrentWordViewModel
    {
        public SampleCurrentWordViewModel()
        {
            CurrentWord = "superduperlongword";
        }
    }
}
