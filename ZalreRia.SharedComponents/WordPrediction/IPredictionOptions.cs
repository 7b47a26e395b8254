using System.ComponentModel;

namespace ZalreRia.SharedComponents.WordPrediction
{
    /// <summary>
    /// The user's word prediction options; a change of CurrentLanguagePack is announced through
    /// PropertyChanged.
    /// </summary>
    public interface IPredictionOptions : INotifyPropertyChanged
    {
        int MaxPredictionCount { get; set; }

        string CurrentLanguagePack { get; set; }

        bool AutoCorrect { get; set; }

        string SettingsFolderPath { get; set; }

        bool IsApplicationLanguagePack { get; set; }

        bool IsPredictionActive { get; set; }

        void Save();
    }
}
