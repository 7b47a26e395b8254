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

        public WordPredictionTests()
        {
            var packs = Path.Combine(_folder, "LanguagePacks");
            var user = Path.Combine(_folder, "User");
            var rules = Path.Combine(packs, SwiftKeyPredictionContext.DefaultPunctuationFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(rules));
            Directory.CreateDirectory(Path.Combine(packs, "en_US"));
            File.WriteAllText(rules, "{ \"id\": \"default\", \"attach-left\": \".,!?\" }");
            File.WriteAllLines(Path.Combine(packs, "en_US", "words.txt"), new[] { "hello\t5", "help\t3", "helmet\t1", "world\t4" });

            var options = new PredictionOptions { CurrentLanguagePack = "en_US", MaxPredictionCount = 6, AutoCorrect = true, SettingsFolderPath = user, IsPredictionActive = true };
            var keyboardManager = new UnlicensedPredictionFactory().CreateKeyboardManager(null, packs, options, new DirectoryWrapper());
            var handler = new PredictionHandler(keyboardManager, new DirectoryWrapper());
            handler.UserLoggedIn(user);
            _wordPrediction = Create(handler);
            _wordPrediction.LoadLanguage("en_US");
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
            _emulator.Send("x");
            unlicensed.WriteText("h");

            Assert.Equal("xh", _emulator.Text);
            Assert.Empty(_predictions);
        }

        private WordPrediction Create(IPredictionHandler handler)
        {
            var wordPrediction = new WordPrediction(SettingsStore.Instance, handler, new KeyboardEmulatorTargetWindow(_emulator));
            wordPrediction.RegisterPredictionChangedEvent((sender, e) => _predictions = e.Predictions.Select(p => p.FullPrediction).ToList());
            return wordPrediction;
        }

        private void Type(string text)
        {
            foreach (var character in text)
            {
                _wordPrediction.WriteText(character.ToString());
            }
        }
    }
}
