/*
 * Computes the docked keyboard's layout from a screen rectangle: page sizes, key height, side
 * page-change button widths and those buttons' hit rectangles. Most values are static and are
 * recomputed on every read from ScreenArea, RelativeMaxHeight, Rows, FirstPageRows and
 * UseWordPrediction, so they stay consistent with one another. The single Instance exists so
 * bindings have an object that raises PropertyChanged. Only the ScreenArea setter raises it by
 * itself, so after changing any other input a caller must call UpdateProperties.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Settings;

namespace Tobii.GazeSelection.Keyboard
{
    public class KeyboardSizeCalculator : INotifyPropertyChanged
    {
        /// <summary>
        /// Fraction of the screen height used as the top margin when the keyboard is docked at the
        /// top.
        /// </summary>
        private const double PageChangeButtonRelativeWidth = 0.04;
        private const int PageChangeButtonToKeysMargin = 10;
        /// <summary>
        /// Physical display height, in millimetres, below which no top margin is added while word
        /// prediction is on.
        /// </summary>
        private const int MillimeterHeightMargin = 240;
        private static readonly KeyboardSizeCalculator InstanceInternal = new KeyboardSizeCalculator();
        public static KeyboardSizeCalculator Instance
        {
            get { return KeyboardSizeCalculator.InstanceInternal; }
        }
        private static Rect screenArea = Rect.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public static Rect ScreenArea
        {
            // An empty rectangle, which is the initial state, falls back to the primary screen's
            // size at the origin.
            get {return screenArea.IsEmpty ? new Rect(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight) : screenArea; }
            set
            {
                screenArea = value;
                UpdateProperties();
            }
        }


        public static IDisplayPlaneProvider DisplayPlaneProvider { get; set; }

        public static bool UseWordPrediction { get; set;  }

        public static double KeyboardWidth { get { return ScreenArea.Width; } }

        /// <summary>
        /// Adds one prediction row when UseWordPrediction is set: a 270-pixel page with 3
        /// first-page rows gives 360.
        /// </summary>
        public static int KeyboardHeight { get { return KeyboardPageHeight + (UseWordPrediction ? WordPredictionPageHeight : 0); } }
        /// <summary>
        /// KeyboardPageWidth is made divisible by 12
        /// </summary>
        public static int KeyboardPageWidth { get { var w = (int)(KeyboardWidth/1.08); return w - w%12; } }

        /// <summary>
        /// KeyboardPageHeight is made divisible by Rows
        /// </summary>
        public static int KeyboardPageHeight { get { var h = (int) (ScreenArea.Height*RelativeMaxHeight); return h - h%Rows; } }

        public static int WordPredictionPageHeight { get { return KeyboardPageHeight/FirstPageRows; } }

        public static double RelativeMaxHeight { get; set; }

        private static int _rows = 3;
        public static int Rows { get { return _rows; } set { _rows = value; } }

        private static int _firstPageRows = 3;
        public static int FirstPageRows { get { return _firstPageRows; } set { _firstPageRows = value; } }

        public static int KeyHeight { get { return KeyboardPageHeight/Rows; } }

        /// <summary>
        /// The cast happens before the halving, so integer division drops any odd pixel: 1920 -
        /// 1776 = 144 gives 72 per side.
        /// </summary>
        public static int KeyboardSideButtonWidth { get { return (int) (KeyboardWidth - KeyboardPageWidth)/2; } }

        public static int MarginBetweenKeyboardPages { get { return KeyboardSideButtonWidth/2; } }

        /// <summary>
        /// Nonzero only when a display plane provider is set and the stored dock side is Top: 1080
        /// * 0.04 = 43.2 truncates to 43. It is also zero when the stored word-prediction setting
        /// is on and the display is shorter than 240 mm. This reads the settings store, not
        /// UseWordPrediction.
        /// </summary>
        public static int CalculatedTopMargin
        {
            get
            {
                if (DisplayPlaneProvider == null)
                    return 0;

                var settings = SettingsStore.Instance;

                if (settings.GetValueOrDefault(GazeSelectionSettings.KeyboardDockside) == KeyboardDockSide.Top)
                {
                    var useWordPrediction = settings.GetValueOrDefault(GazeSelectionSettings.UseWordPrediction);
                    var keyboardHeightNotFullyFilledScreen = DisplayPlaneProvider.MillimeterHeight < MillimeterHeightMargin;
                    if (useWordPrediction && keyboardHeightNotFullyFilledScreen)
                        return 0;
                
                    return (int)(ScreenArea.Height * PageChangeButtonRelativeWidth);
                }
                return 0;
            }
        }

        /// <summary>
        /// Covers the middle third of the page height. With a 270-pixel page and 72-pixel sides
        /// this is (0, 90, 62, 90), so the 10-pixel gap lies at its far end.
        /// </summary>
        public static Rect PreviousButtonScreenPart
        {
            get
            {
                var height = KeyboardPageHeight/3;
                return new Rect(
                    0,
                    height,
                    KeyboardSideButtonWidth - PageChangeButtonToKeysMargin,
                    height);
            }
        }

        /// <summary>
        /// Twice the side width, ending one pixel past x 0: with 72 it spans x from -143 to 1 over
        /// the full page height.
        /// </summary>
        public static Rect PreviousButtonOffScreenPart
        {
            get
            {
                return new Rect(
                    -2*KeyboardSideButtonWidth+1,
                    0,
                    2*KeyboardSideButtonWidth,
                    KeyboardPageHeight);
            }
        }

        public static Rect NextButtonScreenPart
        {
            get
            {
                var height = KeyboardPageHeight/3;
                return new Rect(
                    PageChangeButtonToKeysMargin,
                    height,
                    KeyboardSideButtonWidth - PageChangeButtonToKeysMargin,
                    height);
            }
        }

        /// <summary>
        /// Starts one pixel before the side width and spans twice it: with 72 it covers x from 71
        /// to 215.
        /// </summary>
        public static Rect NextButtonOffScreenPart
        {
            get
            {
                return new Rect(
                    KeyboardSideButtonWidth-1,
                    0,
                    2*KeyboardSideButtonWidth,
                    KeyboardPageHeight);
            }
        }

        public static void UpdateProperties()
        {
            Instance.NotifyPropertyChanges();
        }

        /// <summary>
        /// Raises one notification per derived property, using Instance as the sender because the
        /// properties are static. Nothing is raised when there are no subscribers.
        /// </summary>
        private void NotifyPropertyChanges()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("KeyHeight"));
                PropertyChanged(this, new PropertyChangedEventArgs("KeyboardHeight"));
                PropertyChanged(this, new PropertyChangedEventArgs("KeyboardWidth"));
                PropertyChanged(this, new PropertyChangedEventArgs("KeyboardPageHeight"));
                PropertyChanged(this, new PropertyChangedEventArgs("KeyboardPageWidth"));
                PropertyChanged(this, new PropertyChangedEventArgs("KeyboardSideButtonWidth"));
                PropertyChanged(this, new PropertyChangedEventArgs("MarginBetweenKeyboardPages"));
                PropertyChanged(this, new PropertyChangedEventArgs("ScreenArea"));
                PropertyChanged(this, new PropertyChangedEventArgs("WorkArea"));
                PropertyChanged(this, new PropertyChangedEventArgs("RelativeMaxHeight"));
                PropertyChanged(this, new PropertyChangedEventArgs("CalculatedTopMargin"));
                PropertyChanged(this, new PropertyChangedEventArgs("PreviousButtonScreenPart"));
                PropertyChanged(this, new PropertyChangedEventArgs("PreviousButtonOffScreenPart"));
                PropertyChanged(this, new PropertyChangedEventArgs("NextButtonScreenPart"));
                PropertyChanged(this, new PropertyChangedEventArgs("NextButtonOffScreenPart"));
            }
        }
    }
}
