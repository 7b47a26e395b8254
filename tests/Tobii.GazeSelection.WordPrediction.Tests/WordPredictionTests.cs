using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.WordPrediction.Models;
using ZalreRia.SharedComponents.WordPrediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;
using Xunit;

namespace Tobii.GazeSelection.WordPrediction.Tests
{
    public class WordPredictionTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "wordprediction-" + Guid.NewGuid().ToString("N"));
        private readonly TypingEmulator _emulator = new TypingEmulator();
        private readonly WordPrediction _wordPrediction;
        private List<string> _predictions = new List<string>();
        private PredictionOptions _options;

        public WordPredictionTests()
        {
            var rules = Path.Combine(_folder, "LanguagePacks", SwiftKeyPredictionContext.DefaultPunctuationFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(rules));
            File.WriteAllText(rules, "{ \"id\": \"default\", \"attach-left\": \".,!?\" }");
            WriteWords("en_US", "hello\t5", "help\t3", "helmet\t1", "world\t4");
            WriteWords("ja_JP", "\u304b\u306a\t3", "\u304b\u3093\u3058\t2");
            _wordPrediction = Load("en_US");
        }

        public void Dispose()
        {
            _wordPrediction.Close();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TypedPrefixIsOfferedItsCompletionsAndTheChosenOneCompletesTheWord()
        {
            Type("hel");

            Assert.Equal(new[] { "hello", "help", "helmet" }, _predictions);

            _wordPrediction.WritePredictedText("hello");
            Assert.Equal("hello ", _emulator.Text);
        }

        [Theory]
        [InlineData("hello .t", "hello. T")]
        [InlineData("wait... n", "wait... N")]
        public void PunctuatorMovesTheStopToTheWordAndCapitalisesTheNextSentence(string typed, string written)
        {
            Type(typed);

            Assert.Equal(written, _emulator.Text);
        }

        [Fact]
        public void TypedWordsAreLearnedAndPredictedNext()
        {
            Type("zebra crossing ");
            _wordPrediction.ClearContext();
            Type("zebra ");

            Assert.Equal("crossing", _predictions.First());
        }

        [Fact]
        public void WithoutALicencePredictionStaysOffAndKeysAreTypedAsTheyAre()
        {
            var unlicensed = Create(new PredictionHandler());
            unlicensed.LoadLanguage("en_US");
            unlicensed.WriteText("h");

            Assert.Equal("h", _emulator.Text);
            Assert.Empty(_predictions);
        }

        [Fact]
        public void InALanguageWithoutSpacesTheChosenPredictionReplacesAllThatWasTyped()
        {
            var japanese = Load("ja_JP");
            Type("kana", japanese);

            Assert.Equal(new[] { "\u304b\u306a", "\u304b\u3093\u3058" }, _predictions);

            japanese.WritePredictedText("\u304b\u306a");
            Assert.Equal("\u304b\u306a", _emulator.Text);
        }

        [Fact]
        public void SwitchingFromSimplifiedChineseToEnglishLeavesNoPinyinWordsBehind()
        {
            WriteWords(Path.Combine("zh_CN", "pinyin"), "hen\t9");
            var wordPrediction = Load("zh_CN");
            // The user's options switch to English, as the program's shared options do.
            _options.CurrentLanguagePack = "en_US";
            wordPrediction.LoadLanguage("en_US");
            Type("he", wordPrediction);

            Assert.Equal(new[] { "hello", "help", "helmet" }, _predictions);
        }

        [Fact]
        public void RecoveryOfFlaggedPredictionDataEndsForAUserWithNoLearnedModelYet()
        {
            SettingsStore.Instance.StoreValue(GazeSelectionSettings.RecoverCorruptedPredictionData, true);
            try
            {
                Load("en_US");

                Assert.False(SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.RecoverCorruptedPredictionData));
            }
            finally
            {
                SettingsStore.Instance.StoreValue(GazeSelectionSettings.RecoverCorruptedPredictionData, false);
            }
        }

        private void WriteWords(string language, params string[] words)
        {
            Directory.CreateDirectory(Path.Combine(_folder, "LanguagePacks", language));
            File.WriteAllLines(Path.Combine(_folder, "LanguagePacks", language, "words.txt"), words);
        }

        /// <summary>
        /// Word prediction for the language with a licensed engine session.
        /// </summary>
        private WordPrediction Load(string language)
        {
            var user = Path.Combine(_folder, "User");
            var options = _options = new PredictionOptions { CurrentLanguagePack = language, MaxPredictionCount = 6, AutoCorrect = true, SettingsFolderPath = user, IsPredictionActive = true };
            var keyboardManager = new UnlicensedPredictionFactory().CreateKeyboardManager(null, Path.Combine(_folder, "LanguagePacks"), options, new DirectoryWrapper());
            var handler = new PredictionHandler(keyboardManager, new DirectoryWrapper());
            handler.UserLoggedIn(user);
            var wordPrediction = Create(handler);
            wordPrediction.LoadLanguage(language);
            return wordPrediction;
        }

        private WordPrediction Create(IPredictionHandler handler)
        {
            var wordPrediction = new WordPrediction(SettingsStore.Instance, handler, new KeyboardEmulatorTargetWindow(_emulator));
            wordPrediction.RegisterPredictionChangedEvent((sender, e) => _predictions = e.Predictions.Select(p => p.FullPrediction).ToList());
            return wordPrediction;
        }

        private void Type(string text, WordPrediction wordPrediction = null)
        {
            foreach (var character in text)
            {
                (wordPrediction ?? _wordPrediction).WriteText(character.ToString());
            }
        }
    }
}
