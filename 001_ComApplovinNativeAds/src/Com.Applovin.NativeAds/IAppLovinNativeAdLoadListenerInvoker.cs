/*
 * Bridges a Java native-ad load listener to managed code in both directions. The constructor
 * checks that the handle implements the listener interface and pins the object's runtime class as
 * a global reference. OnNativeAdsFailedToLoad and OnNativeAdsLoaded resolve and cache their method
 * IDs against that class on first call, then invoke the Java object. The static n_ callbacks run
 * the other way, wrapping Java arguments and forwarding them to a managed listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Applovin.NativeAds {

	[global::Android.Runtime.Register ("com/applovin/nativeAds/AppLovinNativeAdLoadListener", DoNotGenerateAcw=true)]
	internal class IAppLovinNativeAdLoadListenerInvoker : global::Java.Lang.Object, global::Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener {
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/applovin/nativeAds/AppLovinNativeAdLoadListener", typeof (IAppLovinNativeAdLoadListenerInvoker));

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		IntPtr class_ref;
		
		public static IAppLovinNativeAdLoadListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor. It throws InvalidCastException naming the object's
		/// actual Java class when the handle does not implement the listener interface.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.applovin.nativeAds.AppLovinNativeAdLoadListener"));
			return handle;
		}
		
		/// <summary>
		/// Releases the global class reference and zeroes it, so a repeated Dispose does not delete
		/// it twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}
		
		public IAppLovinNativeAdLoadListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The local class reference is promoted to a global one, which outlives the current
			// JNI frame, and the local one is then deleted.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}
		
		static Delegate? cb_onNativeAdsFailedToLoad_I;
#pragma warning disable 0169
		static Delegate GetOnNativeAdsFailedToLoad_IHandler ()
		{
			if (cb_onNativeAdsFailedToLoad_I == null)
				cb_onNativeAdsFailedToLoad_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_OnNativeAdsFailedToLoad_I);
			return cb_onNativeAdsFailedToLoad_I;
		}

		/// <summary>
		/// Receives the int from Java and forwards it unchanged to the managed listener's
		/// OnNativeAdsFailedToLoad.
		/// </summary>
		static void n_OnNativeAdsFailedToLoad_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnNativeAdsFailedToLoad (p0);
		}
#pragma warning restore 0169

		IntPtr id_onNativeAdsFailedToLoad_I;
		public unsafe void OnNativeAdsFailedToLoad (int p0)
		{
			if (id_onNativeAdsFailedToLoad_I == IntPtr.Zero)
				id_onNativeAdsFailedToLoad_I = JNIEnv.GetMethodID (class_ref, "onNativeAdsFailedToLoad", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onNativeAdsFailedToLoad_I, __args);
		}

		static Delegate? cb_onNativeAdsLoaded_Ljava_util_List_;
#pragma warning disable 0169
		static Delegate GetOnNativeAdsLoaded_Ljava_util_List_Handler ()
		{
			if (cb_onNativeAdsLoaded_Ljava_util_List_ == null)
				cb_onNativeAdsLoaded_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnNativeAdsLoaded_Ljava_util_List_);
			return cb_onNativeAdsLoaded_Ljava_util_List_;
		}

		static void n_OnNativeAdsLoaded_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAdLoadListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// FromJniHandle wraps the Java list without taking ownership of the caller's
			// reference. The trailing ! marks the result as non-null for the compiler.
			global::System.Collections.Generic.IList<global::Com.Applovin.NativeAds.IAppLovinNativeAd>? p0 = global::Android.Runtime.JavaList<global::Com.Applovin.NativeAds.IAppLovinNativeAd>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.OnNativeAdsLoaded (p0);
		}
#pragma warning restore 0169

		IntPtr id_onNativeAdsLoaded_Ljava_util_List_;
		public unsafe void OnNativeAdsLoaded (global::System.Collections.Generic.IList<global::Com.Applovin.NativeAds.IAppLovinNativeAd> p0)
		{
			if (id_onNativeAdsLoaded_Ljava_util_List_ == IntPtr.Zero)
				id_onNativeAdsLoaded_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "onNativeAdsLoaded", "(Ljava/util/List;)V");
			// ToLocalJniHandle yields a local Java list reference for p0, and this method owns
			// that reference.
			IntPtr native_p0 = global::Android.Runtime.JavaList<global::Com.Applovin.NativeAds.IAppLovinNativeAd>.ToLocalJniHandle (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onNativeAdsLoaded_Ljava_util_List_, __args);
			// Deleted only after CallVoidMethod returns, because Java uses the list during the
			// call. Skipping this would leave one local reference behind per call.
			JNIEnv.DeleteLocalRef (native_p0);
		}

	}
}
