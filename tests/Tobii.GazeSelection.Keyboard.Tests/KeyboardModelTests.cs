using System.Linq;
using System.Windows.Input;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Keyboard.Model;
using Xunit;

namespace Tobii.GazeSelection.Keyboard.Tests
{
    public class KeyboardModelTests
    {
        private readonly RecordingKeyboardEmulator _emulator = new RecordingKeyboardEmulator();
        private readonly OnScreenKeyboard _keyboard = new OnScreenKeyboard();
        private readonly KeyboardModel _model;

        public KeyboardModelTests()
        {
            // Built as the exported constructor builds it, with the program's word prediction.
            _model = new KeyboardModel(null, _emulator, null, Key.F12, Key.F13, Key.F14, new WordPrediction.WordPrediction(SettingsStore.Instance, _emulator), null, null);
            _model.RegisterKeyboardViewModel(_keyboard);
        }

        [Fact]
        public void KeyTypedOnTheGazeKeyboardIsSentAsItsKeyDownAndKeyUp()
        {
            _model.UseWordPrediction = true;

            _keyboard.Type(EditingKey.Enter);

            Assert.Equal(KeyPressFactory.ToKeyPressSequence(EditingKey.Enter), _emulator.Sent);
            Assert.True(_emulator.Sent.First().Down);
            Assert.True(_emulator.Sent.Last().Up);
        }

        [Fact]
        public void StickyKeysStillHeldAreReleasedAndOthersAreLeftAlone()
        {
            _keyboard.AllStickyKeys = new KeyBase[] { ModifierKey.Shift, ModifierKey.Alt };
            _model.RegisterKeyboardViewModel(_keyboard);
            ModifierKey.Shift.Press();

            _model.ReleaseAllStickyKeys();

            Assert.False(ModifierKey.Shift.IsPressed);
            var release = Assert.Single(_emulator.Sent);
            Assert.Equal(ModifierKey.Shift.Release(), release);
        }
    }
}
