/*
 * Binds the native-ad service and its two listener interfaces, and adds extension methods that
 * take C# event handlers instead of listener objects. A load or precache call goes from C# to Java
 * through the service's registered signature. Its outcome comes back only when Java calls the
 * listener, whose connectors point at the listener invokers. Each extension method builds an
 * Implementor with the service passed to its constructor, stores the caller's handlers in it, and
 * hands that Implementor to the bound method as the listener.
 */
using System;
using Android.Runtime;

namespace Com.Applovin.NativeAds {

	[Register ("com/applovin/nativeAds/AppLovinNativeAdService", "", "Com.Applovin.NativeAds.IAppLovinNativeAdServiceInvoker")]
	public partial interface IAppLovinNativeAdService : IJavaObject {
		/// <summary>
		/// The int count goes to Java unchanged. The method returns nothing, so loaded ads or an
		/// error reach the caller only through the listener argument.
		/// </summary>
		[Register ("loadNativeAds", "(ILcom/applovin/nativeAds/AppLovinNativeAdLoadListener;)V", "GetLoadNativeAds_ILcom_applovin_nativeAds_AppLovinNativeAdLoadListener_Handler" + Connectors.Service)]
		void LoadNativeAds (int p0, IAppLovinNativeAdLoadListener p1);

		[Register ("loadNextAd", "(Lcom/applovin/nativeAds/AppLovinNativeAdLoadListener;)V", "GetLoadNextAd_Lcom_applovin_nativeAds_AppLovinNativeAdLoadListener_Handler" + Connectors.Service)]
		void LoadNextAd (IAppLovinNativeAdLoadListener p0);

		[Register ("precacheResources", "(Lcom/applovin/nativeAds/AppLovinNativeAd;Lcom/applovin/nativeAds/AppLovinNativeAdPrecacheListener;)V", "GetPrecacheResources_Lcom_applovin_nativeAds_AppLovinNativeAd_Lcom_applovin_nativeAds_AppLovinNativeAdPrecacheListener_Handler" + Connectors.Service)]
		void PrecacheResources (IAppLovinNativeAd p0, IAppLovinNativeAdPrecacheListener p1);
	}

	[Register ("com/applovin/nativeAds/AppLovinNativeAdLoadListener", "", "Com.Applovin.NativeAds.IAppLovinNativeAdLoadListenerInvoker")]
	public partial interface IAppLovinNativeAdLoadListener : IJavaObject {
		/// <summary>
		/// A failure arrives as a bare int error code, with no ads.
		/// </summary>
		[Register ("onNativeAdsFailedToLoad", "(I)V", "GetOnNativeAdsFailedToLoad_IHandler" + Connectors.Load)]
		void OnNativeAdsFailedToLoad (int p0);

		/// <summary>
		/// The Java List parameter arrives as an IList of bound ads; callers read it as the P0 of
		/// NativeAdsLoadedEventArgs.
		/// </summary>
		[Register ("onNativeAdsLoaded", "(Ljava/util/List;)V", "GetOnNativeAdsLoaded_Ljava_util_List_Handler" + Connectors.Load)]
		void OnNativeAdsLoaded (global::System.Collections.Generic.IList<IAppLovinNativeAd> p0);
	}

	[Register ("com/applovin/nativeAds/AppLovinNativeAdPrecacheListener", "", "Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListenerInvoker")]
	public partial interface IAppLovinNativeAdPrecacheListener : IJavaObject {
		/// <summary>
		/// Each failure callback carries the ad and an int error code, while each success callback
		/// carries only the ad.
		/// </summary>
		[Register ("onNativeAdImagePrecachingFailed", "(Lcom/applovin/nativeAds/AppLovinNativeAd;I)V", "GetOnNativeAdImagePrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_IHandler" + Connectors.Precache)]
		void OnNativeAdImagePrecachingFailed (IAppLovinNativeAd p0, int p1);

		[Register ("onNativeAdImagesPrecached", "(Lcom/applovin/nativeAds/AppLovinNativeAd;)V", "GetOnNativeAdImagesPrecached_Lcom_applovin_nativeAds_AppLovinNativeAd_Handler" + Connectors.Precache)]
		void OnNativeAdImagesPrecached (IAppLovinNativeAd p0);

		[Register ("onNativeAdVideoPrecachingFailed", "(Lcom/applovin/nativeAds/AppLovinNativeAd;I)V", "GetOnNativeAdVideoPrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_IHandler" + Connectors.Precache)]
		void OnNativeAdVideoPrecachingFailed (IAppLovinNativeAd p0, int p1);

		/// <summary>
		/// The first Register string must equal the Java method name character for character; the
		/// C# method, handler name and event-args type here follow that same spelling.
		/// </summary>
		[Register ("onNativeAdVideoPreceached", "(Lcom/applovin/nativeAds/AppLovinNativeAd;)V", "GetOnNativeAdVideoPreceached_Lcom_applovin_nativeAds_AppLovinNativeAd_Handler" + Connectors.Precache)]
		void OnNativeAdVideoPreceached (IAppLovinNativeAd p0);
	}

	// The listener callbacks as C# event handlers, through the listener Implementor classes.
	public static partial class IAppLovinNativeAdServiceExtensions {
		/// <summary>
		/// failedToLoad defaults to null, so a caller can pass only the success handler.
		/// </summary>
		public static void LoadNativeAds (this IAppLovinNativeAdService service, int count,
			EventHandler<NativeAdsLoadedEventArgs> loaded, EventHandler<NativeAdsFailedToLoadEventArgs> failedToLoad = null)
			=> service.LoadNativeAds (count, LoadListener (service, loaded, failedToLoad));

		/// <summary>
		/// Success is reported through the same list-taking callback as LoadNativeAds, so even the
		/// next single ad arrives in a list; the example reads e.P0![0].
		/// </summary>
		public static void LoadNextAd (this IAppLovinNativeAdService service,
			EventHandler<NativeAdsLoadedEventArgs> loaded, EventHandler<NativeAdsFailedToLoadEventArgs> failedToLoad = null)
			=> service.LoadNextAd (LoadListener (service, loaded, failedToLoad));

		/// <summary>
		/// Both success handlers must be given as arguments, though null is still accepted, and
		/// both failure handlers default to null. All four are set on one new Implementor, which
		/// goes to the bound PrecacheResources as its listener.
		/// </summary>
		public static void PrecacheResources (this IAppLovinNativeAdService service, IAppLovinNativeAd ad,
			EventHandler<NativeAdImagesPrecachedEventArgs> imagesPrecached, EventHandler<NativeAdVideoPreceachedEventArgs> videoPrecached,
			EventHandler<NativeAdImagePrecachingFailedEventArgs> imagePrecachingFailed = null, EventHandler<NativeAdVideoPrecachingFailedEventArgs> videoPrecachingFailed = null)
			=> service.PrecacheResources (ad, new IAppLovinNativeAdPrecacheListenerImplementor (service) {
				OnNativeAdImagesPrecachedHandler = imagesPrecached, OnNativeAdVideoPreceachedHandler = videoPrecached,
				OnNativeAdImagePrecachingFailedHandler = imagePrecachingFailed, OnNativeAdVideoPrecachingFailedHandler = videoPrecachingFailed,
			});

		/// <summary>
		/// Both load methods use this helper, so each call gets its own listener object that holds
		/// only that call's two handlers.
		/// </summary>
		static IAppLovinNativeAdLoadListener LoadListener (object sender, EventHandler<NativeAdsLoadedEventArgs> loaded, EventHandler<NativeAdsFailedToLoadEventArgs> failed)
			=> new IAppLovinNativeAdLoadListenerImplementor (sender) { OnNativeAdsLoadedHandler = loaded, OnNativeAdsFailedToLoadHandler = failed };
	}
}
