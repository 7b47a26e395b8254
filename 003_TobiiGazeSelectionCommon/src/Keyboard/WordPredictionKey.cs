namespace Tobii.GazeSelection.Common.Keyboard
{
    public sealed class WordPredictionKey : KeyBase
    {
        /// <summary>
        /// Private, so the two static page keys are the only instances.
        /// </summary>
        private WordPredictionKey(uint scanCode) : base(scanCode) { }

        static WordPredictionKey()
        {
            // Both pages share NoKey's scan code, so scan code cannot tell them apart. Only
            // reference identity can.
            NextPage = new WordPredictionKey(NoKey.ScanCode);
            PreviousPage = new WordPredictionKey(NoKey.ScanCode);
        }

        // PLEASE be aware of the impacts of changing scan codes, you'll most likely have to also change a bunch of resource paths!
        public static WordPredictionKey NextPage { get; private set; }
        public static WordPredictionKey PreviousPage { get; private set; }
    }
}
