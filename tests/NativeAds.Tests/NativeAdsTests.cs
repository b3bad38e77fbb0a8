using Android.Runtime;
using Com.Applovin.Adview;
using Com.Applovin.Impl.Sdk.AD;
using Com.Applovin.NativeAds;
using Com.Applovin.Sdk;
using JavaVM;
using JavaVM.AppLovin;
using Xunit;

public class NativeAdsTests
{
    static T Bind<T>(JObject java) where T : class, IJavaObject => Java.Lang.Object.GetObject<T>(Vm.Ref(java), JniHandleOwnership.TransferLocalRef)!;

    static NativeAd Ad(long id, string image, string? video) => new() {
        AdId = id, Title = $"T{id}", Description = $"D{id}", Caption = $"C{id}", Cta = $"A{id}", StarRating = id / 2f,
        IconUrl = $"https://x.test/{id}/i.png", ImageUrl = image, VideoUrl = video,
        VideoStartTrackingUrl = $"https://t.test/{id}/s", VideoEndTrackingUrl = $"https://t.test/{id}/e?k=1" };

    [Fact]
    public void LoadsAdsWithTheirFields_AndFailsForABadCount()
    {
        var service = Bind<IAppLovinNativeAdService>(new NativeAdService("z1", Ad(1, "https://x.test/1.jpg", null), Ad(2, "https://x.test/2.jpg", "https://x.test/2.mp4")));
        IList<IAppLovinNativeAd>? ads = null;
        var errors = new List<int>();
        // The three loads fail, succeed and fail in turn. Count 0 gives InvalidCount, count 2
        // empties the two-ad queue, and LoadNextAd then finds nothing left and gets NoFill. So
        // errors holds [-1, 204], and ads keeps the pair from the middle call.
        service.LoadNativeAds(0, (s, e) => ads = e.P0, (s, e) => errors.Add(e.P0));
        service.LoadNativeAds(2, (s, e) => { Assert.Same(service, s); ads = e.P0; }, (s, e) => errors.Add(e.P0));
        service.LoadNextAd((s, e) => ads = e.P0, (s, e) => errors.Add(e.P0));

        Assert.Equal([ErrorCodes.InvalidCount, ErrorCodes.NoFill], errors);
        Assert.Equal(2, ads!.Count);
        // exactMatch false lets the wrapper be any type derived from NativeAdImpl.
        var ad = Assert.IsType<NativeAdImpl>(ads[1], exactMatch: false);
        // ZoneId is "z1" because Ad leaves it null and the service fills it in on load.
        Assert.Equal((2L, "z1", "T2", "D2", "C2", "A2", 1f), (ad.AdId, ad.ZoneId, ad.Title, ad.DescriptionText, ad.CaptionText, ad.CtaText, ad.StarRating));
        Assert.Equal(("https://x.test/2/i.png", "https://x.test/2.jpg", "https://x.test/2.mp4"), (ad.IconUrl, ad.ImageUrl, ad.VideoUrl));
        Assert.Equal("https://t.test/2/s", ad.VideoStartTrackingUrl);
        // The URL already has a '?', so the view parameters are joined with '&'.
        Assert.Equal("https://t.test/2/e?k=1&pv=50&fp=false", ((IAppLovinNativeAd)ad).GetVideoEndTrackingUrl(50, false));
        Assert.Equal(["https://x.test/2/", "https://x.test/"], ad.ResourcePrefixes);
        Assert.Null(ads[0].VideoUrl);
    }

    [Fact]
    public void PrecachesImagesAndVideo_AndReportsFailures()
    {
        // The second ad fails both precaches: "no-url" is not an absolute URI, and ftp is not
        // http(s).
        var service = Bind<IAppLovinNativeAdService>(new NativeAdService("z2", Ad(1, "https://x.test/1.jpg", "https://x.test/1.mp4"), Ad(2, "no-url", "ftp://x.test/2.mp4")));
        IList<IAppLovinNativeAd> ads = [];
        service.LoadNativeAds(2, (s, e) => ads = e.P0!);
        var events = new List<string>();
        foreach (var ad in ads)
            service.PrecacheResources(ad, (s, e) => events.Add($"images {e.P0.AdId}"), (s, e) => events.Add($"video {e.P0.AdId}"),
                (s, e) => events.Add($"image failed {e.P0.AdId} {e.P1}"), (s, e) => events.Add($"video failed {e.P0.AdId} {e.P1}"));

        // Each ad reports its images before its video, and the failures carry -201 and -202.
        Assert.Equal(["images 1", "video 1", "image failed 2 -201", "video failed 2 -202"], events);
        Assert.Equal((true, true, false, false), (ads[0].IsImagePrecached, ads[0].IsVideoPrecached, ads[1].IsImagePrecached, ads[1].IsVideoPrecached));
        // The cache path is the fixed prefix plus the host "x.test", plus the path "/1.jpg" with
        // its '/' turned into '_'.
        Assert.Equal("file:///data/applovin/cache/x.test_1.jpg", ads[0].ImageUrl);
        // The source getter still returns the server URL after the cached one has replaced
        // ImageUrl.
        Assert.Equal("https://x.test/1.jpg", ((NativeAdImpl)ads[0]).SourceImageUrl);
    }

    [Fact]
    public void AdViewControllerCallsReachTheController()
    {
        var controller = Bind<IAdViewController>(new AdViewController());
        var size = new AppLovinAdSize();
        controller.InitializeAdView(new AppLovinAdView(), new Android.Content.Context(), size, "banner", new AppLovinSdk(), null);
        Assert.Equal("banner", controller.ZoneId);
        Assert.Same(size, controller.Size);
        Assert.False(controller.IsAdReadyToDisplay);

        controller.SetAdLoadListener(new Listener());
        controller.OnAttachedToWindow();
        controller.LoadNextAd();
        // One Listener works as the rendered ad because it also implements IAppLovinAd. The
        // non-null zone replaces "banner".
        controller.RenderAd(new Listener(), "banner2");
        controller.Pause();
        controller.ExpandAd(new Android.Graphics.PointF(1, 2));
        Assert.True(controller.IsAdReadyToDisplay);
        Assert.Equal("banner2", controller.ZoneId);
        // The ad shows as its Java toString, and the point as its peer's text. Only the load
        // listener is listed.
        Assert.Matches(@"^zone=banner2 ad=crc64\.Listener@\w+ loads=1 paused attached expanded at PointF\(1, 2\) listeners=load$", controller.ToString());

        controller.Resume();
        controller.ContractAd();
        controller.Destroy();
        Assert.False(controller.IsAdReadyToDisplay);
        // Destroy clears the ad, so the controller is no longer ready to display, and the text
        // gains the destroyed suffix.
        Assert.Contains("running attached contracted listeners=load destroyed", controller.ToString());
    }

    class Listener : Java.Lang.Object, IAppLovinAdLoadListener, IAppLovinAd { }
}
