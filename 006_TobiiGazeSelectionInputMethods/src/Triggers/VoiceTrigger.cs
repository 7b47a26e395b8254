/*
 * Fires Triggered when the shared Windows speech recognizer hears the configured word, using a
 * grammar that holds only that one phrase. Disposing detaches the handler and disposes the
 * recognizer.
 */
using System;
using System.Speech.Recognition;

using Tobii.GazeSelection.StateMachine;

using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    public class VoiceTrigger : DisposableBase, ITrigger
    {
        private readonly string _triggerWord;
        private readonly SpeechRecognizer _speechRecognizer;

        public VoiceTrigger(string triggerWord)
        {
            _triggerWord = triggerWord;

            _speechRecognizer = new SpeechRecognizer();

            var inchoices = new Choices();
            inchoices.Add(_triggerWord);

            var ingrammar = new Grammar(new GrammarBuilder(inchoices));

            _speechRecognizer.LoadGrammar(ingrammar);

            _speechRecognizer.Enabled = true;

            _speechRecognizer.SpeechRecognized += OnSpeechRecognized;
        }

        public event EventHandler<TriggeredEventArgs> Triggered;
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _speechRecognizer.SpeechRecognized -= OnSpeechRecognized;

                _speechRecognizer.Dispose();
            }

            base.Dispose(disposeManaged);
        }

        private void OnSpeechRecognized(object sender, SpeechRecognizedEventArgs e)
        {
            // string.Equals compares ordinally and is case-sensitive, so the recognized text must
            // match the trigger word exactly as it was passed in.
            if (e.Result.Text.Equals(_triggerWord))
            {
                // Handlers receive null event arguments and must not read from them.
                OnTriggered(null);
            }
        }

        private void OnTriggered(TriggeredEventArgs e)
        {
            var evnt = Triggered;
            if (evnt == null)
            {
                return;
            }

            evnt(this, e);
        }
    }
}
