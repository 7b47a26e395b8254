namespace Tobii.EyeTracking
{
    /// <summary>
    /// The pay-per-use state of an eye tracker: whether gaze data needs an authorization and in
    /// which realm the key for it lies.
    /// </summary>
    public sealed class DranemexPpuInfo
    {
        /// <summary>
        /// Pay-per-use disabled, realm 0.
        /// </summary>
        public static readonly DranemexPpuInfo Empty = new DranemexPpuInfo(false, 0);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isPpuEnabled"> Whether the eye tracker needs an authorization </param>
        /// <param name="realmId"> The realm the authorization key belongs to </param>
        public DranemexPpuInfo(bool isPpuEnabled, int realmId)
        {
            IsPpuEnabled = isPpuEnabled;
            RealmId = realmId;
        }

        /// <summary>
        /// Whether the eye tracker needs an authorization
        /// </summary>
        public bool IsPpuEnabled { get; private set; }

        /// <summary>
        /// The realm the authorization key belongs to
        /// </summary>
        public int RealmId { get; private set; }
    }
}
