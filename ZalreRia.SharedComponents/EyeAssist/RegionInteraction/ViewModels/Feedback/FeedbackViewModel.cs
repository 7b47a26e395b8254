using System;
using System.ComponentModel;
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Feedback;
using ZalreRia.SharedComponents.Utilities;

namespace ZalreRia.EyeAssist.RegionInteraction.ViewModels.Feedback
{
    /// <summary>
    /// The feedback shown over the eye-tracked screen: which feedback view is in focus, and the
    /// screen's bounds in pixels, kept up to date when the eye-tracked screen changes.
    /// </summary>
    public class FeedbackViewModel : DisposableBase, INotifyPropertyChanged
    {
        private readonly IEyeTrackedScreenProvider _eyeTrackedScreenProvider;
        private IFeedbackView _focusFeedback;
        private Rect _screenBounds;

        public FeedbackViewModel(IEyeTrackedScreenProvider eyeTrackedScreenProvider)
        {
            _eyeTrackedScreenProvider = eyeTrackedScreenProvider;
            _eyeTrackedScreenProvider.EyeTrackedScreenChanged += OnEyeTrackedScreenChanged;
            UpdateScreenBounds();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IFeedbackView FocusFeedback
        {
            get { return _focusFeedback; }
            set
            {
                _focusFeedback = value;
                OnPropertyChanged("FocusFeedback");
            }
        }

        public Rect ScreenBounds
        {
            get { return _screenBounds; }
            private set
            {
                _screenBounds = value;
                OnPropertyChanged("ScreenBounds");
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _eyeTrackedScreenProvider.EyeTrackedScreenChanged -= OnEyeTrackedScreenChanged;
            }
        }

        private void OnEyeTrackedScreenChanged(object sender, ScreenChangedEventArgs e)
        {
            UpdateScreenBounds();
        }

        private void UpdateScreenBounds()
        {
            var screen = _eyeTrackedScreenProvider.EyeTrackedScreen;
            if (screen != null)
            {
                ScreenBounds = new Rect(screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
