/*
 * Drives a live preview of eye-interaction feedback. A simulate click either runs a dwell progress
 * animation lasting the view model's dwell time or goes straight to the activation-box animation,
 * and each completion handler chains to the next step, ending in a reset of the indicator. The
 * _animationInProgress flag blocks new simulations from the start of a run until
 * ResetDwellFeedback clears it. Resets also happen on construction, on Loaded and on
 * activation-method changes, while view-model changes to either feedback type reselect the
 * indicator template. Color choice and default-versus-app editing are written back to the view
 * model.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.EyeControlOptions.PresentationLogic;
using System.Windows.Media.Animation;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Panels
{
    /// <summary>
    /// Interaction logic for InteractionPanel.xaml
    /// </summary>
    public partial class InteractionPanel : HeaderPanel
    {
        private AnimationTimeline _anim;
        private bool _animationInProgress;

        public InteractionPanel(InteractionViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
            // Reset runs both now and on Loaded, so the indicator is prepared at construction and
            // again once the panel is shown.
            Loaded += OnLoaded;
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
            ResetDwellFeedback();

        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ResetDwellFeedback();
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only these two property names switch templates; BeginInvoke queues the switch on the
            // indicator's dispatcher instead of running it inside the change notification.
            if (e.PropertyName == "DwellFeedbackType" || e.PropertyName == "StaticFeedbackType")
            {
                if (ViewModel.ActivationMethod == ActivationMethod.Dwell)
                {
                    _feedbackIndicator.Dispatcher.BeginInvoke(new Action(_feedbackIndicator.SelectDwellTemplate));
                }
                else
                {
                    _feedbackIndicator.Dispatcher.BeginInvoke(new Action(_feedbackIndicator.SelectStaticTemplate));
                }
            }
        }

        public override string Title
        {
            get { return (string)FindResource("OptionsPanel_InteractionTitle"); }
        }

        public override string Info
        {
            get { return (string)FindResource("OptionsPanel_InteractionInfo"); }
        }

        public override BitmapImage Image
        {
            get { return (BitmapImage)FindResource("InteractionImage"); }
        }

        protected InteractionViewModel ViewModel
        {
            get { return (InteractionViewModel)base.ViewModel; }
        }

        private void PerformDwellAnimation()
        {
            // Check if dwell feedback object has been loaded.
            if (_feedbackIndicator != null)
            {
                // Repeated simulate clicks are ignored while a run is active, because only
                // ResetDwellFeedback clears this flag.
                if (!_animationInProgress)
                {
                    _animationInProgress = true;
                    _feedbackIndicator.StopDwellAnimation();
                    // Stopping and zeroing first gives each simulation a fresh start; the duration
                    // comes from DwellTimeMs, so a value of 800 yields an 800 ms animation.
                    _feedbackIndicator.DwellProgress = 0;

                    if (ViewModel.ActivationMethod == ActivationMethod.Dwell)
                    {
                        _anim = 
                            _feedbackIndicator.BeginDwellAnimation(TimeSpan.FromMilliseconds(ViewModel.DwellTimeMs),
                                                                   1.0, OnActivationAnimationCompleted);
                    }
                    else
                    {
                        // Non-dwell methods skip the progress stage and show the activation box
                        // directly.
                        AnimateActivationBox();
                    }
                }
            }
        }

        private void ResetDwellFeedback()
        {
            // In dwell mode the indicator is hidden, then shown again after a half-second pause;
            // other modes switch to the static template at once.
            if(ViewModel.ActivationMethod == ActivationMethod.Dwell)
            {
                _feedbackIndicator.StopDwellAnimation();
                _feedbackIndicator.Visibility = Visibility.Hidden;
                // Action.BeginInvoke runs the sleep on a thread-pool thread so the UI thread is
                // not blocked, and the UI update is sent back through Dispatcher.
                new Action(() =>
                {
                        Thread.Sleep(500);
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The mode is read again because it may have changed during the wait;
                            // dwell rests at 0.75 progress as a preview, otherwise progress is 0.
                            _feedbackIndicator.DwellProgress = ViewModel.ActivationMethod == ActivationMethod.Dwell ? 0.75d : 0d;
                            if (ViewModel.ActivationMethod == ActivationMethod.Dwell)
                            {
                                _feedbackIndicator.SelectDwellTemplate();
                            }
                            else
                            {
                                _feedbackIndicator.SelectStaticTemplate();
                            }
                            _feedbackIndicator.Visibility = Visibility.Visible;

                            // Clearing the flag only after the delayed update means no new
                            // simulation can start until the indicator is visible again.
                            _animationInProgress = false;
                        }));
                }).BeginInvoke(null, null);        
            }
            else
            {
                _feedbackIndicator.SelectStaticTemplate();
                _animationInProgress = false;
            }
        }

        private void OnFeedbackColorClick(object sender, RoutedEventArgs e)
        {
            using (ColorDialog colorDialog = new ColorDialog())
            {
                if (colorDialog.ShowDialog() == DialogResult.OK)
                {
                    // The WinForms dialog returns a System.Drawing color, so its alpha, red, green
                    // and blue values are copied into a WPF color for the brush.
                    ViewModel.FeedbackBrush = new SolidColorBrush(Color.FromArgb(colorDialog.Color.A,
                                                                                 colorDialog.Color.R,
                                                                                 colorDialog.Color.G,
                                                                                 colorDialog.Color.B));
                }
            }
        }

        private void OnAppRadioButtonChecked(object sender, RoutedEventArgs e)
        {
            // Both radio buttons share this handler; the default button sets default editing to
            // true, and any other sender sets it to false.
            ViewModel.IsEditingDefaultSettings = sender == defaultRadioButton;
        }

        private void OnActivationAnimationCompleted(object sender, EventArgs e)
        {
            if(_anim != null)
            {
                // Unhooks this handler from the finished timeline before _anim is replaced by the
                // activation-box animation.
                _anim.Completed -= OnActivationAnimationCompleted;
            }
            
            // When no activation box is shown, the run ends with a reset.
            if (!AnimateActivationBox())
            {
                ResetDwellFeedback();
            }
        }

        private bool AnimateActivationBox()
        {
            // ShowActivationBox is nullable; both null and false fall through to the reset and a
            // false result.
            if (_feedbackIndicator != null && _feedbackIndicator.FeedbackSettings.ShowActivationBox != null)
            {
                if (_feedbackIndicator.FeedbackSettings.ShowActivationBox.Value)
                {
                    _feedbackIndicator.SelectTemplateByName("ActivationBox");
                    // The box animation lasts a fixed 1000 ms, regardless of the dwell time.
                    _anim = _feedbackIndicator.BeginDwellAnimation(TimeSpan.FromMilliseconds(1000),
                                                                  0.2, OnActivationBoxAnimationCompleted);

                    return true;
                }
            }

            ResetDwellFeedback();
            return false;
        }

        private void OnActivationBoxAnimationCompleted(object sender, EventArgs e)
        {
            if(_anim != null)
            {
                // Detaches from the finished box timeline before the reset ends the run.
                _anim.Completed -= OnActivationBoxAnimationCompleted;
            }

            ResetDwellFeedback();
        }

        private void OnSimulateClick(object sender, RoutedEventArgs e)
        {
            PerformDwellAnimation();
        }

        private void ActivationMethodSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check skips the reset when the selection event fires before the indicator
            // field is set.
            if(_feedbackIndicator != null)
            {
                ResetDwellFeedback();
            }
        }
    }
}
