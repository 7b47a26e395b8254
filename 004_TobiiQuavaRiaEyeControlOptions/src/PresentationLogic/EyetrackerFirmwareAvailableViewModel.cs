namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    /// <summary>
    /// Contains properties to be shared for all "Check for firmware" functionality
    /// </summary>
    public class EyetrackerFirmwareAvailableViewModel : ViewModelBase
    {
        #region

        private bool _doNotShowAgain;

        #endregion

        #region

        /// <summary>
        /// Gets or sets DoNotShowAgain
        /// </summary>
        public bool DoNotShowAgain
        {
            get
            {
                return _doNotShowAgain;
            }

            set
            {
                _doNotShowAgain = value;
                OnPropertyChanged("DoNotShowAgain");
            }
        }

        #endregion

        #region

        /// <summary>
        /// Does nothing.
        /// </summary>
        public override void Load()
        {
        }

        #endregion

        #region

        /// <summary>
        /// Does nothing.
        /// </summary>
        public override void Apply()
        {
        }

        #endregion

        #region

        /// <summary>
        /// Does nothing.
        /// </summary>
        public override void Revert()
        {
        }

        #endregion
    }
}
