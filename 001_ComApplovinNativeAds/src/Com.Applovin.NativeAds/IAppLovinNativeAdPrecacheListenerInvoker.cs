/*
 * Wraps a Java object that implements the precache listener so .NET code can call it, and also
 * routes calls made from Java into managed implementations. An outgoing call looks up a JNI method
 * ID on the instance's own class, caches it in a per-instance field, packs the arguments into a
 * stack-allocated JValue array and invokes the Java method. An incoming call arrives at a static
 * n_ callback, whose delegate is created once and cached in a static field. Each callback resolves
 * the managed listener and the ad from their handles, then calls the interface method. The class
 * reference taken in the constructor lives until Dispose releases it.
 */
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Util;
using System;

namespace Com.Applovin.NativeAds {
	/// <summary>
	/// DoNotGenerateAcw suppresses a generated Java wrapper class; the type binds to the existing
	/// Java interface name.
	/// </summary>
	[global::Android.Runtime.Register ("com/applovin/nativeAds/AppLovinNativeAdPrecacheListener", DoNotGenerateAcw=true)]
	internal class IAppLovinNativeAdPrecacheListenerInvoker : global::Java.Lang.Object, global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener {

		/// <summary>
		/// Shared peer-member table for the Java interface; java_class_ref reads the interface's
		/// class handle from it for the instance check in Validate.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/applovin/nativeAds/AppLovinNativeAdPrecacheListener", typeof (IAppLovinNativeAdPrecacheListenerInvoker));

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Global reference to the runtime class of the wrapped object, not to the interface.
		/// Method IDs are looked up on it, and it is zero after Dispose.
		/// </summary>
		IntPtr class_ref;

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports the wrapped object's class and this invoker's managed type to the
		/// Java.Lang.Object base.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Returns the managed object for a raw handle; transfer states who owns the incoming
		/// reference afterwards.
		/// </summary>
		public static global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor stores the handle. A handle that is not an instance of
		/// the listener interface throws InvalidCastException naming its actual Java class, and is
		/// never wrapped.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.applovin.nativeAds.AppLovinNativeAdPrecacheListener"));
			return handle;
		}

		/// <summary>
		/// Deletes the global class reference and zeroes it, so a second Dispose skips the delete,
		/// then lets the base release the object handle.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IAppLovinNativeAdPrecacheListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass yields a local reference that is valid only in the current JNI frame.
			// It is promoted to a global one for later method-ID lookups, and the local one is
			// deleted at once.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Cached delegate for the image-failure callback; null until the getter first runs.
		/// </summary>
		static Delegate cb_onNativeAdImagePrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I;
		/// <summary>
		/// Builds the delegate once through JNINativeWrapper.CreateDelegate and returns the same
		/// one afterwards. The marshal type's letters match the callback's parameters: two
		/// pointers, an object reference, an int and a void return.
		/// </summary>
		static Delegate GetOnNativeAdImagePrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_IHandler ()
		{
			if (cb_onNativeAdImagePrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I == null)
				cb_onNativeAdImagePrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnNativeAdImagePrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I);
			return cb_onNativeAdImagePrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I;
		}

		/// <summary>
		/// Resolves the managed listener and the ad from their handles without taking ownership of
		/// either reference, then forwards the int code unchanged.
		/// </summary>
		static void n_OnNativeAdImagePrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Applovin.NativeAds.IAppLovinNativeAd p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnNativeAdImagePrecachingFailed (p0, p1);
		}

		/// <summary>
		/// JNI method ID for onNativeAdImagePrecachingFailed; zero until the first call looks it up
		/// on class_ref.
		/// </summary>
		IntPtr id_onNativeAdImagePrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I;
		public unsafe void OnNativeAdImagePrecachingFailed (global::Com.Applovin.NativeAds.IAppLovinNativeAd p0, int p1)
		{
			if (id_onNativeAdImagePrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I == IntPtr.Zero)
				id_onNativeAdImagePrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I = JNIEnv.GetMethodID (class_ref, "onNativeAdImagePrecachingFailed", "(Lcom/applovin/nativeAds/AppLovinNativeAd;I)V");
			// Two argument slots on the stack: the ad handle, or IntPtr.Zero for a null ad so that
			// Java receives null, followed by the int code.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JValue (p1);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onNativeAdImagePrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I, __args);
		}

		static Delegate cb_onNativeAdImagesPrecached_Lcom_applovin_nativeAds_AppLovinNativeAd_;
		/// <summary>
		/// Same caching as the image-failure getter, but the image-success callback takes one
		/// object reference, hence the PPL_V marshal type.
		/// </summary>
		static Delegate GetOnNativeAdImagesPrecached_Lcom_applovin_nativeAds_AppLovinNativeAd_Handler ()
		{
			if (cb_onNativeAdImagesPrecached_Lcom_applovin_nativeAds_AppLovinNativeAd_ == null)
				cb_onNativeAdImagesPrecached_Lcom_applovin_nativeAds_AppLovinNativeAd_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnNativeAdImagesPrecached_Lcom_applovin_nativeAds_AppLovinNativeAd_);
			return cb_onNativeAdImagesPrecached_Lcom_applovin_nativeAds_AppLovinNativeAd_;
		}

		static void n_OnNativeAdImagesPrecached_Lcom_applovin_nativeAds_AppLovinNativeAd_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Applovin.NativeAds.IAppLovinNativeAd p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnNativeAdImagesPrecached (p0);
		}

		IntPtr id_onNativeAdImagesPrecached_Lcom_applovin_nativeAds_AppLovinNativeAd_;
		/// <summary>
		/// Looks up the method ID on first use, then passes the ad handle, or IntPtr.Zero for null,
		/// as the only argument.
		/// </summary>
		public unsafe void OnNativeAdImagesPrecached (global::Com.Applovin.NativeAds.IAppLovinNativeAd p0)
		{
			if (id_onNativeAdImagesPrecached_Lcom_applovin_nativeAds_AppLovinNativeAd_ == IntPtr.Zero)
				id_onNativeAdImagesPrecached_Lcom_applovin_nativeAds_AppLovinNativeAd_ = JNIEnv.GetMethodID (class_ref, "onNativeAdImagesPrecached", "(Lcom/applovin/nativeAds/AppLovinNativeAd;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onNativeAdImagesPrecached_Lcom_applovin_nativeAds_AppLovinNativeAd_, __args);
		}

		/// <summary>
		/// Delegate cache for the video-failure callback, built with the same two-argument marshal
		/// type as the image-failure callback.
		/// </summary>
		static Delegate cb_onNativeAdVideoPrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I;
		static Delegate GetOnNativeAdVideoPrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_IHandler ()
		{
			if (cb_onNativeAdVideoPrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I == null)
				cb_onNativeAdVideoPrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnNativeAdVideoPrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I);
			return cb_onNativeAdVideoPrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I;
		}

		/// <summary>
		/// Resolves both handles without taking ownership and forwards the ad and the code to the
		/// managed OnNativeAdVideoPrecachingFailed.
		/// </summary>
		static void n_OnNativeAdVideoPrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Applovin.NativeAds.IAppLovinNativeAd p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnNativeAdVideoPrecachingFailed (p0, p1);
		}

		IntPtr id_onNativeAdVideoPrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I;
		public unsafe void OnNativeAdVideoPrecachingFailed (global::Com.Applovin.NativeAds.IAppLovinNativeAd p0, int p1)
		{
			if (id_onNativeAdVideoPrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I == IntPtr.Zero)
				id_onNativeAdVideoPrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I = JNIEnv.GetMethodID (class_ref, "onNativeAdVideoPrecachingFailed", "(Lcom/applovin/nativeAds/AppLovinNativeAd;I)V");
			// The argument order must match the JNI signature string: the ad reference first, the
			// int second.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JValue (p1);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onNativeAdVideoPrecachingFailed_Lcom_applovin_nativeAds_AppLovinNativeAd_I, __args);
		}

		/// <summary>
		/// Delegate cache for the onNativeAdVideoPreceached callback, which takes only the ad.
		/// </summary>
		static Delegate cb_onNativeAdVideoPreceached_Lcom_applovin_nativeAds_AppLovinNativeAd_;
		static Delegate GetOnNativeAdVideoPreceached_Lcom_applovin_nativeAds_AppLovinNativeAd_Handler ()
		{
			if (cb_onNativeAdVideoPreceached_Lcom_applovin_nativeAds_AppLovinNativeAd_ == null)
				cb_onNativeAdVideoPreceached_Lcom_applovin_nativeAds_AppLovinNativeAd_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnNativeAdVideoPreceached_Lcom_applovin_nativeAds_AppLovinNativeAd_);
			return cb_onNativeAdVideoPreceached_Lcom_applovin_nativeAds_AppLovinNativeAd_;
		}

		static void n_OnNativeAdVideoPreceached_Lcom_applovin_nativeAds_AppLovinNativeAd_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Applovin.NativeAds.IAppLovinNativeAd p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnNativeAdVideoPreceached (p0);
		}

		IntPtr id_onNativeAdVideoPreceached_Lcom_applovin_nativeAds_AppLovinNativeAd_;
		public unsafe void OnNativeAdVideoPreceached (global::Com.Applovin.NativeAds.IAppLovinNativeAd p0)
		{
			// The method name and signature string must match the Java interface exactly, or the
			// lookup fails.
			if (id_onNativeAdVideoPreceached_Lcom_applovin_nativeAds_AppLovinNativeAd_ == IntPtr.Zero)
				id_onNativeAdVideoPreceached_Lcom_applovin_nativeAds_AppLovinNativeAd_ = JNIEnv.GetMethodID (class_ref, "onNativeAdVideoPreceached", "(Lcom/applovin/nativeAds/AppLovinNativeAd;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onNativeAdVideoPreceached_Lcom_applovin_nativeAds_AppLovinNativeAd_, __args);
		}

	}
}
