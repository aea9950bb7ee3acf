namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Specify user's gender.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is 0, the default value of an unset Gender.
        /// </summary>
        Unknown,
        Male,
        Female,
    }
}
