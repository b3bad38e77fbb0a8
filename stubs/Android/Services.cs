// Stand-in for the outside services the app binds (Glide, AppCenter, ModernHttpClient, Play Billing, IronSource) and for
// the Android/Java namespaces its files import without using. Written from the app's calls; no network but the HTTP handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;

namespace Bumptech.Glide
{
    /// Loads no image: the target ImageView keeps the URL (or "res:<id>") it was asked to show.
    public static class Glide { public static RequestManager With(Context context) => new RequestManager(); }

    public class RequestManager : Java.Lang.Object
    {
        public RequestBuilder AsDrawable() => new RequestBuilder();
        public RequestBuilder Load(string url) => new RequestBuilder().Load(url);
        public RequestBuilder Load(int resourceId) => new RequestBuilder().Load(resourceId);
        public void Clear(ImageView view) => view.Image = null;
    }

    public class RequestBuilder : Java.Lang.Object
    {
        public string Model { get; private set; }
        public List<object> Transformations { get; } = new List<object>();
        public RequestBuilder Load(string url) { Model = url; return this; }
        public RequestBuilder Load(int resourceId) { Model = "res:" + resourceId; return this; }
        public RequestBuilder Transform(global::Bumptech.Glide.Load.Resource.Bitmap.BitmapTransformation t) { Transformations.Add(t); return this; }
        public RequestBuilder CircleCrop() { Transformations.Add("circleCrop"); return this; }
        public void Into(ImageView view) => view.Image = Model;
    }
}

namespace Bumptech.Glide.Load { public enum DecodeFormat { PreferArgb8888, PreferRgb565 } }
namespace Bumptech.Glide.Request.Target { public class ImageViewTarget : Java.Lang.Object { } }
namespace Com.Bumptech.Glide { public class GlideBuilder : Java.Lang.Object { } }

namespace Bumptech.Glide.Load.Resource.Bitmap
{
    public abstract class BitmapTransformation : Java.Lang.Object { }
    public class RoundedCorners : BitmapTransformation { public int Radius { get; } public RoundedCorners(int radius) { Radius = radius; } }
    public class GranularRoundedCorners : BitmapTransformation
    {
        public float[] Radii { get; }
        public GranularRoundedCorners(float topLeft, float topRight, float bottomRight, float bottomLeft) { Radii = new[] { topLeft, topRight, bottomRight, bottomLeft }; }
    }
}

namespace Microsoft.AppCenter { public static class AppCenter { public static void Start(string appSecret, params Type[] services) { } } }
namespace Microsoft.AppCenter.Analytics { public static class Analytics { public static void TrackEvent(string name, IDictionary<string, string> properties = null) { } } }
namespace Microsoft.AppCenter.Crashes { public static class Crashes { public static void TrackError(Exception exception, IDictionary<string, string> properties = null) { } } }

namespace Xamarin.Android.Net
{
    /// A real HttpClientHandler that tells the device a request is in flight.
    public class AndroidClientHandler : HttpClientHandler
    {
        /// <summary>
        /// Sends through the managed HttpClientHandler instead of Java's HttpURLConnection, which
        /// Xamarin's AndroidClientHandler uses, and adds one to Host.Request around each send.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            Host.Request(1);
            try { return await base.SendAsync(request, token).ConfigureAwait(false); }
            finally { Host.Request(-1); }
        }
    }
}

namespace ModernHttpClient
{
    public class TLSConfig { }
    /// The library's resource ids, which the app's generated Resource.UpdateIdValues copies into.
    public static class Resource { public static class String { public static int app_name, hello; } }
    public class NativeCookieHandler { }

    /// Sends through a real HttpClientHandler, counting the request as background work of the device.
    public class NativeMessageHandler : DelegatingHandler
    {
        /// <summary>
        /// Only proxy is used; throwOnCaptiveNetwork, tlsConfig and cookieHandler are ignored,
        /// though ModernHttpClient applies them to its native client.
        /// </summary>
        public NativeMessageHandler(bool throwOnCaptiveNetwork = false, TLSConfig tlsConfig = null, NativeCookieHandler cookieHandler = null, System.Net.IWebProxy proxy = null)
            : base(proxy == null ? new HttpClientHandler() : new HttpClientHandler { Proxy = proxy }) { }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            Host.Request(1);
            try { return await base.SendAsync(request, token).ConfigureAwait(false); }
            finally { Host.Request(-1); }
        }
    }
}

namespace Android.BillingClient.Api
{
    public enum BillingResponseCode { ServiceTimeout = -3, FeatureNotSupported = -2, ServiceDisconnected = -1, Ok = 0, UserCancelled = 1, ServiceUnavailable = 2, BillingUnavailable = 3, ItemUnavailable = 4, DeveloperError = 5, Error = 6, ItemAlreadyOwned = 7, ItemNotOwned = 8 }
    public enum PurchaseState { UnspecifiedState = 0, Purchased = 1, Pending = 2 }

    public class BillingResult : Java.Lang.Object
    {
        public BillingResult(BillingResponseCode code, string debugMessage = "") { ResponseCode = code; DebugMessage = debugMessage; }
        public BillingResponseCode ResponseCode { get; }
        public string DebugMessage { get; }
    }

    public class SkuDetails : Java.Lang.Object
    {
        public SkuDetails(string sku, string type) { Sku = sku; Type = type; }
        public string Sku { get; }
        public string Type { get; }
    }

    public class Purchase : Java.Lang.Object
    {
        public Purchase(string sku, string purchaseToken, string type, PurchaseState state = PurchaseState.Purchased) { Skus = new List<string> { sku }; PurchaseToken = purchaseToken; Type = type; PurchaseState = state; }
        public IList<string> Skus { get; }
        public string PurchaseToken { get; }
        public string Type { get; }
        public PurchaseState PurchaseState { get; }
        public bool IsAcknowledged { get; internal set; }

        public class PurchasesResult : Java.Lang.Object
        {
            public PurchasesResult(BillingResult result, IList<Purchase> purchases) { BillingResult = result; PurchasesList = purchases; }
            public BillingResult BillingResult { get; }
            public BillingResponseCode ResponseCode => BillingResult.ResponseCode;
            public IList<Purchase> PurchasesList { get; }
        }
    }

    public interface IPurchasesUpdatedListener { void OnPurchasesUpdated(BillingResult billingResult, IList<Purchase> purchases); }
    public interface IBillingClientStateListener { void OnBillingServiceDisconnected(); void OnBillingSetupFinished(BillingResult billingResult); }
    public interface ISkuDetailsResponseListener { void OnSkuDetailsResponse(BillingResult billingResult, IList<SkuDetails> details); }
    public interface IPurchasesResponseListener { void OnQueryPurchasesResponse(BillingResult billingResult, IList<Purchase> purchases); }
    public interface IAcknowledgePurchaseResponseListener { void OnAcknowledgePurchaseResponse(BillingResult billingResult); }

    // Each params class is its own builder: NewBuilder() ... Build() returns the filled object.
    public class SkuDetailsParams : Java.Lang.Object
    {
        public IList<string> Skus { get; private set; } = new List<string>();
        /// <summary>
        /// Type starts as in-app here, while Play Billing's builder throws on build when no SKU
        /// type was set.
        /// </summary>
        public string Type { get; private set; } = BillingClient.SkuType.Inapp;
        public static SkuDetailsParams NewBuilder() => new SkuDetailsParams();
        public SkuDetailsParams SetSkusList(IList<string> skus) { Skus = skus.ToList(); return this; }
        public SkuDetailsParams SetType(string type) { Type = type; return this; }
        public SkuDetailsParams Build() => this;
    }

    public class BillingFlowParams : Java.Lang.Object
    {
        public SkuDetails SkuDetails { get; private set; }
        public static BillingFlowParams NewBuilder() => new BillingFlowParams();
        public BillingFlowParams SetSkuDetails(SkuDetails details) { SkuDetails = details; return this; }
        public BillingFlowParams Build() => this;
    }

    public class AcknowledgePurchaseParams : Java.Lang.Object
    {
        public string PurchaseToken { get; private set; }
        public static AcknowledgePurchaseParams NewBuilder() => new AcknowledgePurchaseParams();
        public AcknowledgePurchaseParams SetPurchaseToken(string token) { PurchaseToken = token; return this; }
        public AcknowledgePurchaseParams Build() => this;
    }

    public class ConsumeParams : Java.Lang.Object
    {
        public string PurchaseToken { get; private set; }
        public static ConsumeParams NewBuilder() => new ConsumeParams();
        public ConsumeParams SetPurchaseToken(string token) { PurchaseToken = token; return this; }
        public ConsumeParams Build() => this;
    }

    /// The Google Play billing client: connects, knows the SKUs it is asked about, and every purchase flow ends
    /// unpaid: it hands back a pending purchase that is never paid. No paid purchase exists unless a test sets one
    /// with SetTestPurchase.
    public class BillingClient : Java.Lang.Object
    {
        public static class SkuType { public const string Inapp = "inapp", Subs = "subs"; }

        static Purchase testPurchase;
        IPurchasesUpdatedListener listener;
        public bool IsReady { get; private set; }

        /// For tests only: the one purchase Google Play holds for this device (null sku clears it).
        public static void SetTestPurchase(string sku, string purchaseToken = "test-token", string skuType = SkuType.Inapp) =>
            testPurchase = sku == null ? null : new Purchase(sku, purchaseToken, skuType);

        public static BillingClient NewBuilder(Context context) => new BillingClient();
        public BillingClient EnablePendingPurchases() => this;
        public BillingClient SetListener(IPurchasesUpdatedListener purchasesUpdatedListener) { listener = purchasesUpdatedListener; return this; }
        /// <summary>
        /// Build returns this even without a listener or EnablePendingPurchases, both of which Play
        /// Billing's builder requires before it builds.
        /// </summary>
        public BillingClient Build() => this;

        static BillingResult Result(BillingResponseCode code, string message = "") => new BillingResult(code, message);
        static void Post(Action action) => Host.Ui.Post(_ => action(), null);
        static IList<Purchase> Owned(string type) =>
            testPurchase != null && testPurchase.Type == type ? new List<Purchase> { testPurchase } : new List<Purchase>();

        /// <summary>
        /// Connects at once and always reports Ok; it never calls OnBillingServiceDisconnected.
        /// </summary>
        public void StartConnection(IBillingClientStateListener stateListener)
        {
            IsReady = true;
            Post(() => stateListener.OnBillingSetupFinished(Result(BillingResponseCode.Ok)));
        }

        public void EndConnection() => IsReady = false;

        /// <summary>
        /// Returns one SkuDetails for every requested SKU, with only its id and type, whether or
        /// not the client is connected. Play Billing returns details only for products it knows and
        /// reports ServiceDisconnected when not connected.
        /// </summary>
        public void QuerySkuDetails(SkuDetailsParams p, ISkuDetailsResponseListener responseListener)
        {
            IList<SkuDetails> details = p.Skus.Select(s => new SkuDetails(s, p.Type)).ToList();
            Post(() => responseListener.OnSkuDetailsResponse(Result(BillingResponseCode.Ok), details));
        }

        public Purchase.PurchasesResult QueryPurchases(string skuType) => new Purchase.PurchasesResult(Result(BillingResponseCode.Ok), Owned(skuType));

        public void QueryPurchasesAsync(string skuType, IPurchasesResponseListener responseListener)
        {
            var owned = Owned(skuType);
            Post(() => responseListener.OnQueryPurchasesResponse(Result(BillingResponseCode.Ok), owned));
        }

        /// <summary>
        /// Returns Ok at once and shows no purchase screen. When the test purchase already holds
        /// the SKU, it is handed back as bought, where Play Billing answers ItemAlreadyOwned for an
        /// unconsumed in-app item. A null SKU gives ItemUnavailable, and the listener then gets a
        /// null list.
        /// </summary>
        public BillingResult LaunchBillingFlow(Activity activity, BillingFlowParams p)
        {
            var sku = p?.SkuDetails?.Sku;
            var bought = sku == null ? null : testPurchase != null && testPurchase.Skus.Contains(sku) ? testPurchase
                : new Purchase(sku, "unpaid-" + Guid.NewGuid().ToString("N"), p.SkuDetails.Type, PurchaseState.Pending);
            var result = sku == null ? Result(BillingResponseCode.ItemUnavailable, "No SKU details") : Result(BillingResponseCode.Ok);
            var l = listener;
            Post(() => l?.OnPurchasesUpdated(result, bought == null ? null : new List<Purchase> { bought }));
            return result;
        }

        public void AcknowledgePurchase(AcknowledgePurchaseParams p, IAcknowledgePurchaseResponseListener responseListener)
        {
            // Only the single test purchase can be acknowledged; any other token gives
            // ItemNotOwned.
            var owned = testPurchase != null && testPurchase.PurchaseToken == p.PurchaseToken;
            if (owned) testPurchase.IsAcknowledged = true;
            Post(() => responseListener.OnAcknowledgePurchaseResponse(Result(owned ? BillingResponseCode.Ok : BillingResponseCode.ItemNotOwned)));
        }

        public Task<BillingResult> ConsumeAsync(ConsumeParams p)
        {
            var owned = testPurchase != null && testPurchase.PurchaseToken == p.PurchaseToken;
            // Consuming the test purchase clears it for all clients, since it is static; the next
            // QueryPurchases then returns an empty list.
            if (owned) testPurchase = null;
            return Task.FromResult(Result(owned ? BillingResponseCode.Ok : BillingResponseCode.ItemNotOwned));
        }
    }
}

namespace Com.Ironsource.Mediationsdk
{
    using Com.Ironsource.Mediationsdk.Model;
    using Com.Ironsource.Mediationsdk.Sdk;

    /// Shows no ad: once initialised a rewarded video is available, and showing it calls the listener
    /// (opened, rewarded with the placement, closed) on the UI thread.
    public static class IronSource
    {
        public enum AD_UNIT { RewardedVideo, Interstitial, Offerwall, Banner }
        static IRewardedVideoListener listener;
        public static string DynamicUserId { get; private set; }
        public static bool IsRewardedVideoAvailable { get; private set; }

        public static void SetRewardedVideoListener(IRewardedVideoListener rewardedVideoListener) => listener = rewardedVideoListener;
        public static void SetDynamicUserId(string userId) => DynamicUserId = userId;

        /// <summary>
        /// The activity and appKey are ignored; listing RewardedVideo makes a video available at
        /// once.
        /// </summary>
        public static void Init(Activity activity, string appKey, params AD_UNIT[] adUnits)
        {
            if (!adUnits.Contains(AD_UNIT.RewardedVideo)) return;
            IsRewardedVideoAvailable = true;
            var l = listener;
            Host.Ui.Post(_ => l?.OnRewardedVideoAvailabilityChanged(true), null);
        }

        /// <summary>
        /// Posts the three callbacks even when Init never ran or no video is available, and it
        /// leaves IsRewardedVideoAvailable true afterwards.
        /// </summary>
        public static void ShowRewardedVideo(string placementName)
        {
            var l = listener;
            if (l == null) return;
            Host.Ui.Post(_ => l.OnRewardedVideoAdOpened(), null);
            Host.Ui.Post(_ => l.OnRewardedVideoAdRewarded(new Placement(placementName)), null);
            Host.Ui.Post(_ => l.OnRewardedVideoAdClosed(), null);
        }
    }
}

namespace Com.Ironsource.Mediationsdk.Model
{
    public class Placement : Java.Lang.Object
    {
        public Placement(string placementName, string rewardName = "Reward", int rewardAmount = 1) { PlacementName = placementName; RewardName = rewardName; RewardAmount = rewardAmount; }
        public string PlacementName { get; }
        public string RewardName { get; }
        public int RewardAmount { get; }
    }
}

namespace Com.Ironsource.Mediationsdk.Logger
{
    public class IronSourceError : Java.Lang.Object
    {
        public IronSourceError(int errorCode, string errorMessage) { ErrorCode = errorCode; ErrorMessage = errorMessage; }
        public int ErrorCode { get; }
        public string ErrorMessage { get; }
    }
}

namespace Com.Ironsource.Mediationsdk.Sdk
{
    public interface IRewardedVideoListener
    {
        void OnRewardedVideoAdOpened();
        void OnRewardedVideoAdClosed();
        void OnRewardedVideoAvailabilityChanged(bool available);
        void OnRewardedVideoAdStarted();
        void OnRewardedVideoAdEnded();
        void OnRewardedVideoAdRewarded(Model.Placement placement);
        void OnRewardedVideoAdShowFailed(Logger.IronSourceError error);
        void OnRewardedVideoAdClicked(Model.Placement placement);
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            /// <summary>
            /// GetString ignores the resolver and returns the same fixed id on every run. Android
            /// returns a per-device id and has values for many other setting names that give null
            /// here.
            /// </summary>
            public const string AndroidId = "android_id";
            /// The device's fixed secure settings; only the Android id is set.
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? "5eedc0de5eedc0de" : null;
        }
    }
    public static class MediaStore { public static class Audio { } }
}

// Namespaces the app's files import without using anything from them: one empty type each, so the using lines resolve.
namespace Android.Text { public sealed class InputMethodRequest { InputMethodRequest() { } } }
namespace Android.Text.Style { public class StyleSpan : Java.Lang.Object { } }
namespace Android.Telecom { public sealed class Call { Call() { } } }
namespace Android.Icu.Text
{
    public sealed class MessagePattern { MessagePattern() { } }
    public sealed class ListFormatter { ListFormatter() { } }
    public sealed class IDNA { IDNA() { } }
}
namespace Android.Support.V4.Media { public class MediaBrowserCompat : Java.Lang.Object { } }
namespace Android.Media { public class AudioAttributes : Java.Lang.Object { } }
namespace Android.Media.TV { public static class TvContract { } }
namespace Android.Opengl { public static class GLES20 { } }
namespace Android.Net.Http { public class SslCertificate : Java.Lang.Object { } }
namespace Android.Gms.Common.Apis { public sealed class GoogleApiClient { GoogleApiClient() { } } }
namespace Android.Graphics.Drawables.Shapes { public class RoundRectShape : Java.Lang.Object { } }
namespace Org.Json { public class JSONObject : Java.Lang.Object { } }
namespace Org.Apache.Http { public class HttpHost : Java.Lang.Object { } }
namespace Javax.Net.Ssl { public class SSLContext : Java.Lang.Object { } }
namespace Java.Net { public static class URLEncoder { } }
namespace Java.Security { public class MessageDigest : Java.Lang.Object { } }
namespace Java.Util.Zip { public class GZIPInputStream : Java.Lang.Object { } }
namespace Java.Util.Functions { public interface IFunction { } }
namespace Java.Util.Jar { public sealed class Attributes { Attributes() { } } }
