namespace VALVIDOR.Ads2
{
    /// <summary>
    /// 广告类型 (parsed from the setting files, ignoring case)
    /// </summary>
    public enum kAdType
    {
        Unknown,
        Banner,
        Interstitial,
        Video,
    }

    /// <summary>
    /// 广告平台 (parsed from the setting files, ignoring case)
    /// </summary>
    public enum kAdPlatform
    {
        Unknown,
        Admob,
        IronSrc,
        UnityAds,
        Facebook,
        Mintegral,
    }

    /// <summary>
    /// 横幅广告位置
    /// </summary>
    public enum kAdBannerPosition
    {
        top,
        bottom,
    }
}
