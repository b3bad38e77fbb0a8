/*
 * Lets managed code call a Java object that implements the native-ad interface named in the
 * Register attribute. It also lets Java call into managed implementations of that same interface.
 * The constructor checks the handle and pins the object's runtime class as a global reference.
 * Each property or method then looks up its JNI method ID against that class on first use, caches
 * it in an instance field and invokes it through JNIEnv. The static n_ methods run the other way:
 * they find the managed object behind a Java reference and forward to its member, and the
 * Get...Handler methods build and cache delegates for them.
 */
using System;
using Android.Runtime;

namespace Com.Applovin.NativeAds {
	[global::Android.Runtime.Register ("com/applovin/nativeAds/AppLovinNativeAd", DoNotGenerateAcw=true)]
	internal class IAppLovinNativeAdInvoker : global::Java.Lang.Object, global::Com.Applovin.NativeAds.IAppLovinNativeAd {
		/// <summary>
		/// Peer metadata keyed by the Java interface name. Both java_class_ref and ThresholdType
		/// read from it, so this string and the one in the Register attribute name the same Java
		/// type.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/applovin/nativeAds/AppLovinNativeAd", typeof (IAppLovinNativeAdInvoker));

		/// <summary>
		/// Handle of the interface class itself, read only by Validate for the instance check. It
		/// is not the same as class_ref, which holds the wrapped object's concrete runtime class.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Gives the base Java.Lang.Object the pinned runtime class and this managed peer type as
		/// its threshold pair.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the wrapped object's runtime class, set in the constructor and
		/// released in Dispose. Every method-ID lookup below resolves against it, so members are
		/// found on the concrete class rather than on the interface.
		/// </summary>
		IntPtr class_ref;
		
		/// <summary>
		/// Wraps an existing JNI handle as the interface; transfer decides whether ownership of the
		/// handle passes to the returned wrapper.
		/// </summary>
		public static IAppLovinNativeAd? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<Com.Applovin.NativeAds.IAppLovinNativeAd> (handle, transfer);
		}

		/// <summary>
		/// Runs as the base constructor's argument, so it runs before any wrapper state exists. A
		/// handle whose object does not implement the interface throws InvalidCastException naming
		/// the object's actual Java class.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.applovin.nativeAds.AppLovinNativeAd"));
			return handle;
		}
		
		/// <summary>
		/// Deletes the global class reference and then zeroes it, so a second Dispose skips the
		/// delete. The base dispose then handles the object handle itself.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}
		
		public IAppLovinNativeAdInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference, which is valid only within the current JNI
			// frame. It is promoted to a global reference for the wrapper's lifetime, and the
			// local one is deleted at once so it does not linger in the local-reference table.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}
		
		/// <summary>
		/// Callback delegate for getAdId, built on first request. Because the field is static, all
		/// instances share it.
		/// </summary>
		static Delegate? cb_getAdId;
#pragma warning disable 0169
		/// <summary>
		/// Wraps n_GetAdId with JNINativeWrapper.CreateDelegate so Java can invoke it as a native
		/// method. The Func type fixes the JNI shape: env pointer, this pointer, and a long result.
		/// </summary>
		static Delegate GetGetAdIdHandler ()
		{
			if (cb_getAdId == null)
				cb_getAdId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long>) n_GetAdId);
			return cb_getAdId;
		}

		/// <summary>
		/// Path from Java into managed code. It resolves the managed object behind native__this
		/// without taking ownership, because that reference belongs to the JNI caller, and returns
		/// that object's AdId.
		/// </summary>
		static long n_GetAdId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.AdId;
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for getAdId, zero until first use. It is held per instance because the lookup
		/// goes through this instance's class_ref.
		/// </summary>
		IntPtr id_getAdId;
		public long AdId {
			get {
				// The signature ()J selects a method with no arguments returning a Java long,
				// which CallLongMethod hands back as a C# long.
				if (id_getAdId == IntPtr.Zero)
					id_getAdId = JNIEnv.GetMethodID (class_ref, "getAdId", "()J");
				return JNIEnv.CallLongMethod (((global::Java.Lang.Object) this).Handle, id_getAdId);
			}
		}

		static Delegate? cb_getCaptionText;
#pragma warning disable 0169
		static Delegate GetGetCaptionTextHandler ()
		{
			if (cb_getCaptionText == null)
				cb_getCaptionText = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCaptionText);
			return cb_getCaptionText;
		}

		static IntPtr n_GetCaptionText (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// NewString turns the managed caption into a Java string reference, which becomes the
			// value returned to the Java caller.
			return JNIEnv.NewString (__this.CaptionText);
		}
#pragma warning restore 0169

		IntPtr id_getCaptionText;
		public string? CaptionText {
			get {
				if (id_getCaptionText == IntPtr.Zero)
					id_getCaptionText = JNIEnv.GetMethodID (class_ref, "getCaptionText", "()Ljava/lang/String;");
				// CallObjectMethod yields a local reference to the Java string. TransferLocalRef
				// lets GetString convert it and release that reference, so repeated reads do not
				// accumulate local references.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getCaptionText), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getCtaText;
#pragma warning disable 0169
		static Delegate GetGetCtaTextHandler ()
		{
			if (cb_getCtaText == null)
				cb_getCtaText = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCtaText);
			return cb_getCtaText;
		}

		static IntPtr n_GetCtaText (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.CtaText);
		}
#pragma warning restore 0169

		IntPtr id_getCtaText;
		public string? CtaText {
			get {
				// Same lookup-then-call pattern as CaptionText. Only the Java method name differs,
				// and each name keeps its own cached ID.
				if (id_getCtaText == IntPtr.Zero)
					id_getCtaText = JNIEnv.GetMethodID (class_ref, "getCtaText", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getCtaText), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getDescriptionText;
#pragma warning disable 0169
		static Delegate GetGetDescriptionTextHandler ()
		{
			if (cb_getDescriptionText == null)
				cb_getDescriptionText = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDescriptionText);
			return cb_getDescriptionText;
		}

		static IntPtr n_GetDescriptionText (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.DescriptionText);
		}
#pragma warning restore 0169

		IntPtr id_getDescriptionText;
		public string? DescriptionText {
			get {
				if (id_getDescriptionText == IntPtr.Zero)
					id_getDescriptionText = JNIEnv.GetMethodID (class_ref, "getDescriptionText", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getDescriptionText), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getIconUrl;
#pragma warning disable 0169
		static Delegate GetGetIconUrlHandler ()
		{
			if (cb_getIconUrl == null)
				cb_getIconUrl = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetIconUrl);
			return cb_getIconUrl;
		}

		static IntPtr n_GetIconUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.IconUrl);
		}
#pragma warning restore 0169

		IntPtr id_getIconUrl;
		public string? IconUrl {
			get {
				if (id_getIconUrl == IntPtr.Zero)
					id_getIconUrl = JNIEnv.GetMethodID (class_ref, "getIconUrl", "()Ljava/lang/String;");
				// Each string getter repeats this pattern with its own field, so a lookup for one
				// method never reuses another method's ID.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getIconUrl), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getImageUrl;
#pragma warning disable 0169
		static Delegate GetGetImageUrlHandler ()
		{
			if (cb_getImageUrl == null)
				cb_getImageUrl = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetImageUrl);
			return cb_getImageUrl;
		}

		static IntPtr n_GetImageUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.ImageUrl);
		}
#pragma warning restore 0169

		IntPtr id_getImageUrl;
		public string? ImageUrl {
			get {
				if (id_getImageUrl == IntPtr.Zero)
					id_getImageUrl = JNIEnv.GetMethodID (class_ref, "getImageUrl", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getImageUrl), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_isImagePrecached;
#pragma warning disable 0169
		static Delegate GetIsImagePrecachedHandler ()
		{
			if (cb_isImagePrecached == null)
				cb_isImagePrecached = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsImagePrecached);
			return cb_isImagePrecached;
		}

		static bool n_IsImagePrecached (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the managed object's flag directly; a bool needs no reference conversion on
			// its way back to Java.
			return __this.IsImagePrecached;
		}
#pragma warning restore 0169

		IntPtr id_isImagePrecached;
		public bool IsImagePrecached {
			get {
				if (id_isImagePrecached == IntPtr.Zero)
					id_isImagePrecached = JNIEnv.GetMethodID (class_ref, "isImagePrecached", "()Z");
				// The signature ()Z marks a Java boolean result, read through CallBooleanMethod.
				return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_isImagePrecached);
			}
		}

		static Delegate? cb_isVideoPrecached;
#pragma warning disable 0169
		static Delegate GetIsVideoPrecachedHandler ()
		{
			if (cb_isVideoPrecached == null)
				cb_isVideoPrecached = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsVideoPrecached);
			return cb_isVideoPrecached;
		}

		static bool n_IsVideoPrecached (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsVideoPrecached;
		}
#pragma warning restore 0169

		IntPtr id_isVideoPrecached;
		public bool IsVideoPrecached {
			get {
				if (id_isVideoPrecached == IntPtr.Zero)
					id_isVideoPrecached = JNIEnv.GetMethodID (class_ref, "isVideoPrecached", "()Z");
				return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_isVideoPrecached);
			}
		}

		static Delegate? cb_getStarRating;
#pragma warning disable 0169
		static Delegate GetGetStarRatingHandler ()
		{
			if (cb_getStarRating == null)
				cb_getStarRating = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_GetStarRating);
			return cb_getStarRating;
		}

		static float n_GetStarRating (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.StarRating;
		}
#pragma warning restore 0169

		IntPtr id_getStarRating;
		public float StarRating {
			get {
				if (id_getStarRating == IntPtr.Zero)
					id_getStarRating = JNIEnv.GetMethodID (class_ref, "getStarRating", "()F");
				// The signature ()F marks a Java float result. The value is passed through
				// unchanged, with no range applied here.
				return JNIEnv.CallFloatMethod (((global::Java.Lang.Object) this).Handle, id_getStarRating);
			}
		}

		static Delegate? cb_getTitle;
#pragma warning disable 0169
		static Delegate GetGetTitleHandler ()
		{
			if (cb_getTitle == null)
				cb_getTitle = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTitle);
			return cb_getTitle;
		}

		static IntPtr n_GetTitle (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.Title);
		}
#pragma warning restore 0169

		IntPtr id_getTitle;
		public string? Title {
			get {
				if (id_getTitle == IntPtr.Zero)
					id_getTitle = JNIEnv.GetMethodID (class_ref, "getTitle", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getTitle), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getVideoStartTrackingUrl;
#pragma warning disable 0169
		static Delegate GetGetVideoStartTrackingUrlHandler ()
		{
			if (cb_getVideoStartTrackingUrl == null)
				cb_getVideoStartTrackingUrl = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetVideoStartTrackingUrl);
			return cb_getVideoStartTrackingUrl;
		}

		static IntPtr n_GetVideoStartTrackingUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.VideoStartTrackingUrl);
		}
#pragma warning restore 0169

		IntPtr id_getVideoStartTrackingUrl;
		public string? VideoStartTrackingUrl {
			get {
				if (id_getVideoStartTrackingUrl == IntPtr.Zero)
					id_getVideoStartTrackingUrl = JNIEnv.GetMethodID (class_ref, "getVideoStartTrackingUrl", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getVideoStartTrackingUrl), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getVideoUrl;
#pragma warning disable 0169
		static Delegate GetGetVideoUrlHandler ()
		{
			if (cb_getVideoUrl == null)
				cb_getVideoUrl = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetVideoUrl);
			return cb_getVideoUrl;
		}

		static IntPtr n_GetVideoUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.VideoUrl);
		}
#pragma warning restore 0169

		IntPtr id_getVideoUrl;
		public string? VideoUrl {
			get {
				if (id_getVideoUrl == IntPtr.Zero)
					id_getVideoUrl = JNIEnv.GetMethodID (class_ref, "getVideoUrl", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getVideoUrl), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getZoneId;
#pragma warning disable 0169
		static Delegate GetGetZoneIdHandler ()
		{
			if (cb_getZoneId == null)
				cb_getZoneId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetZoneId);
			return cb_getZoneId;
		}

		static IntPtr n_GetZoneId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.ZoneId);
		}
#pragma warning restore 0169

		IntPtr id_getZoneId;
		public string? ZoneId {
			get {
				if (id_getZoneId == IntPtr.Zero)
					id_getZoneId = JNIEnv.GetMethodID (class_ref, "getZoneId", "()Ljava/lang/String;");
				// Same pattern as the other string getters, resolving getZoneId against class_ref
				// on the first read only.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getZoneId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getVideoEndTrackingUrl_IZ;
#pragma warning disable 0169
		static Delegate GetGetVideoEndTrackingUrl_IZHandler ()
		{
			if (cb_getVideoEndTrackingUrl_IZ == null)
				cb_getVideoEndTrackingUrl_IZ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, bool, IntPtr>) n_GetVideoEndTrackingUrl_IZ);
			return cb_getVideoEndTrackingUrl_IZ;
		}

		static IntPtr n_GetVideoEndTrackingUrl_IZ (IntPtr jnienv, IntPtr native__this, int p0, bool p1)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Forwards both arguments unchanged to the managed GetVideoEndTrackingUrl and converts
			// its string result for Java.
			return JNIEnv.NewString (__this.GetVideoEndTrackingUrl (p0, p1));
		}
#pragma warning restore 0169

		IntPtr id_getVideoEndTrackingUrl_IZ;
		public unsafe string? GetVideoEndTrackingUrl (int p0, bool p1)
		{
			if (id_getVideoEndTrackingUrl_IZ == IntPtr.Zero)
				id_getVideoEndTrackingUrl_IZ = JNIEnv.GetMethodID (class_ref, "getVideoEndTrackingUrl", "(IZ)Ljava/lang/String;");
			// The argument array lives on the stack for this call only and is sized to the two
			// parameters. For example, GetVideoEndTrackingUrl(25, false) puts 25 in slot 0 and
			// false in slot 1.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getVideoEndTrackingUrl_IZ, __args), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate? cb_launchClickTarget_Landroid_content_Context_;
#pragma warning disable 0169
		static Delegate GetLaunchClickTarget_Landroid_content_Context_Handler ()
		{
			if (cb_launchClickTarget_Landroid_content_Context_ == null)
				cb_launchClickTarget_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LaunchClickTarget_Landroid_content_Context_);
			return cb_launchClickTarget_Landroid_content_Context_;
		}

		static void n_LaunchClickTarget_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Context argument is wrapped without ownership transfer. A zero Java reference
			// gives a null p0, which is passed on as is.
			global::Android.Content.Context? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LaunchClickTarget (p0);
		}
#pragma warning restore 0169

		IntPtr id_launchClickTarget_Landroid_content_Context_;
		public unsafe void LaunchClickTarget (global::Android.Content.Context? p0)
		{
			if (id_launchClickTarget_Landroid_content_Context_ == IntPtr.Zero)
				id_launchClickTarget_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "launchClickTarget", "(Landroid/content/Context;)V");
			JValue* __args = stackalloc JValue [1];
			// A null context is sent as IntPtr.Zero, which Java receives as null. Otherwise the
			// existing handle is passed, and it stays owned by the caller's wrapper.
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_launchClickTarget_Landroid_content_Context_, __args);
		}

		static Delegate? cb_trackImpression;
#pragma warning disable 0169
		static Delegate GetTrackImpressionHandler ()
		{
			if (cb_trackImpression == null)
				cb_trackImpression = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TrackImpression);
			return cb_trackImpression;
		}

		static void n_TrackImpression (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Calls the no-argument overload, matching the ()V delegate shape built in
			// GetTrackImpressionHandler.
			__this.TrackImpression ();
		}
#pragma warning restore 0169

		IntPtr id_trackImpression;
		public void TrackImpression ()
		{
			if (id_trackImpression == IntPtr.Zero)
				id_trackImpression = JNIEnv.GetMethodID (class_ref, "trackImpression", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_trackImpression);
		}

		static Delegate? cb_trackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_;
#pragma warning disable 0169
		static Delegate GetTrackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_Handler ()
		{
			if (cb_trackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_ == null)
				cb_trackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_TrackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_);
			return cb_trackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_;
		}

		static void n_TrackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.NativeAds.IAppLovinNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.NativeAds.IAppLovinNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The listener is wrapped without taking ownership; a zero reference becomes null
			// before reaching TrackImpression.
			global::Com.Applovin.Sdk.IAppLovinPostbackListener? p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.Sdk.IAppLovinPostbackListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.TrackImpression (p0);
		}
#pragma warning restore 0169

		IntPtr id_trackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_;
		public unsafe void TrackImpression (global::Com.Applovin.Sdk.IAppLovinPostbackListener? p0)
		{
			if (id_trackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_ == IntPtr.Zero)
				id_trackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_ = JNIEnv.GetMethodID (class_ref, "trackImpression", "(Lcom/applovin/sdk/AppLovinPostbackListener;)V");
			JValue* __args = stackalloc JValue [1];
			// A null listener goes to Java as IntPtr.Zero; otherwise the listener's existing
			// handle is passed without transfer.
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_trackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_, __args);
		}

	}
}
