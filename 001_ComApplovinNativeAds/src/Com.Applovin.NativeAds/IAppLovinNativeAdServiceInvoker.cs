/*
 * Wraps a Java object implementing the native-ad service interface, letting .NET code ask it to
 * load a batch of ads, load the next ad or precache an ad's resources. Each request reports back
 * through a listener argument. Managed calls resolve a JNI method ID lazily on the object's
 * runtime class and pass the arguments in a stack array; a null listener or ad is sent as a Java
 * null. The static n_ callbacks handle the reverse direction, turning a Java call on a
 * managed-implemented service into a call on the managed interface method, with peers resolved
 * from the handles.
 */
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Util;
using System;

namespace Com.Applovin.NativeAds {
	/// <summary>
	/// Registered under the Java interface name; DoNotGenerateAcw suppresses a generated Java
	/// wrapper class for it.
	/// </summary>
	[global::Android.Runtime.Register ("com/applovin/nativeAds/AppLovinNativeAdService", DoNotGenerateAcw=true)]
	internal class IAppLovinNativeAdServiceInvoker : global::Java.Lang.Object, global::Com.Applovin.NativeAds.IAppLovinNativeAdService {

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/applovin/nativeAds/AppLovinNativeAdService", typeof (IAppLovinNativeAdServiceInvoker));

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Global reference to the wrapped object's class, created in the constructor and deleted
		/// in Dispose. Every method ID below is looked up on it.
		/// </summary>
		IntPtr class_ref;

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a raw service handle as its managed peer; transfer sets who owns the reference
		/// afterwards.
		/// </summary>
		public static global::Com.Applovin.NativeAds.IAppLovinNativeAdService GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdService> (handle, transfer);
		}

		/// <summary>
		/// Rejects a handle whose object is not an instance of the service interface before the
		/// base class takes ownership of it.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.applovin.nativeAds.AppLovinNativeAdService"));
			return handle;
		}

		/// <summary>
		/// Zeroing class_ref after the delete keeps repeated Dispose calls from deleting the same
		/// global reference twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IAppLovinNativeAdServiceInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The class reference from GetObjectClass is local to this JNI frame. It is made
			// global so that lazy method-ID lookups in later calls can use it, then the local
			// reference is freed.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate cb_loadNativeAds_ILcom_applovin_nativeAds_AppLovinNativeAdLoadListener_;
		/// <summary>
		/// Creates and caches the delegate for the loadNativeAds callback. _JniMarshal_PPIL_V
		/// matches its parameters: environment pointer, object pointer, int, listener reference and
		/// a void return.
		/// </summary>
		static Delegate GetLoadNativeAds_ILcom_applovin_nativeAds_AppLovinNativeAdLoadListener_Handler ()
		{
			if (cb_loadNativeAds_ILcom_applovin_nativeAds_AppLovinNativeAdLoadListener_ == null)
				cb_loadNativeAds_ILcom_applovin_nativeAds_AppLovinNativeAdLoadListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIL_V) n_LoadNativeAds_ILcom_applovin_nativeAds_AppLovinNativeAdLoadListener_);
			return cb_loadNativeAds_ILcom_applovin_nativeAds_AppLovinNativeAdLoadListener_;
		}

		/// <summary>
		/// Looks up the managed service and listener peers for the handles without taking their
		/// references, and calls LoadNativeAds with the int passed through unchanged.
		/// </summary>
		static void n_LoadNativeAds_ILcom_applovin_nativeAds_AppLovinNativeAdLoadListener_ (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAdService __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdService> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener p1 = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.LoadNativeAds (p0, p1);
		}

		/// <summary>
		/// Per-instance cache for the loadNativeAds method ID; IntPtr.Zero means it is not yet
		/// resolved.
		/// </summary>
		IntPtr id_loadNativeAds_ILcom_applovin_nativeAds_AppLovinNativeAdLoadListener_;
		public unsafe void LoadNativeAds (int p0, global::Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener p1)
		{
			if (id_loadNativeAds_ILcom_applovin_nativeAds_AppLovinNativeAdLoadListener_ == IntPtr.Zero)
				id_loadNativeAds_ILcom_applovin_nativeAds_AppLovinNativeAdLoadListener_ = JNIEnv.GetMethodID (class_ref, "loadNativeAds", "(ILcom/applovin/nativeAds/AppLovinNativeAdLoadListener;)V");
			// The int goes first and the listener second, an order fixed by the signature string;
			// a null listener becomes a null Java reference.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_loadNativeAds_ILcom_applovin_nativeAds_AppLovinNativeAdLoadListener_, __args);
		}

		/// <summary>
		/// Delegate cache for loadNextAd, whose callback takes only a listener reference.
		/// </summary>
		static Delegate cb_loadNextAd_Lcom_applovin_nativeAds_AppLovinNativeAdLoadListener_;
		static Delegate GetLoadNextAd_Lcom_applovin_nativeAds_AppLovinNativeAdLoadListener_Handler ()
		{
			if (cb_loadNextAd_Lcom_applovin_nativeAds_AppLovinNativeAdLoadListener_ == null)
				cb_loadNextAd_Lcom_applovin_nativeAds_AppLovinNativeAdLoadListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_LoadNextAd_Lcom_applovin_nativeAds_AppLovinNativeAdLoadListener_);
			return cb_loadNextAd_Lcom_applovin_nativeAds_AppLovinNativeAdLoadListener_;
		}

		/// <summary>
		/// Resolves the service and the listener from their handles and forwards the call to
		/// LoadNextAd.
		/// </summary>
		static void n_LoadNextAd_Lcom_applovin_nativeAds_AppLovinNativeAdLoadListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAdService __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdService> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LoadNextAd (p0);
		}

		IntPtr id_loadNextAd_Lcom_applovin_nativeAds_AppLovinNativeAdLoadListener_;
		/// <summary>
		/// Resolves the loadNextAd method ID on first use, then calls it with the listener handle,
		/// or IntPtr.Zero for null.
		/// </summary>
		public unsafe void LoadNextAd (global::Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener p0)
		{
			if (id_loadNextAd_Lcom_applovin_nativeAds_AppLovinNativeAdLoadListener_ == IntPtr.Zero)
				id_loadNextAd_Lcom_applovin_nativeAds_AppLovinNativeAdLoadListener_ = JNIEnv.GetMethodID (class_ref, "loadNextAd", "(Lcom/applovin/nativeAds/AppLovinNativeAdLoadListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_loadNextAd_Lcom_applovin_nativeAds_AppLovinNativeAdLoadListener_, __args);
		}

		/// <summary>
		/// Delegate cache for precacheResources; its marshal type takes two object references, the
		/// ad and the precache listener.
		/// </summary>
		static Delegate cb_precacheResources_Lcom_applovin_nativeAds_AppLovinNativeAd_Lcom_applovin_nativeAds_AppLovinNativeAdPrecacheListener_;
		static Delegate GetPrecacheResources_Lcom_applovin_nativeAds_AppLovinNativeAd_Lcom_applovin_nativeAds_AppLovinNativeAdPrecacheListener_Handler ()
		{
			if (cb_precacheResources_Lcom_applovin_nativeAds_AppLovinNativeAd_Lcom_applovin_nativeAds_AppLovinNativeAdPrecacheListener_ == null)
				cb_precacheResources_Lcom_applovin_nativeAds_AppLovinNativeAd_Lcom_applovin_nativeAds_AppLovinNativeAdPrecacheListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_PrecacheResources_Lcom_applovin_nativeAds_AppLovinNativeAd_Lcom_applovin_nativeAds_AppLovinNativeAdPrecacheListener_);
			return cb_precacheResources_Lcom_applovin_nativeAds_AppLovinNativeAd_Lcom_applovin_nativeAds_AppLovinNativeAdPrecacheListener_;
		}

		/// <summary>
		/// Both incoming handles are resolved to managed peers without taking ownership before
		/// PrecacheResources runs.
		/// </summary>
		static void n_PrecacheResources_Lcom_applovin_nativeAds_AppLovinNativeAd_Lcom_applovin_nativeAds_AppLovinNativeAdPrecacheListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAdService __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdService> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Applovin.NativeAds.IAppLovinNativeAd p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener p1 = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.PrecacheResources (p0, p1);
		}

		IntPtr id_precacheResources_Lcom_applovin_nativeAds_AppLovinNativeAd_Lcom_applovin_nativeAds_AppLovinNativeAdPrecacheListener_;
		public unsafe void PrecacheResources (global::Com.Applovin.NativeAds.IAppLovinNativeAd p0, global::Com.Applovin.NativeAds.IAppLovinNativeAdPrecacheListener p1)
		{
			if (id_precacheResources_Lcom_applovin_nativeAds_AppLovinNativeAd_Lcom_applovin_nativeAds_AppLovinNativeAdPrecacheListener_ == IntPtr.Zero)
				id_precacheResources_Lcom_applovin_nativeAds_AppLovinNativeAd_Lcom_applovin_nativeAds_AppLovinNativeAdPrecacheListener_ = JNIEnv.GetMethodID (class_ref, "precacheResources", "(Lcom/applovin/nativeAds/AppLovinNativeAd;Lcom/applovin/nativeAds/AppLovinNativeAdPrecacheListener;)V");
			// Two reference slots: the ad, then the listener that receives the precache outcome,
			// each IntPtr.Zero when null.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_precacheResources_Lcom_applovin_nativeAds_AppLovinNativeAd_Lcom_applovin_nativeAds_AppLovinNativeAdPrecacheListener_, __args);
		}

	}
}
