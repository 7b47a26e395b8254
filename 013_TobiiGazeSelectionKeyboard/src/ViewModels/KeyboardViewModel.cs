/*
 * Drives a multi-page on-screen keyboard and the sliding animation between its pages. The
 * constructors fill Pages and the per-page preview bitmaps. AttachKeyboardModel wires model events
 * and every key view model to this instance, and Dispose undoes that through DetachKeyboardModel.
 * Page changes go through the page commands: with ShowAnimation on, a one-shot timer calls
 * OnAnimationCompleted, which moves the index with wrap-around, clears the cached images and shows
 * the keyboard again. The timer field, page index and visibility flags are changed under
 * _animationTimerLock because timer callbacks run off the UI thread.
 */
namespace Tobii.GazeSelection.Keyboard.ViewModels
{
    using Model;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using Animation;

    using Common;
    using Common.DisplayAreaHandling;
    using Common.Keyboard;
    using Common.Settings;
    using GazeSelection = Common.Settings.GazeSelectionSettings;

    using ZalreRia.SharedComponents.Extensions;
    using ZalreRia.SharedComponents.Utilities;

    public class KeyboardViewModel : ViewModelBase, IDisposable, IKeyboardViewModel, IKeyboardNotifier
    {
        #region Fields
        /// <summary>
        /// Restarted by NotifyKeyboardOpened; the next and previous commands ignore requests made
        /// in the first 500 ms after that restart.
        /// </summary>
        private readonly Stopwatch _keyboardOpenTimeStopwatch;
        /// <summary>
        /// Restarted when a page animation starts; CancelAnimationCommand only acts while less than
        /// 250 ms have passed since then.
        /// </summary>
        private readonly Stopwatch _animationStopwatch;
        /// <summary>
        /// Records which key view models have KeyViewModelKeyPressSentHandler attached, so
        /// registering the same key twice does not attach the handler twice.
        /// </summary>
        private readonly HashSet<KeyboardKeyViewModel> _registeredKeyboardKeyViewModels = new HashSet<KeyboardKeyViewModel>();
        /// <summary>
        /// Shared by the command lambdas and OnAnimationCompleted, which runs on a timer thread, so
        /// a pending timer is never replaced or cleared halfway.
        /// </summary>
        private readonly object _animationTimerLock = new object();
        private readonly string _language;
        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly ISettingsStore _settingsStore;
        /// <summary>
        /// One bitmap per page, read with the same index as Pages; the source for every preview and
        /// animation image built here.
        /// </summary>
        private ObservableCollection<Bitmap> _pagePreviews;
        /// <summary>
        /// These three values record what the current previews were built for;
        /// EnsurePagePreviewsAreValid compares them with the live values.
        /// </summary>
        private System.Windows.Rect _workAreaForPagePreviews;
        private int _currentSizeForPagePreviews;
        private string _currentLanguageForPagePreviews;
        private ObservableCollection<KeyboardPageViewModel> _pages;
        /// <summary>
        /// Index into Pages of the visible page; OnAnimationCompleted and FirstPageCommand change
        /// it only through UpdateCurrentPageIndex.
        /// </summary>
        private int _currentPageIndex;
        private IKeyboardModel _keyboardModel;
        private AnimationState _animationState;
        /// <summary>
        /// Non-null while a page or cancel animation is pending; the next and previous commands
        /// return at once in that state.
        /// </summary>
        private Timer _animationTimer;
        private WordPredictionViewModel _wordPredictionViewModel;
        private bool _isPredictionVisible;
        private bool _isDisposed;
        /// <summary>
        /// Lazily built images; null means the getter rebuilds the image on its next read.
        /// </summary>
        private ImageSource _imageToAnimate;
        private ImageSource _nextPagePreview;
        private ImageSource _previousPagePreview;
        #endregion

        #region Constructors
        public KeyboardViewModel(IDisplayAreaProvider displayAreaProvider)
        {
            _displayAreaProvider = displayAreaProvider;

            // ScreenArea is static, so each new instance sets it for every other instance too.
            KeyboardSizeCalculator.ScreenArea = _displayAreaProvider.ToRect();
            // Subscribed here and removed in Dispose; the handler re-raises each calculator
            // property name on this view model.
            KeyboardSizeCalculator.Instance.PropertyChanged += KeyboardSizeCalculatorPropertyChangedHandler;

            // Creates _pages before the chained constructors add pages to it, and sets the default
            // flags and commands.
            InitializeProperties();
            _animationStopwatch = new Stopwatch();
            _keyboardOpenTimeStopwatch = new Stopwatch();
        }

        /// <summary>
        /// Pages are copied in enumeration order. RefreshImages then clears the cached images, so
        /// their first read builds them from pagePreviews.
        /// </summary>
        public KeyboardViewModel(IEnumerable<KeyboardPageViewModel> pages, WordPredictionViewModel wordPredictionViewModel, string language, ObservableCollection<Bitmap> pagePreviews, IDisplayAreaProvider displayAreaProvider, ISettingsStore settingsStore)
            : this(displayAreaProvider)
        {
            _settingsStore = settingsStore;
            foreach (KeyboardPageViewModel page in pages)
            {
                Pages.Add(page);
            }
            _pagePreviews = pagePreviews;
            _wordPredictionViewModel = wordPredictionViewModel;
            _language = language;

            RefreshImages();
        }

        /// <summary>
        /// Chains with a new WordPredictionViewModel, an empty language string and
        /// AnimationImageCache.DummyPreviews.
        /// </summary>
        public KeyboardViewModel(IEnumerable<KeyboardPageViewModel> pages, IDisplayAreaProvider displayAreaProvider, ISettingsStore settingsStore)
            : this(pages, new WordPredictionViewModel(), string.Empty, AnimationImageCache.DummyPreviews, displayAreaProvider, settingsStore)
        { }
        #endregion

        #region IKeyboardViewModel Members
        public event EventHandler<KeyPressSentEventArgs> KeyPressFromKeyViewModel;

        public event EventHandler<KeyCodeSentEventArgs> KeyCodeFromKeyboardModel;

        public event EventHandler<EventArgs> FirstPageOpened;

        public event EventHandler<EventArgs> KeyboardCloseRequested;

        /// <summary>
        /// Rebuilt on each enumeration from the keys of every page, so keys added later are
        /// included.
        /// </summary>
        public IEnumerable<KeyBase> AllStickyKeys
        {
            get { return Pages.SelectMany(page => page.Keys).Where(key => key.IsSticky).Select(key => key.Key); }
        }

        public IEnumerable<KeyBase> AllLockingKeys
        {
            get { return Pages.SelectMany(page => page.Keys).Where(key => key.IsLocking).Select(key => key.Key); }
        }

        public ObservableCollection<KeyboardPageViewModel> Pages
        {
            get { return _pages; }
        }

        public KeyboardPageViewModel CurrentPage
        {
            // Throws if Pages is empty, because _currentPageIndex starts at 0.
            get { return Pages[_currentPageIndex]; }
        }

        public WordPredictionViewModel PredictionViewModel
        {
            get { return _wordPredictionViewModel; }

            set
            {
                _wordPredictionViewModel = value;
                NotifyPropertyChanged(() => PredictionViewModel);
            }
        }

        public bool IsPredictionVisible
        {
            get { return _isPredictionVisible; }

            set
            {
                _isPredictionVisible = value;
                NotifyPropertyChanged(() => IsPredictionVisible);
            }
        }

        /// <summary>
        /// Chooses between animated page changes and an immediate switch in the page commands;
        /// OnAnimationCompleted reads it too.
        /// </summary>
        public bool ShowAnimation { get; set; }
        #endregion

        #region Public properties
        public ImageSource NextPagePreview
        {
            get
            {
                // Rebuilt after RefreshScreenshotImages sets the cache to null, so a page change
                // shows the neighbour of the new page.
                if (_nextPagePreview == null)
                {
                    _nextPagePreview = CreateNextPagePreview();
                }

                return _nextPagePreview;
            }
        }

        public ImageSource PreviousPagePreview
        {
            get
            {
                if (_previousPagePreview == null)
                {
                    _previousPagePreview = CreatePreviousPagePreview();
                }

                return _previousPagePreview;
            }
        }

        public ImageSource ImageToAnimate
        {
            get
            {
                if (_imageToAnimate == null)
                {
                    _imageToAnimate = CreateImageToAnimate();
                }

                return _imageToAnimate;
            }
        }

        public bool KeyboardVisible { get; set; }

        public bool AnimationVisible { get; set; }

        public bool OnKeyOutputVisible { get; set; }

        /// <summary>
        /// Each new state raises a change notification; the commands set AnimateLeft, AnimateRight
        /// or AnimateCenterSmooth, and completion sets AnimateCenter.
        /// </summary>
        public AnimationState AnimationStateToggle
        {
            get
            {
                return _animationState;
            }

            private set
            {
                _animationState = value;
                NotifyPropertyChanged(() => AnimationStateToggle);
            }
        }

        public ICommand NextPageCommand { get; private set; }

        public ICommand PreviousPageCommand { get; private set; }

        public ICommand CancelAnimationCommand { get; private set; }

        public ICommand FirstPageCommand { get; private set; }

        public bool IsShiftPressed { get; set; }
        #endregion

        #region Properties passed to the view.
        public Rect PreviousButtonOffScreenPart
        {
            get { return KeyboardSizeCalculator.PreviousButtonOffScreenPart; }
        }

        public Rect PreviousButtonScreenPart
        {
            get { return KeyboardSizeCalculator.PreviousButtonScreenPart; }
        }

        public Rect NextButtonOffScreenPart
        {
            get { return KeyboardSizeCalculator.NextButtonOffScreenPart; }
        }

        public Rect NextButtonScreenPart
        {
            get { return KeyboardSizeCalculator.NextButtonScreenPart; }
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Combines the language, the fixed text "dark" and the integer keyboard size; for example
        /// language "en" and size 2 give "en_dark_size2".
        /// </summary>
        public static string GetPreviewIdentifier(string language, ISettingsStore settingsStore)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}_{1}_size{2}", language, "dark", (int)settingsStore.GetValueOrDefault(GazeSelection.KeyboardSize));
        }

        #endregion

        #region Methods
        /// <summary>
        /// Model events are added with +=, so each call adds another subscription; key handlers are
        /// deduplicated by RegisterKeyboardKeyViewModel.
        /// </summary>
        public void AttachKeyboardModel(IKeyboardModel keyboardModel)
        {
            _keyboardModel = keyboardModel;
            _keyboardModel.KeyCodeSent += KeyboardModelKeyCodeSentHandler;
            _keyboardModel.PredictionsFromMindreadingEvent += KeyboardModelPredictionsFromMindreadingHandler;
            _keyboardModel.NextWordPredictionPageRequested += KeyboardModelOnNextWordPredictionPageRequested;
            _keyboardModel.PreviousWordPredictionPageRequested += KeyboardModelOnPreviousWordPredictionPageRequested;
            _keyboardModel.RegisterKeyboardViewModel(this);
            foreach (var k in Pages.SelectMany(p => p.Keys))
            {
                RegisterKeyboardKeyViewModel(k);
                k.KeyboardViewModel = this;
                // Sticky keys are cast to KeyboardStickyKeyViewModel so they can also register
                // with this view model.
                if (k.IsSticky)
                {
                    ((KeyboardStickyKeyViewModel)k).RegisterKeyboardViewModel(this);
                }
            }
            // Word prediction keys are registered as well, so their key presses reach
            // KeyPressFromKeyViewModel.
            foreach (var wordPredictionKeyViewModel in PredictionViewModel.Keys)
            {
                RegisterKeyboardKeyViewModel(wordPredictionKeyViewModel);
                wordPredictionKeyViewModel.KeyboardViewModel = this;
            }
        }

        public void NotifyKeyboardOpened()
        {
            // Starts the 500 ms window during which the next and previous commands do nothing.
            _keyboardOpenTimeStopwatch.Restart();
            EnsurePagePreviewsAreValid();
        }

        /// <summary>
        /// Fetches new previews only when the screen area, keyboard size or language file path
        /// differs from the values stored at the last fetch. The cache identifier uses the language
        /// given to the constructor, not the language path setting.
        /// </summary>
        public void EnsurePagePreviewsAreValid()
        {
            int newSize = (int)_settingsStore.GetValueOrDefault(Common.Settings.GazeSelectionSettings.KeyboardSize);
            string newLanguagePath = _settingsStore.GetValueOrDefault(Common.Settings.GazeSelectionSettings.KeyboardLanguageFilePath);
            if (!_workAreaForPagePreviews.Equals(KeyboardSizeCalculator.ScreenArea) ||
                _currentSizeForPagePreviews != newSize ||
                _currentLanguageForPagePreviews != newLanguagePath)
            {
                _pagePreviews = AnimationImageCache.GetPreviews(GetPreviewIdentifier(_language, _settingsStore), _pages, _displayAreaProvider);
                _workAreaForPagePreviews = KeyboardSizeCalculator.ScreenArea;
                _currentSizeForPagePreviews = newSize;
                _currentLanguageForPagePreviews = newLanguagePath;
                // Clears the cached images so bindings rebuild them from the new bitmaps.
                RefreshImages();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// _isDisposed is set even when disposeManaged is false; the Create methods then return
        /// null instead of drawing.
        /// </summary>
        protected virtual void Dispose(bool disposeManaged)
        {
            if (!_isDisposed)
            {
                if (disposeManaged)
                {
                    KeyboardSizeCalculator.Instance.PropertyChanged -= KeyboardSizeCalculatorPropertyChangedHandler;
                    // Relies on _keyboardModel having been set by AttachKeyboardModel.
                    DetachKeyboardModel();
                    if (_animationTimer != null)
                    {
                        _animationTimer.Dispose();
                    }
                }
            }

            _isDisposed = true;
        }
        #endregion

        #region Private methods
        private void KeyboardSizeCalculatorPropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Views bound to same-named properties here, such as NextButtonScreenPart, refresh
            // when the calculator changes.
            NotifyPropertyChanged(args.PropertyName);
        }

        private void RefreshImages()
        {
            RefreshScreenshotImages();
            RefreshAnimationImages();
        }

        private void RefreshScreenshotImages()
        {
            // Setting the caches to null and then notifying makes bindings read the getters, which
            // rebuild the images.
            _nextPagePreview = null;
            _previousPagePreview = null;
            NotifyPropertyChanged(() => NextPagePreview);
            NotifyPropertyChanged(() => PreviousPagePreview);
        }

        private void RefreshAnimationImages()
        {
            _imageToAnimate = null;
            NotifyPropertyChanged(() => ImageToAnimate);
        }

        /// <summary>
        /// Builds a strip as wide as the side button. The strip is filled with the background
        /// colour and shows the left part of the next page, starting margin pixels from its left
        /// edge. The index wraps: with 3 pages and current index 2 the next page is 0. Returns null
        /// when no preview exists for that index.
        /// </summary>
        private ImageSource CreateNextPagePreview()
        {
            if (_isDisposed)
            {
                return null;
            }

            int nextPageIndex = _currentPageIndex + 1;
            if (nextPageIndex >= Pages.Count)
            {
                nextPageIndex = 0;
            }

            if (nextPageIndex > _pagePreviews.Count - 1)
            {
                return null;
            }

            var nextPage = _pagePreviews[nextPageIndex];
            var pageWidth = KeyboardSizeCalculator.KeyboardSideButtonWidth;
            var margin = KeyboardSizeCalculator.MarginBetweenKeyboardPages;
            var height = KeyboardSizeCalculator.KeyboardPageHeight;

            ImageSource previewSource;
            using (var previewBitmap = new Bitmap(pageWidth, height))
            {
                using (var graphics = Graphics.FromImage(previewBitmap))
                using (var fillBrush = new SolidBrush(GetBackgroundColor()))
                {
                    graphics.FillRectangle(fillBrush, 0, 0, pageWidth, height);
                    // The page is drawn at full width and the bitmap clips it to pageWidth.
                    graphics.DrawImage(nextPage, margin, 0, nextPage.Width, height);
                }

                // The WPF image is taken before the using block disposes the GDI bitmap.
                previewSource = previewBitmap.ToBitmapSource();
            }

            return previewSource;
        }

        /// <summary>
        /// Mirror of CreateNextPagePreview: the previous page is drawn so its right edge ends
        /// margin pixels from the strip's right edge. The index wraps: at index 0 with 4 pages it
        /// becomes 3, and with no pages it stays 0.
        /// </summary>
        private ImageSource CreatePreviousPagePreview()
        {
            if (_isDisposed)
            {
                return null;
            }

            int previousPageIndex = _currentPageIndex - 1;
            if (previousPageIndex < 0)
            {
                int pageCountIfAtLeastOnePage = Pages.Count - 1;
                previousPageIndex = pageCountIfAtLeastOnePage < 0 ? 0 : pageCountIfAtLeastOnePage;
            }

            // With no previews this is 0 > -1, so null is returned.
            if (previousPageIndex > _pagePreviews.Count - 1)
            {
                return null;
            }

            var previousPage = _pagePreviews[previousPageIndex];
            var pageWidth = KeyboardSizeCalculator.KeyboardSideButtonWidth;
            var margin = KeyboardSizeCalculator.MarginBetweenKeyboardPages;
            var height = KeyboardSizeCalculator.KeyboardPageHeight;

            ImageSource previewSource;
            using (var previewBitmap = new Bitmap(pageWidth, height))
            {
                using (var graphics = Graphics.FromImage(previewBitmap))
                using (var fillBrush = new SolidBrush(GetBackgroundColor()))
                {
                    graphics.FillRectangle(fillBrush, 0, 0, pageWidth, height);
                    graphics.DrawImage(previousPage, pageWidth - margin - previousPage.Width, 0, previousPage.Width, height);
                }

                previewSource = previewBitmap.ToBitmapSource();
            }

            return previewSource;
        }

        /// <summary>
        /// Lays out five pages in a row with a margin between each: two before the current page,
        /// the current page in the middle, then two after. For example, a page width of 300 and a
        /// margin of 10 give a bitmap 5*300+4*10 = 1540 wide, and page i is drawn at x = i*310.
        /// </summary>
        private ImageSource CreateImageToAnimate()
        {
            if (_isDisposed)
            {
                return null;
            }

            if (_pagePreviews.Count == 0)
            {
                return null;
            }

            var pageWidth = KeyboardSizeCalculator.KeyboardPageWidth;
            var height = KeyboardSizeCalculator.KeyboardPageHeight;
            var margin = KeyboardSizeCalculator.MarginBetweenKeyboardPages;

            ImageSource imageSource;
            using (var pageBitmap = new Bitmap((5 * pageWidth) + (4 * margin), height))
            {
                using (var managedGraphics = Graphics.FromImage(pageBitmap))
                using (var fillBrush = new SolidBrush(GetBackgroundColor()))
                {
                    managedGraphics.FillRectangle(fillBrush, 0, 0, pageBitmap.Width, pageBitmap.Height);
                    for (int i = 0; i < 5; i++)
                    {
                        // i - 2 runs from -2 to 2, so slot 2 holds the current page.
                        managedGraphics.DrawImage(PagePreviewToToGdi(i - 2), i * (pageWidth + margin), 0, pageWidth, height);
                    }
                }

                imageSource = pageBitmap.ToBitmapSource();
                // Frozen so the image can be read from threads other than the one that created it.
                imageSource.Freeze();
            }

            return imageSource;
        }

        private void RegisterKeyboardKeyViewModel(KeyboardKeyViewModel k)
        {
            if (!_registeredKeyboardKeyViewModels.Contains(k))
            {
                _registeredKeyboardKeyViewModels.Add(k);
                k.KeyPressSent += KeyViewModelKeyPressSentHandler;
            }
        }

        private void UnregisterKeyboardKeyViewModel(KeyboardKeyViewModel k)
        {
            if (_registeredKeyboardKeyViewModels.Contains(k))
            {
                _registeredKeyboardKeyViewModels.Remove(k);
                k.KeyPressSent -= KeyViewModelKeyPressSentHandler;
            }
        }

        private void InitializeProperties()
        {
            _pages = new ObservableCollection<KeyboardPageViewModel>();
            KeyboardVisible = true;
            OnKeyOutputVisible = true;
            ShowAnimation = true;
            // Ignored while a timer is pending or within 500 ms of opening. With animation on, it
            // hides the keyboard, shows the animation and starts a 710 ms one-shot timer whose
            // state 1 is the direction passed to OnAnimationCompleted. With animation off, it
            // moves the page at once.
            NextPageCommand = new DelegateCommand(() =>
            {
                lock (_animationTimerLock)
                {
                    if (_animationTimer != null)
                    {
                        return;
                    }

                    if (ShowAnimation)
                    {
                        if (_keyboardOpenTimeStopwatch.ElapsedMilliseconds < 500)
                        {
                            return;
                        }

                        AnimationVisible = true;
                        NotifyPropertyChanged(() => AnimationVisible);
                        KeyboardVisible = false;
                        NotifyPropertyChanged(() => KeyboardVisible);

                        AnimationStateToggle = AnimationState.AnimateLeft;
                        // A period of Timeout.Infinite makes the timer fire once; the callback
                        // runs on a thread pool thread.
                        _animationTimer = new Timer(state => OnAnimationCompleted((int)state), 1, 710, Timeout.Infinite);
                        _animationStopwatch.Restart();
                    }
                    else
                    {
                        OnAnimationCompleted(1);
                    }
                }
            });
            PreviousPageCommand = new DelegateCommand(() =>
            {
                lock (_animationTimerLock)
                {
                    if (_animationTimer != null)
                    {
                        return;
                    }

                    if (ShowAnimation)
                    {
                        if (_keyboardOpenTimeStopwatch.ElapsedMilliseconds < 500)
                        {
                            return;
                        }

                        AnimationVisible = true;
                        NotifyPropertyChanged(() => AnimationVisible);
                        KeyboardVisible = false;
                        NotifyPropertyChanged(() => KeyboardVisible);

                        AnimationStateToggle = AnimationState.AnimateRight;
                        // Same flow as NextPageCommand, with direction -1 and AnimateRight.
                        _animationTimer = new Timer(state => OnAnimationCompleted((int)state), -1, 710, Timeout.Infinite);
                        _animationStopwatch.Restart();
                    }
                    else
                    {
                        OnAnimationCompleted(-1);
                    }
                }
            });
            // Cancels only within 250 ms of the animation start while a timer is pending. It
            // replaces that timer with a 260 ms timer with direction 0, so the page index stays
            // the same and the view slides back to centre.
            CancelAnimationCommand = new DelegateCommand(() =>
            {
                if (!ShowAnimation)
                {
                    return;
                }

                lock (_animationTimerLock)
                {
                    if (_animationStopwatch.ElapsedMilliseconds > 250)
                    {
                        return;
                    }

                    if (_animationTimer == null)
                    {
                        return;
                    }

                    _animationTimer.Dispose();
                    AnimationStateToggle = AnimationState.AnimateCenterSmooth;
                    _animationTimer = new Timer(state => OnAnimationCompleted((int)state), 0, 260, Timeout.Infinite);
                }
            });
            // Jumps to index 0 without animation, takes that page's rows as FirstPageRows, resizes
            // the prediction bar and calculator, shows the keyboard and raises FirstPageOpened.
            FirstPageCommand = new DelegateCommand(() =>
            {
                lock (_animationTimerLock)
                {
                    UpdateCurrentPageIndex(0);
                    KeyboardSizeCalculator.FirstPageRows = CurrentPage.Rows;
                    _wordPredictionViewModel.UpdateKeyboardSize(true);
                    KeyboardSizeCalculator.UpdateProperties();
                    NotifyPropertyChanged(() => CurrentPage);
                    KeyboardVisible = true;
                    NotifyPropertyChanged(() => KeyboardVisible);
                    AnimationVisible = false;
                    NotifyPropertyChanged(() => AnimationVisible);
                    RefreshImages();
                    AnimationStateToggle = AnimationState.AnimateCenter;
                    FirstPageOpened?.Invoke(this, new EventArgs());
                }
            });
        }

        /// <summary>
        /// No bounds check: callers pass 0 or an index already wrapped into range. The calculator
        /// gets the new page's rows before the page recalculates its size.
        /// </summary>
        private void UpdateCurrentPageIndex(int newIndex)
        {
            _currentPageIndex = newIndex;
            KeyboardSizeCalculator.Rows = CurrentPage.Rows;
            CurrentPage.UpdateKeyboardSize(true);
        }

        private void OnAnimationCompleted(int direction)
        {
            lock (_animationTimerLock)
            {
                // Clearing the field lets the next and previous commands start a new animation.
                if (_animationTimer != null)
                {
                    _animationTimer.Dispose();
                    _animationTimer = null;
                }

                if (direction != 0)
                {
                    var newIndex = _currentPageIndex + direction;
                    // Wraps both ways: with 4 pages, index 0 and direction -1 give (-1+4)%4 = 3,
                    // and index 3 and direction 1 give 4%4 = 0.
                    newIndex = (newIndex + Pages.Count) % Pages.Count;
                    UpdateCurrentPageIndex(newIndex);
                    NotifyPropertyChanged(() => CurrentPage);
                }

                RefreshScreenshotImages();

                // With animation off, only the page index and preview images change. Visibility
                // flags are left as they are.
                if (ShowAnimation)
                {
                    KeyboardVisible = true;
                    NotifyPropertyChanged(() => KeyboardVisible);
                    AnimationVisible = false;
                    NotifyPropertyChanged(() => AnimationVisible);
                    RefreshAnimationImages();
                    AnimationStateToggle = AnimationState.AnimateCenter;
                }
            }
        }

        private System.Drawing.Color GetBackgroundColor()
        {
            // Uses the top-left pixel of the first preview as the fill colour, or black when there
            // are no previews.
            return _pagePreviews.Any() ? _pagePreviews.First().GetPixel(0, 0) : System.Drawing.Color.Black;
        }

        private System.Drawing.Image PagePreviewToToGdi(int diff)
        {
            // Adding 2 * Pages.Count keeps the sum non-negative for diff down to -2; for example,
            // with 3 pages, index 0 and diff -2 give (0-2+6)%3 = 1. The result indexes
            // _pagePreviews, so it must hold at least as many bitmaps as Pages.
            return _pagePreviews[(_currentPageIndex + diff + (2 * Pages.Count)) % Pages.Count];
        }

        private void KeyViewModelKeyPressSentHandler(object sender, KeyPressSentEventArgs e)
        {
            var keyPressList = e.KeyPressSequence.ToList();
            // A close is requested only when the setting is on and the sequence holds exactly one
            // press with ScanCodeInt 28; that press is then not forwarded.
            if (_settingsStore.GetValueOrDefault(GazeSelection.CloseKeyboardOnEnterClick) && keyPressList.Count == 1 && keyPressList[0].ScanCodeInt == 28)
            {
                KeyboardCloseRequested.Raise(this, new EventArgs());
                return;
            }

            // Forwarded with the original key view model as sender.
            KeyPressFromKeyViewModel?.Invoke(sender, e);
        }

        private void KeyboardModelKeyCodeSentHandler(object sender, KeyCodeSentEventArgs e)
        {
            // KeyDown sets the flag and any other event for either shift key clears it; the event
            // is then re-raised with this view model as sender.
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                IsShiftPressed = e.KeyEvent == KeyMessage.KeyDown;
            }

            KeyCodeFromKeyboardModel?.Invoke(this, e);
        }

        private void KeyboardModelPredictionsFromMindreadingHandler(object sender, PredictionsSentEventArgs predictionsSentEventArgs)
        {
            _wordPredictionViewModel.UpdatePredictions(predictionsSentEventArgs.Predictions);
        }

        private void KeyboardModelOnNextWordPredictionPageRequested(object sender, EventArgs eventArgs)
        {
            _wordPredictionViewModel.SetNextWordPredictionsPage();
        }

        private void KeyboardModelOnPreviousWordPredictionPageRequested(object sender, EventArgs eventArgs)
        {
            _wordPredictionViewModel.SetPreviousWordPredictionsPage();
        }

        /// <summary>
        /// Removes the model handlers, then clears each key's link and handler both directly and
        /// through UnregisterKeyboardKeyViewModel, so the set and the subscriptions stay in step.
        /// Finally each page removes its own listeners.
        /// </summary>
        private void DetachKeyboardModel()
        {
            _keyboardModel.PreviousWordPredictionPageRequested -= KeyboardModelOnPreviousWordPredictionPageRequested;
            _keyboardModel.NextWordPredictionPageRequested -= KeyboardModelOnNextWordPredictionPageRequested;
            _keyboardModel.PredictionsFromMindreadingEvent -= KeyboardModelPredictionsFromMindreadingHandler;
            _keyboardModel.KeyCodeSent -= KeyboardModelKeyCodeSentHandler;
            _keyboardModel.UnregisterKeyboardViewModel(this);
            foreach (var k in Pages.SelectMany(p => p.Keys))
            {
                k.KeyboardViewModel = null;
                k.KeyPressSent -= KeyViewModelKeyPressSentHandler;
                UnregisterKeyboardKeyViewModel(k);
                if (k.IsSticky)
                {
                    ((KeyboardStickyKeyViewModel)k).UnregisterKeyboardViewModel(this);
                }
            }

            foreach (var wordPredictionKeyViewModel in PredictionViewModel.Keys)
            {
                wordPredictionKeyViewModel.KeyboardViewModel = null;
                wordPredictionKeyViewModel.KeyPressSent -= KeyViewModelKeyPressSentHandler;
                UnregisterKeyboardKeyViewModel(wordPredictionKeyViewModel);
            }

            foreach (var pageViewModel in Pages)
            {
                pageViewModel.UnregisterEventListeners();
            }
        }
        #endregion
    }
}
