// Stand-in of the AppLovin SDK's Java side (com.applovin.*) on the Java VM stand-in: the native-ad
// service loading and precaching ads, NativeAdImpl's Java object holding an ad's fields, and the
// ad-view controller. Plain: ads come from the inventory that the caller hands to the service,
// precaching downloads nothing (an http(s) URL counts as cached), and listeners are called at once.
using JavaVM;

namespace JavaVM.AppLovin;

/// <summary>The error codes this stand-in reports.</summary>
public static class ErrorCodes
{
    public const int InvalidCount = -1, NoFill = 204, ImagePrecacheFailed = -201, VideoPrecacheFailed = -202;
}

/// <summary>com.applovin.impl.sdk.ad.NativeAdImpl: an ad's fields as its server sent them.</summary>
public class NativeAd() : JObject("com/applovin/impl/sdk/ad/NativeAdImpl", "com/applovin/nativeAds/AppLovinNativeAd")
{
    public long AdId;
    public float StarRating;
    public string? ZoneId, Title, Description, Caption, Cta, IconUrl, ImageUrl, VideoUrl, StarRatingImageUrl,
        ClCode, VideoStartTrackingUrl, VideoEndTrackingUrl;
    public bool ImagePrecached, VideoPrecached;
    public int Impressions, Clicks;
    string? cachedIcon, cachedImage, cachedVideo;

    public long getAdId() => AdId;
    public string? getZoneId() => ZoneId;
    public string? getTitle() => Title;
    public string? getDescriptionText() => Description;
    public string? getCaptionText() => Caption;
    public string? getCtaText() => Cta;
    public string? getClCode() => ClCode;
    public float getStarRating() => StarRating;
    public void setStarRating(float rating) => StarRating = rating;
    public string? getIconUrl() => cachedIcon ?? IconUrl;
    public void setIconUrl(string? url) => cachedIcon = url;
    public string? getImageUrl() => cachedImage ?? ImageUrl;
    public void setImageUrl(string? url) => cachedImage = url;
    public string? getVideoUrl() => cachedVideo ?? VideoUrl;
    public void setVideoUrl(string? url) => cachedVideo = url;
    public string? getSourceIconUrl() => IconUrl;
    public string? getSourceImageUrl() => ImageUrl;
    public string? getSourceVideoUrl() => VideoUrl;
    public string? getSourceStarRatingImageUrl() => StarRatingImageUrl;
    public bool isImagePrecached() => ImagePrecached;
    public bool isVideoPrecached() => VideoPrecached;
    public string? getVideoStartTrackingUrl() => VideoStartTrackingUrl;
    public string? getVideoEndTrackingUrl(int percentViewed, bool firstPlay) => VideoEndTrackingUrl == null ? null
        : $"{VideoEndTrackingUrl}{(VideoEndTrackingUrl.Contains('?') ? '&' : '?')}pv={percentViewed}&fp={firstPlay.ToString().ToLowerInvariant()}";
    public Java.Util.ArrayList getResourcePrefixes() =>
        new(new[] { IconUrl, ImageUrl, VideoUrl }.OfType<string>().Select(u => u[..(u.LastIndexOf('/') + 1)]).Distinct());
    public void launchClickTarget(JObject? context) => Clicks++;
    public void trackImpression() => Impressions++;
    public void trackImpression(JObject? postbackListener) => Impressions++;
}

/// <summary>com.applovin.nativeAds.AppLovinNativeAdService for one zone, serving the ads it was given.</summary>
public class NativeAdService(string zoneId, params NativeAd[] inventory)
    : JObject("com/applovin/impl/sdk/NativeAdServiceImpl", "com/applovin/nativeAds/AppLovinNativeAdService")
{
    const string Ad = "(Lcom/applovin/nativeAds/AppLovinNativeAd;";
    readonly Queue<NativeAd> ads = new(inventory);

    public void loadNativeAds(int count, JObject listener)
    {
        if (count < 1 || count > ads.Count) {
            listener.Call("onNativeAdsFailedToLoad", "(I)V", count < 1 ? ErrorCodes.InvalidCount : ErrorCodes.NoFill);
            return;
        }
        var loaded = Enumerable.Range(0, count).Select(_ => { var ad = ads.Dequeue(); ad.ZoneId ??= zoneId; return ad; }).ToList();
        listener.Call("onNativeAdsLoaded", "(Ljava/util/List;)V", new Java.Util.ArrayList(loaded));
    }

    public void loadNextAd(JObject listener) => loadNativeAds(1, listener);

    public void precacheResources(NativeAd ad, JObject listener)
    {
        if (Cached(ad.IconUrl) is { } icon && Cached(ad.ImageUrl) is { } image) {
            ad.setIconUrl(icon); ad.setImageUrl(image); ad.ImagePrecached = true;
            listener.Call("onNativeAdImagesPrecached", Ad + ")V", ad);
        } else listener.Call("onNativeAdImagePrecachingFailed", Ad + "I)V", ad, ErrorCodes.ImagePrecacheFailed);
        if (ad.VideoUrl == null) return;
        if (Cached(ad.VideoUrl) is { } video) {
            ad.setVideoUrl(video); ad.VideoPrecached = true;
            listener.Call("onNativeAdVideoPreceached", Ad + ")V", ad);
        } else listener.Call("onNativeAdVideoPrecachingFailed", Ad + "I)V", ad, ErrorCodes.VideoPrecacheFailed);
    }

    static string? Cached(string? url) => Uri.TryCreate(url, UriKind.Absolute, out var u) && u.Scheme is "http" or "https"
        ? "file:///data/applovin/cache/" + u.Host + u.AbsolutePath.Replace('/', '_') : null;
}

/// <summary>com.applovin.adview.AdViewController: keeps what its view is told; toString() shows it.</summary>
public class AdViewController() : JObject("com/applovin/impl/adview/AdViewControllerImpl", "com/applovin/adview/AdViewController")
{
    JObject? size, ad, point;
    string? zone;
    int loads;
    bool paused, attached, destroyed;
    readonly SortedSet<string> listeners = [];

    public void initializeAdView(JObject? view, JObject? context, JObject? adSize, string? zoneId, JObject? sdk, JObject? attrs) { size = adSize; zone = zoneId; }
    public JObject? getSize() => size;
    public string? getZoneId() => zone;
    public bool isAdReadyToDisplay() => ad != null && !destroyed;
    public void loadNextAd() => loads++;
    public void renderAd(JObject? newAd) => ad = newAd;
    public void renderAd(JObject? newAd, string? zoneId) { ad = newAd; zone = zoneId ?? zone; }
    public void pause() => paused = true;
    public void resume() => paused = false;
    public void onAttachedToWindow() => attached = true;
    public void onDetachedFromWindow() => attached = false;
    public void expandAd(JObject? at) => point = at;
    public void contractAd() => point = null;
    public void destroy() { destroyed = true; ad = null; }
    public void setAdClickListener(JObject? l) => Listen("click", l);
    public void setAdDisplayListener(JObject? l) => Listen("display", l);
    public void setAdLoadListener(JObject? l) => Listen("load", l);
    public void setAdViewEventListener(JObject? l) => Listen("event", l);
    void Listen(string kind, JObject? l) { if (l == null) listeners.Remove(kind); else listeners.Add(kind); }

    public override string toString() =>
        $"zone={zone} ad={ad?.toString() ?? "none"} loads={loads} {(paused ? "paused" : "running")} {(attached ? "attached" : "detached")}"
        + $" {(point == null ? "contracted" : $"expanded at {point.Peer}")} listeners={string.Join('+', listeners)}{(destroyed ? " destroyed" : "")}";
}
