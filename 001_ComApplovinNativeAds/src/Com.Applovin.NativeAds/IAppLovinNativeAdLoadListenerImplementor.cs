/*
 * Adapts the Java native-ad load listener to .NET events. When Java calls OnNativeAdsLoaded or
 * OnNativeAdsFailedToLoad on this peer, the call goes to the matching handler field, if one is
 * set. The handler receives the sender stored at construction and an event-args object wrapping
 * the callback's arguments.
 */
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Util;
using System;
using System.Collections.Generic;

namespace Com.Applovin.NativeAds {


	[global::Android.Runtime.Register ("mono/com/applovin/nativeAds/AppLovinNativeAdLoadListenerImplementor")]
	internal sealed class IAppLovinNativeAdLoadListenerImplementor : global::Java.Lang.Object, global::Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener {
		object sender;
		public EventHandler<NativeAdsFailedToLoadEventArgs> OnNativeAdsFailedToLoadHandler;

		public EventHandler<NativeAdsLoadedEventArgs> OnNativeAdsLoadedHandler;

		/// <summary>
		/// Creates the Java peer with its no-argument constructor and takes over the returned local
		/// reference, then finishes construction on the new handle before storing the sender.
		/// </summary>
		public IAppLovinNativeAdLoadListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/applovin/nativeAds/AppLovinNativeAdLoadListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle,
				"()V");
			this.sender = sender;
		}

		public void OnNativeAdsFailedToLoad (int p0)
		{
			// Reading the field into a local before the null check means that clearing the handler
			// between the check and the call cannot cause a null invocation.
			var __h = OnNativeAdsFailedToLoadHandler;
			if (__h != null)
				__h (sender, new NativeAdsFailedToLoadEventArgs (p0));
		}


		public void OnNativeAdsLoaded (global::System.Collections.Generic.IList<global::Com.Applovin.NativeAds.IAppLovinNativeAd> p0)
		{
			var __h = OnNativeAdsLoadedHandler;
			if (__h != null)
				__h (sender, new NativeAdsLoadedEventArgs (p0));
		}

		/// <summary>
		/// True only when neither handler is set.
		/// </summary>
		internal static bool __IsEmpty (IAppLovinNativeAdLoadListenerImplementor value)
		{
			return value.OnNativeAdsFailedToLoadHandler == null && value.OnNativeAdsLoadedHandler == null;
		}
	}
}
