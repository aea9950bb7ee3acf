namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Positions within the view of a banner ad.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Members take implicit values 0 to 6 in declared order.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }
}
