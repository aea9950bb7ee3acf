namespace GoogleMobileAds.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// A client for interfacing with the custom native ad template.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Platform bridge exposing a loaded custom template ad's assets, clicks and impressions.
        /// </summary>
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
