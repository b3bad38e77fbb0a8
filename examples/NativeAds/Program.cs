// The caller's part of the native-ads binding: the SDK (here its stand-in, stubs/JavaVM) hands over its
// native-ad service; everything after that goes through the binding's C# classes.
using Android.Runtime;
using Com.Applovin.Adview;
using Com.Applovin.NativeAds;
using Com.Applovin.Sdk;
using JavaVM;
using JavaVM.AppLovin;

// Three ads for zone "home_feed". The second has an ftp image URL and a bare video file name, and
// the third has no video fields, so the precache loop below gets different input for each ad.
var sdkService = new NativeAdService("home_feed",
    new NativeAd { AdId = 7001, Title = "Harbor Tycoon", Description = "Build the busiest port on the coast.", Caption = "Sponsored",
        Cta = "Install", StarRating = 4.5f, IconUrl = "https://cdn.example.com/harbor/icon.png", ImageUrl = "https://cdn.example.com/harbor/main.jpg",
        VideoUrl = "https://cdn.example.com/harbor/trailer.mp4", VideoStartTrackingUrl = "https://track.example.com/v/7001/start",
        VideoEndTrackingUrl = "https://track.example.com/v/7001/end" },
    new NativeAd { AdId = 7002, Title = "Corner Bakery", Description = "Fresh bread every morning.", Caption = "Local", Cta = "Order",
        StarRating = 3.8f, IconUrl = "https://cdn.example.com/bakery/icon.png", ImageUrl = "ftp://old.example.com/bakery.jpg",
        VideoUrl = "bakery.mp4" },
    new NativeAd { AdId = 7003, Title = "Metro Pass", Description = "Ride all month for one price.", Caption = "Transit", Cta = "Buy",
        StarRating = 4.1f, IconUrl = "https://cdn.example.com/metro/icon.png", ImageUrl = "https://cdn.example.com/metro/main.png" });
// The handle from Vm.Ref is wrapped as the bound service interface. With TransferLocalRef the
// wrapper takes over that reference, so this code must not use or free the handle afterwards.
var service = Java.Lang.Object.GetObject<IAppLovinNativeAdService>(Vm.Ref(sdkService), JniHandleOwnership.TransferLocalRef)!;

// Stays empty unless the first load's success handler runs and replaces it; the precache loop goes
// over whatever it holds by then.
IList<IAppLovinNativeAd> ads = [];
// Failure handler for all four loads; e.P0 is the int error code passed to
// onNativeAdsFailedToLoad.
void Failed(object? s, NativeAdsFailedToLoadEventArgs e) => Console.WriteLine($"failed to load: error {e.P0}");

Console.WriteLine("== LoadNativeAds(2)");
// Keeps the loaded list for the precache loop and prints each ad.
service.LoadNativeAds(2, (s, e) => { ads = e.P0!; foreach (var ad in ads) Print(ad); }, Failed);
Console.WriteLine("== LoadNativeAds(0)");
// Both handlers print, so the output shows which callback a count of 0 produces.
service.LoadNativeAds(0, (s, e) => Console.WriteLine("loaded?!"), Failed);
Console.WriteLine("== LoadNextAd");
service.LoadNextAd((s, e) => Print(e.P0![0]), Failed);
Console.WriteLine("== LoadNextAd (inventory empty)");
service.LoadNextAd((s, e) => Console.WriteLine("loaded?!"), Failed);

foreach (var ad in ads) {
    Console.WriteLine($"== PrecacheResources(ad {ad.AdId})");
    service.PrecacheResources(ad,
        (s, e) => Console.WriteLine($"images precached: icon {e.P0.IconUrl}, image {e.P0.ImageUrl}"),
        (s, e) => Console.WriteLine($"video precached: {e.P0.VideoUrl}"),
        (s, e) => Console.WriteLine($"image precaching failed: error {e.P1} ({e.P0.ImageUrl})"),
        (s, e) => Console.WriteLine($"video precaching failed: error {e.P1} ({e.P0.VideoUrl})"));
    // Read right after PrecacheResources returns, so these are the ad's flags at that moment.
    Console.WriteLine($"precached: images {ad.IsImagePrecached}, video {ad.IsVideoPrecached}");
}

Console.WriteLine("== AdViewController");
// The controller is wrapped the same way as the service, with the wrapper owning the local
// reference.
var controller = Java.Lang.Object.GetObject<IAdViewController>(Vm.Ref(new AdViewController()), JniHandleOwnership.TransferLocalRef)!;
var size = new AppLovinAdSize();
// Runs one call, then prints its name left-aligned in 30 characters, the ready flag and the
// controller's ToString, so each line shows the state after that call.
void Step(string call, Action act) { act(); Console.WriteLine($"{call,-30} ready={controller.IsAdReadyToDisplay}  {controller}"); }
Step("InitializeAdView", () => controller.InitializeAdView(new AppLovinAdView(), new Android.Content.Context(), size, "home_banner", new AppLovinSdk(), null));
// ReferenceEquals checks that Size returns the very wrapper passed in, not merely an equal object.
Console.WriteLine($"ZoneId={controller.ZoneId}, Size is the size given: {ReferenceEquals(controller.Size, size)}");
var listener = new ViewListener();
// One object serves all four setters because ViewListener implements every listener interface.
Step("Set*Listener", () => { controller.SetAdLoadListener(listener); controller.SetAdDisplayListener(listener); controller.SetAdClickListener(listener); controller.SetAdViewEventListener(listener); });
Step("OnAttachedToWindow", controller.OnAttachedToWindow);
Step("LoadNextAd", controller.LoadNextAd);
Step("RenderAd(ad)", () => controller.RenderAd(new BannerAd()));
Step("RenderAd(ad, \"home_banner_2\")", () => controller.RenderAd(new BannerAd(), "home_banner_2"));
Step("Pause", controller.Pause);
Step("Resume", controller.Resume);
Step("ExpandAd(PointF(160, 25))", () => controller.ExpandAd(new Android.Graphics.PointF(160, 25)));
Step("ContractAd", controller.ContractAd);
Step("SetAdClickListener(null)", () => controller.SetAdClickListener(null));
Step("OnDetachedFromWindow", controller.OnDetachedFromWindow);
Step("Destroy", controller.Destroy);

// Prints "-" wherever the video URL or either tracking URL is null.
static void Print(IAppLovinNativeAd ad)
{
    Console.WriteLine($"ad {ad.AdId} (zone {ad.ZoneId}, {ad.GetType().Name}): \"{ad.Title}\" - {ad.DescriptionText}");
    Console.WriteLine($"  caption {ad.CaptionText}, CTA {ad.CtaText}, rating {ad.StarRating}");
    Console.WriteLine($"  icon {ad.IconUrl}\n  image {ad.ImageUrl}\n  video {ad.VideoUrl ?? "-"}");
    Console.WriteLine($"  video tracking: start {ad.VideoStartTrackingUrl ?? "-"}, end at 75% {ad.GetVideoEndTrackingUrl(75, true) ?? "-"}");
}

/// <summary>
/// The bodies are empty because the four interfaces declare no members; Java.Lang.Object supplies
/// the IJavaObject members they require.
/// </summary>
class ViewListener : Java.Lang.Object, IAppLovinAdLoadListener, IAppLovinAdDisplayListener, IAppLovinAdClickListener, IAppLovinAdViewEventListener { }
class BannerAd : Java.Lang.Object, IAppLovinAd { }
