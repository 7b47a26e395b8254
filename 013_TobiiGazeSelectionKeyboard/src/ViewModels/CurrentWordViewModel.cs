/*
 * Tracks the word being typed: it appends characters, erases the last one or clears the word. Each
 * edit that runs raises a CurrentWord notification.
 */
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Keyboard.ViewModels
{
    public class CurrentWordViewModel : ViewModelBase
    {
        public string CurrentWord { get; set; }
        public virtual void AddCharacter(string character)
        {
            // Null or empty input leaves the word unchanged but still notifies. Appending to a
            // null word yields just the character, since concatenation treats null as empty.
            CurrentWord = string.IsNullOrEmpty(character) ? CurrentWord : CurrentWord += character;
            NotifyPropertyChanged(() => CurrentWord);
        }

        public void EraseOneCharacter()
        {
            // A null or empty word has nothing to erase, so no notification is raised.
            if (!string.IsNullOrEmpty(CurrentWord))
            {
                CurrentWord = CurrentWord.Remove(CurrentWord.Length-1, 1);
                NotifyPropertyChanged(() => CurrentWord);
            }
        }

        public void ClearWord()
        {
            CurrentWord = string.Empty;
            NotifyPropertyChanged(() => CurrentWord);
        }
    }
}
