/*
 * Forwards the four callbacks of the Java native-ad precache listener to .NET event handlers. When
 * Java invokes an image or video success or failure method on this peer, the matching handler
 * field, if set, is called. It receives the stored sender and a new event-args object carrying the
 * ad and, for failures, the integer code.
 */
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Util;
using System;

namespace Com.Applovin.NativeAds {
	[global::Android.Runtime.Register ("mono/com/applovin/nativeAds/AppLovinNativeAdPrecacheListenerImplementor")]
	internal sealed class IAppLovinNativeAdPrecacheListenerImplementor : global::Java.Lang.Object, global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener {
		object sender;
		public EventHandler<NativeAdImagePrecachingFailedEventArgs> OnNativeAdImagePrecachingFailedHandler;

		public EventHandler<NativeAdImagesPrecachedEventArgs> OnNativeAdImagesPrecachedHandler;

		public EventHandler<NativeAdVideoPrecachingFailedEventArgs> OnNativeAdVideoPrecachingFailedHandler;

		public EventHandler<NativeAdVideoPreceachedEventArgs> OnNativeAdVideoPreceachedHandler;

		/// <summary>
		/// Creates the Java peer through its no-argument constructor, then stores the sender passed
		/// to every handler.
		/// </summary>
		public IAppLovinNativeAdPrecacheListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/applovin/nativeAds/AppLovinNativeAdPrecacheListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle,
				"()V");
			this.sender = sender;
		}

		public void OnNativeAdImagePrecachingFailed (global::Com.Applovin.NativeAds.IAppLovinNativeAd p0, int p1)
		{
			// The handler is copied to a local before the null check, so clearing it concurrently
			// cannot cause a null call. With no handler set, the callback does nothing.
			var __h = OnNativeAdImagePrecachingFailedHandler;
			if (__h != null)
				__h (sender, new NativeAdImagePrecachingFailedEventArgs (p0, p1));
		}


		public void OnNativeAdImagesPrecached (global::Com.Applovin.NativeAds.IAppLovinNativeAd p0)
		{
			var __h = OnNativeAdImagesPrecachedHandler;
			if (__h != null)
				__h (sender, new NativeAdImagesPrecachedEventArgs (p0));
		}


		public void OnNativeAdVideoPrecachingFailed (global::Com.Applovin.NativeAds.IAppLovinNativeAd p0, int p1)
		{
			var __h = OnNativeAdVideoPrecachingFailedHandler;
			if (__h != null)
				__h (sender, new NativeAdVideoPrecachingFailedEventArgs (p0, p1));
		}


		public void OnNativeAdVideoPreceached (global::Com.Applovin.NativeAds.IAppLovinNativeAd p0)
		{
			var __h = OnNativeAdVideoPreceachedHandler;
			if (__h != null)
				__h (sender, new NativeAdVideoPreceachedEventArgs (p0));
		}

		/// <summary>
		/// True only when all four handlers are null.
		/// </summary>
		internal static bool __IsEmpty (IAppLovinNativeAdPrecacheListenerImplementor value)
		{
			return value.OnNativeAdImagePrecachingFailedHandler == null && value.OnNativeAdImagesPrecachedHandler == null && value.OnNativeAdVideoPrecachingFailedHandler == null && value.OnNativeAdVideoPreceachedHandler == null;
		}
	}
}
