/*
 * Lets managed code drive a Java object of class com/applovin/adview/AdViewController through the
 * IAdViewController interface, and lets Java call into a managed implementation of that same
 * interface. Each outgoing member looks up its Java method ID once per instance against the
 * object's runtime class, caches it in an id_ field, and invokes it on Handle through JNIEnv,
 * turning strings and peer objects into JNI handles on the way. Each incoming path pairs a lazily
 * built static delegate with a static n_ method that turns the raw JNI pointers back into managed
 * peers and calls the interface member. The constructor must validate the handle and create the
 * global class reference before any member runs, and Dispose releases that reference.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Applovin.Adview {

	/// <summary>
	/// Ties this managed class to the Java type name; DoNotGenerateAcw means no Android callable
	/// wrapper is made for it, so instances only ever wrap Java objects that already exist.
	/// </summary>
	[global::Android.Runtime.Register ("com/applovin/adview/AdViewController", DoNotGenerateAcw=true)]
	internal class IAdViewControllerInvoker : global::Java.Lang.Object, global::Com.Applovin.Adview.IAdViewController {
		/// <summary>
		/// Shared by every instance of this class: holds the Java class for the JNI type name and
		/// links it to this managed type; java_class_ref, JniPeerMembers and ThresholdType all read
		/// from it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/applovin/adview/AdViewController", typeof (IAdViewControllerInvoker));

		/// <summary>
		/// Handle of the declared Java class, used only by Validate for the instance-of test;
		/// unlike class_ref, it is not the runtime class of any one object.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Returns the shared _members table rather than anything per instance.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports class_ref, the runtime class of this particular object, which is zero before the
		/// constructor body runs and again after Dispose.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// The managed type recorded in _members, which is this invoker class.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the Java runtime class of this object, created in the constructor
		/// and released in Dispose; every GetMethodID lookup below resolves against it, so it has
		/// to be set whenever a member is called.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Resolves a raw handle to its managed IAdViewController peer through
		/// Java.Lang.Object.GetObject; transfer tells that call whether ownership of the caller's
		/// reference passes along with the handle. The ! only quiets nullable analysis.
		/// </summary>
		public static global::Com.Applovin.Adview.IAdViewController GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (handle, transfer)!;
		}

		/// <summary>
		/// Runs as the argument to the base constructor, so a handle of the wrong type is rejected
		/// before any wrapper state exists. Example: a handle to a java.lang.String fails
		/// IsInstanceOf and the message names java.lang.String and
		/// com.applovin.adview.AdViewController; a matching handle is returned unchanged.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new global::System.InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "com.applovin.adview.AdViewController"));
			return handle;
		}

		/// <summary>
		/// Releases the global class reference before the base disposal. Zeroing it afterwards
		/// makes a second Dispose skip DeleteGlobalRef instead of freeing the same reference twice.
		/// The cached method IDs are left alone, since JNI method IDs are not references and need
		/// no release.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Validate has already run by the time this body starts, so Handle is known to be an
		/// AdViewController instance.
		/// </summary>
		public IAdViewControllerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass yields a local reference, valid only within the current native frame.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			// Promoted to a global reference so class_ref stays valid across later calls and
			// threads.
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			// The local reference is redundant once the global one exists; deleting it keeps the
			// local reference table from filling up.
			JNIEnv.DeleteLocalRef (local_ref);
		}
		/// <summary>
		/// Delegate for calls from Java into isAdReadyToDisplay, built on first request and kept in
		/// a static field for reuse. Warning 0169 (unused private member) is silenced around each
		/// handler pair because nothing in this class refers to them directly.
		/// </summary>
		static Delegate? cb_isAdReadyToDisplay;
#pragma warning disable 0169
		/// <summary>
		/// Creates the delegate only when the field is still null, then hands back the cached one
		/// on every later call.
		/// </summary>
		static Delegate GetIsAdReadyToDisplayHandler ()
		{
			// The delegate type has to match the parameter and return shape of
			// n_IsAdReadyToDisplay exactly for the wrapper to bind it.
			if (cb_isAdReadyToDisplay == null)
				cb_isAdReadyToDisplay = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsAdReadyToDisplay);
			return cb_isAdReadyToDisplay;
		}

		/// <summary>
		/// Entry point from Java: DoNotTransfer leaves the this reference owned by the Java caller,
		/// so the peer lookup neither takes nor frees it. The managed property value goes straight
		/// back as the JNI boolean result.
		/// </summary>
		static bool n_IsAdReadyToDisplay (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsAdReadyToDisplay;
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance method ID cache; zero means not looked up yet.
		/// </summary>
		IntPtr id_isAdReadyToDisplay;
		public bool IsAdReadyToDisplay {
			get {
				// Looked up once by name and the JNI signature ()Z, meaning no arguments and a
				// boolean result.
				if (id_isAdReadyToDisplay == IntPtr.Zero)
					id_isAdReadyToDisplay = JNIEnv.GetMethodID (class_ref, "isAdReadyToDisplay", "()Z");
				// Calls the Java method on this instance on every read; the result is never
				// cached.
				return JNIEnv.CallBooleanMethod  (Handle, id_isAdReadyToDisplay);
			}
		}

		/// <summary>
		/// Delegate cache for Java calls into getSize, created on first use like the others.
		/// </summary>
		static Delegate? cb_getSize;
#pragma warning disable 0169
		static Delegate GetGetSizeHandler ()
		{
			if (cb_getSize == null)
				cb_getSize = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSize);
			return cb_getSize;
		}

		/// <summary>
		/// ToLocalJniHandle gives Java a local reference to the size object the managed
		/// implementation returns.
		/// </summary>
		static IntPtr n_GetSize (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Size);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for getSize, filled on the first read of Size.
		/// </summary>
		IntPtr id_getSize;
		public unsafe global::Com.Applovin.Sdk.AppLovinAdSize? Size {
			get {
				if (id_getSize == IntPtr.Zero)
					id_getSize = JNIEnv.GetMethodID (class_ref, "getSize", "()Lcom/applovin/sdk/AppLovinAdSize;");
				// CallObjectMethod returns a new local reference; TransferLocalRef hands it to
				// GetObject, which takes over releasing it, so no DeleteLocalRef follows. A null
				// Java result gives a null Size.
				return global::Java.Lang.Object.GetObject<global::Com.Applovin.Sdk.AppLovinAdSize> (JNIEnv.CallObjectMethod  (Handle, id_getSize), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getZoneId;
#pragma warning disable 0169
		static Delegate GetGetZoneIdHandler ()
		{
			if (cb_getZoneId == null)
				cb_getZoneId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetZoneId);
			return cb_getZoneId;
		}

		/// <summary>
		/// NewString turns the managed zone id into a new Java string reference that is returned to
		/// the Java caller.
		/// </summary>
		static IntPtr n_GetZoneId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.ZoneId);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for getZoneId, whose signature returns java.lang.String.
		/// </summary>
		IntPtr id_getZoneId;
		public unsafe string? ZoneId {
			get {
				if (id_getZoneId == IntPtr.Zero)
					id_getZoneId = JNIEnv.GetMethodID (class_ref, "getZoneId", "()Ljava/lang/String;");
				// GetString copies the Java string into a managed one and, because of
				// TransferLocalRef, also frees the local reference CallObjectMethod returned.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getZoneId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Delegate cache for contractAd; this and the following no-argument void members all
		/// follow the same pattern.
		/// </summary>
		static Delegate? cb_contractAd;
#pragma warning disable 0169
		static Delegate GetContractAdHandler ()
		{
			if (cb_contractAd == null)
				cb_contractAd = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_ContractAd);
			return cb_contractAd;
		}

		/// <summary>
		/// Resolves the managed peer without taking ownership of the reference, then calls
		/// ContractAd on it.
		/// </summary>
		static void n_ContractAd (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.ContractAd ();
		}
#pragma warning restore 0169

		IntPtr id_contractAd;
		/// <summary>
		/// Plain void call with signature ()V; nothing is passed, returned or converted.
		/// </summary>
		public unsafe void ContractAd ()
		{
			if (id_contractAd == IntPtr.Zero)
				id_contractAd = JNIEnv.GetMethodID (class_ref, "contractAd", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_contractAd);
		}

		/// <summary>
		/// Delegate cache for Java calls into destroy.
		/// </summary>
		static Delegate? cb_destroy;
#pragma warning disable 0169
		static Delegate GetDestroyHandler ()
		{
			if (cb_destroy == null)
				cb_destroy = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Destroy);
			return cb_destroy;
		}

		/// <summary>
		/// Forwards a Java destroy call to the managed implementation.
		/// </summary>
		static void n_Destroy (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Destroy ();
		}
#pragma warning restore 0169

		IntPtr id_destroy;
		/// <summary>
		/// Only invokes the Java destroy method; it does not dispose this wrapper or release
		/// class_ref, which still takes a call to Dispose.
		/// </summary>
		public unsafe void Destroy ()
		{
			if (id_destroy == IntPtr.Zero)
				id_destroy = JNIEnv.GetMethodID (class_ref, "destroy", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_destroy);
		}

		/// <summary>
		/// Delegate cache for expandAd, the first member here that takes an argument.
		/// </summary>
		static Delegate? cb_expandAd_Landroid_graphics_PointF_;
#pragma warning disable 0169
		static Delegate GetExpandAd_Landroid_graphics_PointF_Handler ()
		{
			if (cb_expandAd_Landroid_graphics_PointF_ == null)
				cb_expandAd_Landroid_graphics_PointF_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_ExpandAd_Landroid_graphics_PointF_);
			return cb_expandAd_Landroid_graphics_PointF_;
		}

		/// <summary>
		/// The point argument is wrapped as a managed PointF peer with DoNotTransfer, so the Java
		/// caller keeps its reference; a null Java argument arrives as null.
		/// </summary>
		static void n_ExpandAd_Landroid_graphics_PointF_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Graphics.PointF? p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.PointF> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.ExpandAd (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for expandAd taking an android.graphics.PointF.
		/// </summary>
		IntPtr id_expandAd_Landroid_graphics_PointF_;
		public unsafe void ExpandAd (global::Android.Graphics.PointF? p0)
		{
			if (id_expandAd_Landroid_graphics_PointF_ == IntPtr.Zero)
				id_expandAd_Landroid_graphics_PointF_ = JNIEnv.GetMethodID (class_ref, "expandAd", "(Landroid/graphics/PointF;)V");
			// stackalloc puts the one-slot argument array on the stack for the length of this
			// call, so there is no heap allocation and nothing to free.
			JValue* __args = stackalloc JValue [1];
			// JValue carries the point's JNI handle into the call.
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod  (Handle, id_expandAd_Landroid_graphics_PointF_, __args);
		}

		/// <summary>
		/// Delegate cache for initializeAdView, whose six reference arguments make it the widest
		/// entry point here.
		/// </summary>
		static Delegate? cb_initializeAdView_Lcom_applovin_adview_AppLovinAdView_Landroid_content_Context_Lcom_applovin_sdk_AppLovinAdSize_Ljava_lang_String_Lcom_applovin_sdk_AppLovinSdk_Landroid_util_AttributeSet_;
#pragma warning disable 0169
		static Delegate GetInitializeAdView_Lcom_applovin_adview_AppLovinAdView_Landroid_content_Context_Lcom_applovin_sdk_AppLovinAdSize_Ljava_lang_String_Lcom_applovin_sdk_AppLovinSdk_Landroid_util_AttributeSet_Handler ()
		{
			if (cb_initializeAdView_Lcom_applovin_adview_AppLovinAdView_Landroid_content_Context_Lcom_applovin_sdk_AppLovinAdSize_Ljava_lang_String_Lcom_applovin_sdk_AppLovinSdk_Landroid_util_AttributeSet_ == null)
				cb_initializeAdView_Lcom_applovin_adview_AppLovinAdView_Landroid_content_Context_Lcom_applovin_sdk_AppLovinAdSize_Ljava_lang_String_Lcom_applovin_sdk_AppLovinSdk_Landroid_util_AttributeSet_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLLLL_V) n_InitializeAdView_Lcom_applovin_adview_AppLovinAdView_Landroid_content_Context_Lcom_applovin_sdk_AppLovinAdSize_Ljava_lang_String_Lcom_applovin_sdk_AppLovinSdk_Landroid_util_AttributeSet_);
			return cb_initializeAdView_Lcom_applovin_adview_AppLovinAdView_Landroid_content_Context_Lcom_applovin_sdk_AppLovinAdSize_Ljava_lang_String_Lcom_applovin_sdk_AppLovinSdk_Landroid_util_AttributeSet_;
		}

		/// <summary>
		/// Each of the six arguments is converted separately with DoNotTransfer, because the Java
		/// caller still owns every reference it passed. The ! on p3 only quiets nullable analysis,
		/// so a null Java string still reaches InitializeAdView as null.
		/// </summary>
		static void n_InitializeAdView_Lcom_applovin_adview_AppLovinAdView_Landroid_content_Context_Lcom_applovin_sdk_AppLovinAdSize_Ljava_lang_String_Lcom_applovin_sdk_AppLovinSdk_Landroid_util_AttributeSet_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2, IntPtr native_p3, IntPtr native_p4, IntPtr native_p5)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Applovin.Adview.AppLovinAdView? p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.AppLovinAdView> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context? p1 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Com.Applovin.Sdk.AppLovinAdSize? p2 = global::Java.Lang.Object.GetObject<global::Com.Applovin.Sdk.AppLovinAdSize> (native_p2, JniHandleOwnership.DoNotTransfer);
			string? p3 = JNIEnv.GetString (native_p3, JniHandleOwnership.DoNotTransfer);
			global::Com.Applovin.Sdk.AppLovinSdk? p4 = global::Java.Lang.Object.GetObject<global::Com.Applovin.Sdk.AppLovinSdk> (native_p4, JniHandleOwnership.DoNotTransfer);
			global::Android.Util.IAttributeSet? p5 = global::Java.Lang.Object.GetObject<global::Android.Util.IAttributeSet> (native_p5, JniHandleOwnership.DoNotTransfer);
			__this.InitializeAdView (p0, p1, p2, p3!, p4, p5);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for the six-argument initializeAdView signature.
		/// </summary>
		IntPtr id_initializeAdView_Lcom_applovin_adview_AppLovinAdView_Landroid_content_Context_Lcom_applovin_sdk_AppLovinAdSize_Ljava_lang_String_Lcom_applovin_sdk_AppLovinSdk_Landroid_util_AttributeSet_;
		public unsafe void InitializeAdView (global::Com.Applovin.Adview.AppLovinAdView? p0, global::Android.Content.Context? p1, global::Com.Applovin.Sdk.AppLovinAdSize? p2, string? p3, global::Com.Applovin.Sdk.AppLovinSdk? p4, global::Android.Util.IAttributeSet? p5)
		{
			// The JNI signature lists the parameter types in order: view, context, size, string,
			// sdk, attribute set; the argument array below has to follow that same order.
			if (id_initializeAdView_Lcom_applovin_adview_AppLovinAdView_Landroid_content_Context_Lcom_applovin_sdk_AppLovinAdSize_Ljava_lang_String_Lcom_applovin_sdk_AppLovinSdk_Landroid_util_AttributeSet_ == IntPtr.Zero)
				id_initializeAdView_Lcom_applovin_adview_AppLovinAdView_Landroid_content_Context_Lcom_applovin_sdk_AppLovinAdSize_Ljava_lang_String_Lcom_applovin_sdk_AppLovinSdk_Landroid_util_AttributeSet_ = JNIEnv.GetMethodID (class_ref, "initializeAdView", "(Lcom/applovin/adview/AppLovinAdView;Landroid/content/Context;Lcom/applovin/sdk/AppLovinAdSize;Ljava/lang/String;Lcom/applovin/sdk/AppLovinSdk;Landroid/util/AttributeSet;)V");
			// The string is the only argument that needs a new Java object made here; the others
			// are already Java peers with handles.
			IntPtr native_p3 = JNIEnv.NewString (p3);
			// Six slots, where slot i holds parameter pi.
			JValue* __args = stackalloc JValue [6];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			__args [3] = new JValue (native_p3);
			__args [4] = new JValue (p4);
			__args [5] = new JValue (p5);
			JNIEnv.CallVoidMethod  (Handle, id_initializeAdView_Lcom_applovin_adview_AppLovinAdView_Landroid_content_Context_Lcom_applovin_sdk_AppLovinAdSize_Ljava_lang_String_Lcom_applovin_sdk_AppLovinSdk_Landroid_util_AttributeSet_, __args);
			// Frees the local string reference made above; the Java method has already returned,
			// so the reference is no longer needed here.
			JNIEnv.DeleteLocalRef (native_p3);
		}

		/// <summary>
		/// Delegate cache for loadNextAd.
		/// </summary>
		static Delegate? cb_loadNextAd;
#pragma warning disable 0169
		static Delegate GetLoadNextAdHandler ()
		{
			if (cb_loadNextAd == null)
				cb_loadNextAd = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_LoadNextAd);
			return cb_loadNextAd;
		}

		/// <summary>
		/// Forwards a Java loadNextAd call to the managed implementation.
		/// </summary>
		static void n_LoadNextAd (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.LoadNextAd ();
		}
#pragma warning restore 0169

		IntPtr id_loadNextAd;
		/// <summary>
		/// No arguments and no result; any effect happens on the Java side.
		/// </summary>
		public unsafe void LoadNextAd ()
		{
			if (id_loadNextAd == IntPtr.Zero)
				id_loadNextAd = JNIEnv.GetMethodID (class_ref, "loadNextAd", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_loadNextAd);
		}

		/// <summary>
		/// Delegate cache for onAttachedToWindow.
		/// </summary>
		static Delegate? cb_onAttachedToWindow;
#pragma warning disable 0169
		static Delegate GetOnAttachedToWindowHandler ()
		{
			if (cb_onAttachedToWindow == null)
				cb_onAttachedToWindow = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnAttachedToWindow);
			return cb_onAttachedToWindow;
		}

		/// <summary>
		/// Forwards the Java call to the managed OnAttachedToWindow.
		/// </summary>
		static void n_OnAttachedToWindow (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnAttachedToWindow ();
		}
#pragma warning restore 0169

		IntPtr id_onAttachedToWindow;
		/// <summary>
		/// Calls the Java onAttachedToWindow method on this instance.
		/// </summary>
		public unsafe void OnAttachedToWindow ()
		{
			if (id_onAttachedToWindow == IntPtr.Zero)
				id_onAttachedToWindow = JNIEnv.GetMethodID (class_ref, "onAttachedToWindow", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onAttachedToWindow);
		}

		/// <summary>
		/// Delegate cache for onDetachedFromWindow.
		/// </summary>
		static Delegate? cb_onDetachedFromWindow;
#pragma warning disable 0169
		static Delegate GetOnDetachedFromWindowHandler ()
		{
			if (cb_onDetachedFromWindow == null)
				cb_onDetachedFromWindow = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnDetachedFromWindow);
			return cb_onDetachedFromWindow;
		}

		/// <summary>
		/// Forwards the Java call to the managed OnDetachedFromWindow.
		/// </summary>
		static void n_OnDetachedFromWindow (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnDetachedFromWindow ();
		}
#pragma warning restore 0169

		IntPtr id_onDetachedFromWindow;
		/// <summary>
		/// Calls the Java onDetachedFromWindow method on this instance.
		/// </summary>
		public unsafe void OnDetachedFromWindow ()
		{
			if (id_onDetachedFromWindow == IntPtr.Zero)
				id_onDetachedFromWindow = JNIEnv.GetMethodID (class_ref, "onDetachedFromWindow", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onDetachedFromWindow);
		}

		/// <summary>
		/// Delegate cache for pause; resume below mirrors it.
		/// </summary>
		static Delegate? cb_pause;
#pragma warning disable 0169
		static Delegate GetPauseHandler ()
		{
			if (cb_pause == null)
				cb_pause = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Pause);
			return cb_pause;
		}

		/// <summary>
		/// Forwards a Java pause call to the managed implementation.
		/// </summary>
		static void n_Pause (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Pause ();
		}
#pragma warning restore 0169

		IntPtr id_pause;
		/// <summary>
		/// Calls the Java pause method with signature ()V.
		/// </summary>
		public unsafe void Pause ()
		{
			if (id_pause == IntPtr.Zero)
				id_pause = JNIEnv.GetMethodID (class_ref, "pause", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_pause);
		}

		/// <summary>
		/// The two renderAd overloads keep separate delegate and ID fields because JNI tells Java
		/// overloads apart only by their signatures.
		/// </summary>
		static Delegate? cb_renderAd_Lcom_applovin_sdk_AppLovinAd_;
#pragma warning disable 0169
		static Delegate GetRenderAd_Lcom_applovin_sdk_AppLovinAd_Handler ()
		{
			if (cb_renderAd_Lcom_applovin_sdk_AppLovinAd_ == null)
				cb_renderAd_Lcom_applovin_sdk_AppLovinAd_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_RenderAd_Lcom_applovin_sdk_AppLovinAd_);
			return cb_renderAd_Lcom_applovin_sdk_AppLovinAd_;
		}

		/// <summary>
		/// The ad argument is wrapped as the managed IAppLovinAd interface without taking ownership
		/// of its reference.
		/// </summary>
		static void n_RenderAd_Lcom_applovin_sdk_AppLovinAd_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Applovin.Sdk.IAppLovinAd? p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.Sdk.IAppLovinAd> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.RenderAd (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for the one-argument renderAd.
		/// </summary>
		IntPtr id_renderAd_Lcom_applovin_sdk_AppLovinAd_;
		public unsafe void RenderAd (global::Com.Applovin.Sdk.IAppLovinAd? p0)
		{
			if (id_renderAd_Lcom_applovin_sdk_AppLovinAd_ == IntPtr.Zero)
				id_renderAd_Lcom_applovin_sdk_AppLovinAd_ = JNIEnv.GetMethodID (class_ref, "renderAd", "(Lcom/applovin/sdk/AppLovinAd;)V");
			// One slot holding the ad's handle.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod  (Handle, id_renderAd_Lcom_applovin_sdk_AppLovinAd_, __args);
		}

		/// <summary>
		/// Delegate cache for the renderAd overload that also takes a string.
		/// </summary>
		static Delegate? cb_renderAd_Lcom_applovin_sdk_AppLovinAd_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetRenderAd_Lcom_applovin_sdk_AppLovinAd_Ljava_lang_String_Handler ()
		{
			if (cb_renderAd_Lcom_applovin_sdk_AppLovinAd_Ljava_lang_String_ == null)
				cb_renderAd_Lcom_applovin_sdk_AppLovinAd_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_RenderAd_Lcom_applovin_sdk_AppLovinAd_Ljava_lang_String_);
			return cb_renderAd_Lcom_applovin_sdk_AppLovinAd_Ljava_lang_String_;
		}

		/// <summary>
		/// Both arguments are converted with DoNotTransfer; as with InitializeAdView, the ! on p1
		/// does not turn a null Java string into a non-null one.
		/// </summary>
		static void n_RenderAd_Lcom_applovin_sdk_AppLovinAd_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Applovin.Sdk.IAppLovinAd? p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.Sdk.IAppLovinAd> (native_p0, JniHandleOwnership.DoNotTransfer);
			string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.RenderAd (p0, p1!);
		}
#pragma warning restore 0169

		/// <summary>
		/// Kept apart from the one-argument ID; sharing it would invoke the other Java overload
		/// with the wrong argument count.
		/// </summary>
		IntPtr id_renderAd_Lcom_applovin_sdk_AppLovinAd_Ljava_lang_String_;
		public unsafe void RenderAd (global::Com.Applovin.Sdk.IAppLovinAd? p0, string? p1)
		{
			if (id_renderAd_Lcom_applovin_sdk_AppLovinAd_Ljava_lang_String_ == IntPtr.Zero)
				id_renderAd_Lcom_applovin_sdk_AppLovinAd_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "renderAd", "(Lcom/applovin/sdk/AppLovinAd;Ljava/lang/String;)V");
			// A local reference for the string, released right after the call below.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (native_p1);
			JNIEnv.CallVoidMethod  (Handle, id_renderAd_Lcom_applovin_sdk_AppLovinAd_Ljava_lang_String_, __args);
			// Frees the temporary string reference created for this call.
			JNIEnv.DeleteLocalRef (native_p1);
		}

		/// <summary>
		/// Delegate cache for resume.
		/// </summary>
		static Delegate? cb_resume;
#pragma warning disable 0169
		static Delegate GetResumeHandler ()
		{
			if (cb_resume == null)
				cb_resume = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Resume);
			return cb_resume;
		}

		/// <summary>
		/// Forwards a Java resume call to the managed implementation.
		/// </summary>
		static void n_Resume (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Resume ();
		}
#pragma warning restore 0169

		IntPtr id_resume;
		/// <summary>
		/// Calls the Java resume method on this instance.
		/// </summary>
		public unsafe void Resume ()
		{
			if (id_resume == IntPtr.Zero)
				id_resume = JNIEnv.GetMethodID (class_ref, "resume", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_resume);
		}

		/// <summary>
		/// Delegate cache for setAdClickListener; the three listener setters that follow share this
		/// same shape.
		/// </summary>
		static Delegate? cb_setAdClickListener_Lcom_applovin_sdk_AppLovinAdClickListener_;
#pragma warning disable 0169
		static Delegate GetSetAdClickListener_Lcom_applovin_sdk_AppLovinAdClickListener_Handler ()
		{
			if (cb_setAdClickListener_Lcom_applovin_sdk_AppLovinAdClickListener_ == null)
				cb_setAdClickListener_Lcom_applovin_sdk_AppLovinAdClickListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAdClickListener_Lcom_applovin_sdk_AppLovinAdClickListener_);
			return cb_setAdClickListener_Lcom_applovin_sdk_AppLovinAdClickListener_;
		}

		/// <summary>
		/// The listener arrives as the managed IAppLovinAdClickListener interface, looked up
		/// without taking its reference.
		/// </summary>
		static void n_SetAdClickListener_Lcom_applovin_sdk_AppLovinAdClickListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Applovin.Sdk.IAppLovinAdClickListener? p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.Sdk.IAppLovinAdClickListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetAdClickListener (p0);
		}
#pragma warning restore 0169

		IntPtr id_setAdClickListener_Lcom_applovin_sdk_AppLovinAdClickListener_;
		/// <summary>
		/// Passes the listener's JNI handle to the Java setter; this wrapper keeps no listener of
		/// its own.
		/// </summary>
		public unsafe void SetAdClickListener (global::Com.Applovin.Sdk.IAppLovinAdClickListener? p0)
		{
			if (id_setAdClickListener_Lcom_applovin_sdk_AppLovinAdClickListener_ == IntPtr.Zero)
				id_setAdClickListener_Lcom_applovin_sdk_AppLovinAdClickListener_ = JNIEnv.GetMethodID (class_ref, "setAdClickListener", "(Lcom/applovin/sdk/AppLovinAdClickListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod  (Handle, id_setAdClickListener_Lcom_applovin_sdk_AppLovinAdClickListener_, __args);
		}

		/// <summary>
		/// Delegate cache for setAdDisplayListener.
		/// </summary>
		static Delegate? cb_setAdDisplayListener_Lcom_applovin_sdk_AppLovinAdDisplayListener_;
#pragma warning disable 0169
		static Delegate GetSetAdDisplayListener_Lcom_applovin_sdk_AppLovinAdDisplayListener_Handler ()
		{
			if (cb_setAdDisplayListener_Lcom_applovin_sdk_AppLovinAdDisplayListener_ == null)
				cb_setAdDisplayListener_Lcom_applovin_sdk_AppLovinAdDisplayListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAdDisplayListener_Lcom_applovin_sdk_AppLovinAdDisplayListener_);
			return cb_setAdDisplayListener_Lcom_applovin_sdk_AppLovinAdDisplayListener_;
		}

		/// <summary>
		/// Forwards the display listener from Java to the managed implementation.
		/// </summary>
		static void n_SetAdDisplayListener_Lcom_applovin_sdk_AppLovinAdDisplayListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Applovin.Sdk.IAppLovinAdDisplayListener? p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.Sdk.IAppLovinAdDisplayListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetAdDisplayListener (p0);
		}
#pragma warning restore 0169

		IntPtr id_setAdDisplayListener_Lcom_applovin_sdk_AppLovinAdDisplayListener_;
		/// <summary>
		/// Hands the display listener's handle to the Java setter.
		/// </summary>
		public unsafe void SetAdDisplayListener (global::Com.Applovin.Sdk.IAppLovinAdDisplayListener? p0)
		{
			if (id_setAdDisplayListener_Lcom_applovin_sdk_AppLovinAdDisplayListener_ == IntPtr.Zero)
				id_setAdDisplayListener_Lcom_applovin_sdk_AppLovinAdDisplayListener_ = JNIEnv.GetMethodID (class_ref, "setAdDisplayListener", "(Lcom/applovin/sdk/AppLovinAdDisplayListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod  (Handle, id_setAdDisplayListener_Lcom_applovin_sdk_AppLovinAdDisplayListener_, __args);
		}

		/// <summary>
		/// Delegate cache for setAdLoadListener.
		/// </summary>
		static Delegate? cb_setAdLoadListener_Lcom_applovin_sdk_AppLovinAdLoadListener_;
#pragma warning disable 0169
		static Delegate GetSetAdLoadListener_Lcom_applovin_sdk_AppLovinAdLoadListener_Handler ()
		{
			if (cb_setAdLoadListener_Lcom_applovin_sdk_AppLovinAdLoadListener_ == null)
				cb_setAdLoadListener_Lcom_applovin_sdk_AppLovinAdLoadListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAdLoadListener_Lcom_applovin_sdk_AppLovinAdLoadListener_);
			return cb_setAdLoadListener_Lcom_applovin_sdk_AppLovinAdLoadListener_;
		}

		/// <summary>
		/// Forwards the load listener from Java to the managed implementation.
		/// </summary>
		static void n_SetAdLoadListener_Lcom_applovin_sdk_AppLovinAdLoadListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Applovin.Sdk.IAppLovinAdLoadListener? p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.Sdk.IAppLovinAdLoadListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetAdLoadListener (p0);
		}
#pragma warning restore 0169

		IntPtr id_setAdLoadListener_Lcom_applovin_sdk_AppLovinAdLoadListener_;
		/// <summary>
		/// Hands the load listener's handle to the Java setter.
		/// </summary>
		public unsafe void SetAdLoadListener (global::Com.Applovin.Sdk.IAppLovinAdLoadListener? p0)
		{
			if (id_setAdLoadListener_Lcom_applovin_sdk_AppLovinAdLoadListener_ == IntPtr.Zero)
				id_setAdLoadListener_Lcom_applovin_sdk_AppLovinAdLoadListener_ = JNIEnv.GetMethodID (class_ref, "setAdLoadListener", "(Lcom/applovin/sdk/AppLovinAdLoadListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod  (Handle, id_setAdLoadListener_Lcom_applovin_sdk_AppLovinAdLoadListener_, __args);
		}

		/// <summary>
		/// Delegate cache for setAdViewEventListener, whose listener type lives in the adview
		/// package rather than sdk.
		/// </summary>
		static Delegate? cb_setAdViewEventListener_Lcom_applovin_adview_AppLovinAdViewEventListener_;
#pragma warning disable 0169
		static Delegate GetSetAdViewEventListener_Lcom_applovin_adview_AppLovinAdViewEventListener_Handler ()
		{
			if (cb_setAdViewEventListener_Lcom_applovin_adview_AppLovinAdViewEventListener_ == null)
				cb_setAdViewEventListener_Lcom_applovin_adview_AppLovinAdViewEventListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAdViewEventListener_Lcom_applovin_adview_AppLovinAdViewEventListener_);
			return cb_setAdViewEventListener_Lcom_applovin_adview_AppLovinAdViewEventListener_;
		}

		/// <summary>
		/// Forwards the view event listener from Java to the managed implementation.
		/// </summary>
		static void n_SetAdViewEventListener_Lcom_applovin_adview_AppLovinAdViewEventListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.Adview.IAdViewController __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAdViewController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Applovin.Adview.IAppLovinAdViewEventListener? p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.Adview.IAppLovinAdViewEventListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetAdViewEventListener (p0);
		}
#pragma warning restore 0169

		IntPtr id_setAdViewEventListener_Lcom_applovin_adview_AppLovinAdViewEventListener_;
		/// <summary>
		/// Hands the view event listener's handle to the Java setter, matching the adview package
		/// in its JNI signature.
		/// </summary>
		public unsafe void SetAdViewEventListener (global::Com.Applovin.Adview.IAppLovinAdViewEventListener? p0)
		{
			if (id_setAdViewEventListener_Lcom_applovin_adview_AppLovinAdViewEventListener_ == IntPtr.Zero)
				id_setAdViewEventListener_Lcom_applovin_adview_AppLovinAdViewEventListener_ = JNIEnv.GetMethodID (class_ref, "setAdViewEventListener", "(Lcom/applovin/adview/AppLovinAdViewEventListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod  (Handle, id_setAdViewEventListener_Lcom_applovin_adview_AppLovinAdViewEventListener_, __args);
		}

	}
}
