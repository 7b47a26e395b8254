/*
 * A sample page filled with 33 identical sample keys, with Rows set to 3.
 */
namespace Tobii.GazeSelection.Keyboard.Views.SampleData
{
    using Common.Keyboard;
    using ViewModels;

    public class SampleKeyboardPageViewModel : KeyboardPageViewModel
    {
        public SampleKeyboardPageViewModel()
        {
            for (var i = 0; i < 33; i++)
            {
                Keys.Add(new SampleKeyboardKeyViewModel());
                Rows = 3;
            }
        }
    }
}
