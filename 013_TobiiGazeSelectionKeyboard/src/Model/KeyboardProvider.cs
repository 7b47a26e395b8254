/*
 * Builds keyboard view models either from the built-in default layout or from an XML layout file
 * whose path is read from settings. Each layout's pages become page view models. Their keys come
 * from a KeyTableProvider lookup by key code. The keyboard also gets a word-prediction model and
 * visibility flags taken from the layout and from settings. Every property access builds a new
 * view model, and no result is stored.
 */
namespace Tobii.GazeSelection.Keyboard.Model
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;
    using Common;
    using Common.DisplayAreaHandling;
    using Common.Keyboard;
    using Common.Selection;
    using Common.Settings;
    using StateMachine;
    using ViewModels;

    public class KeyboardProvider
    {
        private readonly ISettingsStore _settingsStore;
        /// <summary>
        /// Created here from the constructor arguments. It supplies the key-code lookup, the
        /// UnknownKey fallback, the character key list and the word prediction keys.
        /// </summary>
        private readonly KeyTableProvider _keyTableProvider;
        private readonly IDisplayAreaProvider _displayAreaProvider;

        public KeyboardProvider(ISettingsStore settingsStore, ITrigger switchTrigger, CurrentWordViewModel currentWordViewModel, ICoordinateProvider coordinateProvider, ISoundPlayerWrapper soundPlayerWrapper, IDisplayAreaProvider displayAreaProvider)
        {
            _settingsStore = settingsStore;
            _displayAreaProvider = displayAreaProvider;
            _keyTableProvider = new KeyTableProvider(settingsStore, switchTrigger, currentWordViewModel, coordinateProvider, soundPlayerWrapper);
        }

        /// <summary>
        /// Builds a new view model from the built-in layout on each call. Its identifier is the
        /// layout's language plus its revision.
        /// </summary>
        public KeyboardViewModel DefaultKeyboardViewModel
        {
            get
            {
                var default_layout = DefaultKeyboardLayoutProvider.DefaultLayoutDefinition;
                return this.CreateViewModelFromLayout(default_layout, GetKeyboardLayoutIdentifier(default_layout.Language, default_layout.Revision));
            }
        }

        /// <summary>
        /// Reads the configured path on every access, so a changed setting takes effect the next
        /// time this is read.
        /// </summary>
        public KeyboardViewModel CurrentLanguage
        {
            get
            {
                var filename = this._settingsStore.GetValueOrDefault<string>(GazeSelectionSettings.KeyboardLanguageFilePath);

                // If the resource does not exist or is not valid xml quit function
                if (!File.Exists(filename) || !ValidateXmlFile(filename))
                {
                    // File.Exists returns false for a null or empty path, so an unset setting also
                    // ends up on the default layout.
                    return this.DefaultKeyboardViewModel;
                }

                // A well-formed file that does not match KeyboardLayoutDefinition makes the
                // deserializer throw, and that exception is not handled here.
                return this.ReadFromFile(filename);
            }
        }

        internal IList<char> CharacterKeyList
        {
            get { return _keyTableProvider.CharacterKeyList; }
        }

        /// <summary>
        /// Builds exactly as DefaultKeyboardViewModel does; both return a new instance on every
        /// access.
        /// </summary>
        internal KeyboardViewModel DefaultKeyboardViewModelUncached
        {
            get
            {
                var default_layout = DefaultKeyboardLayoutProvider.DefaultLayoutDefinition;
                return this.CreateViewModelFromLayout(default_layout, GetKeyboardLayoutIdentifier(default_layout.Language, default_layout.Revision));
            }
        }

        /// <summary>
        /// Adds an underscore and the revision only when a revision is given. For example, language
        /// "en" with revision "2" gives "en_2", while a null or empty revision gives just "en".
        /// </summary>
        private static string GetKeyboardLayoutIdentifier(string language, string revision)
        {
            return language + (string.IsNullOrEmpty(revision) ? string.Empty : "_" + revision);
        }

        /// <summary>
        /// Loads the whole document only to test whether it is well-formed. Only XmlException
        /// counts as invalid; other errors, such as IO failures, propagate to the caller.
        /// </summary>
        private static bool ValidateXmlFile(string path)
        {
            try
            {
                var doc = new XmlDocument();
                // With no resolver set, external resources such as DTDs are not fetched during the
                // check.
                doc.XmlResolver = null;
                doc.Load(path);
            }
            catch (XmlException)
            {
                // Document is not valid xml
                return false;
            }

            return true;
        }

        /// <summary>
        /// The identifier uses the file name without its extension, not the layout's Language. For
        /// example, "de.xml" with revision "3" gives "de_3".
        /// </summary>
        private KeyboardViewModel ReadFromFile(string filename)
        {
            var serializer = new XmlSerializer(typeof(KeyboardLayoutDefinition));
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                var layout = (KeyboardLayoutDefinition)serializer.Deserialize(stream);
                var layoutIdentifier = GetKeyboardLayoutIdentifier(Path.GetFileNameWithoutExtension(filename), layout.Revision);
                return this.CreateViewModelFromLayout(layout, layoutIdentifier);
            }
        }

        /// <summary>
        /// For each page, every key definition's code is looked up. A match invokes that entry's
        /// factory with the key text, and an unknown code maps to the shared UnknownKey instance.
        /// </summary>
        private KeyboardViewModel CreateViewModelFromLayout(KeyboardLayoutDefinition layout, string layoutIdentifier)
        {
            // Create keyboard pages
            var keyboard_pages = (from page in layout.Pages
                                  select new
                                  {
                                      page,
                                      keys = from keyDefinition in page.Keys
                                             select this._keyTableProvider.Lookup.ContainsKey(keyDefinition.KeyCode)
                                                       ? this._keyTableProvider.Lookup[keyDefinition.KeyCode].Invoke(keyDefinition.KeyText)
                                                       : this._keyTableProvider.UnknownKey
                                  }).Select(e => new KeyboardPageViewModel(e.keys, e.page.NumberOfRows, this._settingsStore)).ToList();
            // Only "none", in any letter case, hides on-key output; every other value shows it.
            bool onKeyOutputVisible = !layout.OnKeyOutput.ToUpperInvariant().Equals("NONE");
            var useWordPrediction = this._settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.UseWordPrediction);
            // The prediction model is always created; the setting only decides
            // IsPredictionVisible.
            var prediction_model = new WordPredictionViewModel(this._keyTableProvider.WordPredictionKeys, KeyboardSizeCalculator.KeyHeight, _settingsStore);
            return new KeyboardViewModel(keyboard_pages, prediction_model, layoutIdentifier, Animation.AnimationImageCache.DummyPreviews, this._displayAreaProvider, this._settingsStore)
            {
                OnKeyOutputVisible = onKeyOutputVisible,
                IsPredictionVisible = useWordPrediction
            };
        }
    }
}
