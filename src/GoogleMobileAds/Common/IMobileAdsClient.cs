namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Handles initialization of the Google mobile ads SDK.
    /// </summary>
    public interface IMobileAdsClient
    {
        /// <summary>
        /// Initializes the Google mobile ads SDK.
        /// </summary>
        /// <param name="appId">The Google Mobile Ads application Id.</param>
        void Initialize(string appId);

        /// <summary>
        /// Sets the volume level of ad sounds and videos for all ad requests made within this
        /// application.
        /// </summary>
        /// <param name="volume">The desired volume level. The value must be in the range
        /// [0.0, 1.0].</param>
        /// <exception cref="System.ArgumentOutOfRangeException">In the event the volume is not in
        /// the expected range.</exception>
        void SetApplicationVolume(float volume);

        /// <summary>
        /// Sets whether ad sounds and videos are muted for all ad requests made within this
        /// application.
        /// </summary>
        /// <param name="muted">A `bool` value indicating if all ad sounds and videos should be
        /// muted, or not.</param>
        void SetApplicationMuted(bool muted);

        /// <summary>
        /// Sets whether ad requests initiated by this instance of UnityAds SDK should be optimized
        /// for apps that are tagged for pause on background. A value of `true` allows for better
        /// monetization for apps that are tagged for pause on background. By default, ad requests
        /// are not optimized for pause on background. Only pass in `true` if the app has also been
        /// configured for pausing on background. This method will not have any effect on platforms
        /// other than iOS or for versions of Unity below 4.6.0.
        /// </summary>
        /// <param name="pause"> If set to <c>true</c>, ad requests will be optimized for pause
        /// on background.</param>
        void SetiOSAppPauseOnBackground(bool pause);
    }
}
