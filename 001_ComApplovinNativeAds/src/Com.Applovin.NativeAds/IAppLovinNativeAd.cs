/*
 * Binds the Java native-ad interface, so the SDK's ad objects can be read and driven from C#:
 * values come through bound getters, and actions go through bound methods. Connectors holds one
 * suffix per invoker class. A bound member adds its interface's suffix to its handler name, and
 * the runtime then finds that handler on the right invoker in ComApplovinNativeAds. This ad
 * interface, the service, both listener interfaces and the ad-view controller all draw their
 * suffix from these shared strings.
 */
using Android.Runtime;

namespace Com.Applovin.NativeAds {

	// The connector of each bound method: the invoker's handler that marshals a Java call into C#.
	static class Connectors {
		/// <summary>
		/// Each value starts with ':' and then gives the invoker's full type name and assembly.
		/// Appended to a handler name, it reads as
		/// GetGetAdIdHandler:Com.Applovin.NativeAds.IAppLovinNativeAdInvoker, ComApplovinNativeAds.
		/// </summary>
		internal const string Ad = ":Com.Applovin.NativeAds.IAppLovinNativeAdInvoker, ComApplovinNativeAds";
		internal const string Service = ":Com.Applovin.NativeAds.IAppLovinNativeAdServiceInvoker, ComApplovinNativeAds";
		internal const string Load = ":Com.Applovin.NativeAds.IAppLovinNativeAdLoadListenerInvoker, ComApplovinNativeAds";
		internal const string Precache = ":Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListenerInvoker, ComApplovinNativeAds";
		internal const string Controller = ":Com.Applovin.Adview.IAdViewControllerInvoker, ComApplovinNativeAds";
	}

	[Register ("com/applovin/nativeAds/AppLovinNativeAd", "", "Com.Applovin.NativeAds.IAppLovinNativeAdInvoker")]
	public partial interface IAppLovinNativeAd : IJavaObject {
		/// <summary>
		/// ()J is a Java long, so the id is 64-bit on both sides.
		/// </summary>
		long AdId { [Register ("getAdId", "()J", "GetGetAdIdHandler" + Connectors.Ad)] get; }
		string CaptionText { [Register ("getCaptionText", "()Ljava/lang/String;", "GetGetCaptionTextHandler" + Connectors.Ad)] get; }
		string CtaText { [Register ("getCtaText", "()Ljava/lang/String;", "GetGetCtaTextHandler" + Connectors.Ad)] get; }
		string DescriptionText { [Register ("getDescriptionText", "()Ljava/lang/String;", "GetGetDescriptionTextHandler" + Connectors.Ad)] get; }
		string IconUrl { [Register ("getIconUrl", "()Ljava/lang/String;", "GetGetIconUrlHandler" + Connectors.Ad)] get; }
		string ImageUrl { [Register ("getImageUrl", "()Ljava/lang/String;", "GetGetImageUrlHandler" + Connectors.Ad)] get; }
		bool IsImagePrecached { [Register ("isImagePrecached", "()Z", "GetIsImagePrecachedHandler" + Connectors.Ad)] get; }
		bool IsVideoPrecached { [Register ("isVideoPrecached", "()Z", "GetIsVideoPrecachedHandler" + Connectors.Ad)] get; }
		/// <summary>
		/// ()F is a Java float, the same width as a C# float.
		/// </summary>
		float StarRating { [Register ("getStarRating", "()F", "GetGetStarRatingHandler" + Connectors.Ad)] get; }
		string Title { [Register ("getTitle", "()Ljava/lang/String;", "GetGetTitleHandler" + Connectors.Ad)] get; }
		string VideoStartTrackingUrl { [Register ("getVideoStartTrackingUrl", "()Ljava/lang/String;", "GetGetVideoStartTrackingUrlHandler" + Connectors.Ad)] get; }
		string VideoUrl { [Register ("getVideoUrl", "()Ljava/lang/String;", "GetGetVideoUrlHandler" + Connectors.Ad)] get; }
		string ZoneId { [Register ("getZoneId", "()Ljava/lang/String;", "GetGetZoneIdHandler" + Connectors.Ad)] get; }

		/// <summary>
		/// (IZ)Ljava/lang/String; takes an int and a boolean and returns a String, which can be
		/// null; the example passes 75 and true.
		/// </summary>
		[Register ("getVideoEndTrackingUrl", "(IZ)Ljava/lang/String;", "GetGetVideoEndTrackingUrl_IZHandler" + Connectors.Ad)]
		string GetVideoEndTrackingUrl (int p0, bool p1);

		[Register ("launchClickTarget", "(Landroid/content/Context;)V", "GetLaunchClickTarget_Landroid_content_Context_Handler" + Connectors.Ad)]
		void LaunchClickTarget (global::Android.Content.Context p0);

		/// <summary>
		/// Two Java overloads share this C# name; the second one takes a postback listener, and the
		/// two are told apart by signature and handler name.
		/// </summary>
		[Register ("trackImpression", "()V", "GetTrackImpressionHandler" + Connectors.Ad)]
		void TrackImpression ();

		[Register ("trackImpression", "(Lcom/applovin/sdk/AppLovinPostbackListener;)V", "GetTrackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_Handler" + Connectors.Ad)]
		void TrackImpression (global::Com.Applovin.Sdk.IAppLovinPostbackListener p0);
	}
}
