using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ZalreRia.SharedComponents.WordPrediction
{
    /// <summary>
    /// Word prediction options kept in memory; Save writes them to PredictionOptions.xml in the
    /// settings folder.
    /// </summary>
    public class PredictionOptions : IPredictionOptions
    {
        public const string FileName = "PredictionOptions.xml";
        private int _maxPredictionCount;
        private string _currentLanguagePack;
        private bool _autoCorrect;
        private string _settingsFolderPath;
        private bool _isApplicationLanguagePack;
        private bool _isPredictionActive;

        public event PropertyChangedEventHandler PropertyChanged;

        public int MaxPredictionCount
        {
            get { return _maxPredictionCount; }
            set { Set(ref _maxPredictionCount, value); }
        }

        public string CurrentLanguagePack
        {
            get { return _currentLanguagePack; }
            set { Set(ref _currentLanguagePack, value); }
        }

        public bool AutoCorrect
        {
            get { return _autoCorrect; }
            set { Set(ref _autoCorrect, value); }
        }

        public string SettingsFolderPath
        {
            get { return _settingsFolderPath; }
            set { Set(ref _settingsFolderPath, value); }
        }

        public bool IsApplicationLanguagePack
        {
            get { return _isApplicationLanguagePack; }
            set { Set(ref _isApplicationLanguagePack, value); }
        }

        public bool IsPredictionActive
        {
            get { return _isPredictionActive; }
            set { Set(ref _isPredictionActive, value); }
        }

        public void Save()
        {
            Directory.CreateDirectory(SettingsFolderPath);
            using (var stream = File.Create(Path.Combine(SettingsFolderPath, FileName)))
            {
                new XmlSerializer(typeof(PredictionOptions)).Serialize(stream, this);
            }
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
