namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Types of native ads provided by Google.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// As the only member, CustomTemplate equals the default value 0.
        /// </summary>
        CustomTemplate
    }
}
