/*
 * Wraps an existing Java native-ad object so that managed code can read its text, image, video and
 * tracking values and trigger click and impression actions through JNI. Each managed getter,
 * setter or method names a Java method by its name plus JNI signature and sends the call through
 * the shared _members table. Java strings, lists and primitives are turned into managed values on
 * the way back. In the other direction, each Register attribute names a static handler factory;
 * when Java dispatches to a member that a managed subclass overrides, the factory returns a cached
 * delegate to an n_ callback, which finds the managed peer and calls the virtual member. Strings
 * passed to Java are local references that are released after the call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Com.Applovin.Impl.Sdk.AD {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']"
	[global::Android.Runtime.Register ("com/applovin/impl/sdk/ad/NativeAdImpl", DoNotGenerateAcw=true)]
	public class NativeAdImpl : global::Java.Lang.Object, global::Com.Applovin.NativeAds.IAppLovinNativeAd {

		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/field[@name='QUERY_PARAM_IS_FIRST_PLAY']"
		[Register ("QUERY_PARAM_IS_FIRST_PLAY")]
		public const string QueryParamIsFirstPlay = (string) "fp";
		// Metadata.xml XPath field reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/field[@name='QUERY_PARAM_VIDEO_PERCENT_VIEWED']"
		[Register ("QUERY_PARAM_VIDEO_PERCENT_VIEWED")]
		public const string QueryParamVideoPercentViewed = (string) "pv";
		/// <summary>
		/// Shared member table for the Java class com/applovin/impl/sdk/ad/NativeAdImpl. It
		/// resolves that class and looks up method IDs from the "name.signature" keys used below,
		/// so every member of this type goes through this one static instance.
		/// </summary>
		static readonly JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/applovin/impl/sdk/ad/NativeAdImpl", typeof (NativeAdImpl));

		/// <summary>
		/// JNI class handle of the bound Java class. The new modifier hides the same-named member
		/// inherited from Java.Lang.Object, so code in this assembly gets this class rather than
		/// java.lang.Object.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives the base type this class's member table, so base-class machinery resolves Java
		/// methods against NativeAdImpl instead of java.lang.Object.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Java class handle that the base type uses as this type's class; it is paired with
		/// ThresholdType below.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed type that the shared member table was built for, which is NativeAdImpl itself;
		/// ThresholdClass gives the matching Java class.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Activation constructor, used when an existing Java object reference needs a managed
		/// wrapper, as in the GetObject calls in the n_ callbacks below. The transfer argument
		/// tells the base whether it takes over javaReference or must make its own reference to it.
		/// </summary>
		protected NativeAdImpl (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getAdId' and count(parameter)=0]"
		public virtual unsafe long AdId {
			// The third Register argument names GetGetAdIdHandler, the factory that supplies the
			// callback Java uses when a managed subclass overrides this getter. The three strings
			// must stay in step with the Java method name, its signature and the handler's name.
			[Register ("getAdId", "()J", "GetGetAdIdHandler")]
			get {
				// Lookup key made of the Java name, a dot, then the JNI signature. Here ()J means
				// no arguments and a Java long result, which maps straight to a C# long.
				const string __id = "getAdId.()J";
			try {
					// InvokeVirtual calls into Java on this object's reference. For an instance of
					// a managed subclass, the library makes a non-virtual call to this class's
					// Java method, so a managed override that calls base reaches Java instead of
					// looping back into itself.
					return _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getCaptionText' and count(parameter)=0]"
		public virtual unsafe string CaptionText {
			// The signature ()Ljava/lang/String; declares a Java String result. The handler named
			// here lets Java reach a managed override through n_GetCaptionText.
			[Register ("getCaptionText", "()Ljava/lang/String;", "GetGetCaptionTextHandler")]
			get {
				const string __id = "getCaptionText.()Ljava/lang/String;";
			try {
					// The Java call returns a local reference. TransferLocalRef lets GetString
					// build the managed string and release that reference in one step, so repeated
					// reads do not pile up local references.
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getClCode' and count(parameter)=0]"
		public virtual unsafe string ClCode {
			[Register ("getClCode", "()Ljava/lang/String;", "GetGetClCodeHandler")]
			get {
				const string __id = "getClCode.()Ljava/lang/String;";
			try {
					// Same read path as CaptionText: call Java, then convert the returned String
					// and release its local reference together.
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getCtaText' and count(parameter)=0]"
		public virtual unsafe string CtaText {
			[Register ("getCtaText", "()Ljava/lang/String;", "GetGetCtaTextHandler")]
			get {
				const string __id = "getCtaText.()Ljava/lang/String;";
			try {
					// Each string getter calls Java again on every read. Nothing is kept on the
					// managed side, so the value reflects whatever the Java object holds at that
					// moment.
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getDescriptionText' and count(parameter)=0]"
		public virtual unsafe string DescriptionText {
			[Register ("getDescriptionText", "()Ljava/lang/String;", "GetGetDescriptionTextHandler")]
			get {
				const string __id = "getDescriptionText.()Ljava/lang/String;";
			try {
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getIconUrl' and count(parameter)=0]"
		public virtual unsafe string IconUrl {
			// Pairs the getIconUrl getter with the setIconUrl setter below. Each accessor carries
			// its own Register attribute and handler, so a managed override can replace either
			// one.
			[Register ("getIconUrl", "()Ljava/lang/String;", "GetGetIconUrlHandler")]
			get {
				const string __id = "getIconUrl.()Ljava/lang/String;";
			try {
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			// The signature (Ljava/lang/String;)V means one String argument and no result.
			[Register ("setIconUrl", "(Ljava/lang/String;)V", "GetSetIconUrl_Ljava_lang_String_Handler")]
			set {
				const string __id = "setIconUrl.(Ljava/lang/String;)V";
				// Creates the Java String local reference before the try block, so the finally
				// block always has a reference to release once the call has been attempted.
				IntPtr native_value = JNIEnv.NewString (value);
			try {
				// The argument block lives on the stack only for the length of the call. It has
				// one slot because the Java setter takes one parameter.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_value);
				// Passes the Java string reference, not the managed string, as the single
				// argument.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Releases the local reference even when the Java call throws. Without this,
					// each set would leave an entry in the thread's limited table of local
					// references.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getImageUrl' and count(parameter)=0]"
		public virtual unsafe string ImageUrl {
			[Register ("getImageUrl", "()Ljava/lang/String;", "GetGetImageUrlHandler")]
			get {
				const string __id = "getImageUrl.()Ljava/lang/String;";
			try {
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			// Same pattern as the IconUrl setter: build a Java String, make the call, then free
			// the reference.
			[Register ("setImageUrl", "(Ljava/lang/String;)V", "GetSetImageUrl_Ljava_lang_String_Handler")]
			set {
				const string __id = "setImageUrl.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString (value);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='isImagePrecached' and count(parameter)=0]"
		public virtual unsafe bool IsImagePrecached {
			// The signature ()Z means a Java boolean result, returned as a C# bool. There is no
			// reference to free, so the finally block is empty.
			[Register ("isImagePrecached", "()Z", "GetIsImagePrecachedHandler")]
			get {
				const string __id = "isImagePrecached.()Z";
			try {
					return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='isVideoPrecached' and count(parameter)=0]"
		public virtual unsafe bool IsVideoPrecached {
			// Read-only boolean, read from Java the same way as IsImagePrecached.
			[Register ("isVideoPrecached", "()Z", "GetIsVideoPrecachedHandler")]
			get {
				const string __id = "isVideoPrecached.()Z";
			try {
					return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getResourcePrefixes' and count(parameter)=0]"
		public virtual unsafe global::System.Collections.Generic.IList<string> ResourcePrefixes {
			// The signature ()Ljava/util/List; means Java returns an untyped List. This property
			// exposes it as IList<string>, so each element is expected to be a Java String.
			[Register ("getResourcePrefixes", "()Ljava/util/List;", "GetGetResourcePrefixesHandler")]
			get {
				const string __id = "getResourcePrefixes.()Ljava/util/List;";
			try {
					// FromJniHandle wraps the returned java.util.List reference in a
					// JavaList<string>. TransferLocalRef means it takes over the local reference
					// instead of leaving it to be freed here.
					return global::Android.Runtime.JavaList<string>.FromJniHandle (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getSourceIconUrl' and count(parameter)=0]"
		public virtual unsafe string SourceIconUrl {
			// Like the other URL getters, this returns the Java String converted to managed form.
			// Only a getter is bound for this value.
			[Register ("getSourceIconUrl", "()Ljava/lang/String;", "GetGetSourceIconUrlHandler")]
			get {
				const string __id = "getSourceIconUrl.()Ljava/lang/String;";
			try {
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getSourceImageUrl' and count(parameter)=0]"
		public virtual unsafe string SourceImageUrl {
			[Register ("getSourceImageUrl", "()Ljava/lang/String;", "GetGetSourceImageUrlHandler")]
			get {
				const string __id = "getSourceImageUrl.()Ljava/lang/String;";
			try {
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getSourceStarRatingImageUrl' and count(parameter)=0]"
		public virtual unsafe string SourceStarRatingImageUrl {
			[Register ("getSourceStarRatingImageUrl", "()Ljava/lang/String;", "GetGetSourceStarRatingImageUrlHandler")]
			get {
				const string __id = "getSourceStarRatingImageUrl.()Ljava/lang/String;";
			try {
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getSourceVideoUrl' and count(parameter)=0]"
		public virtual unsafe string SourceVideoUrl {
			[Register ("getSourceVideoUrl", "()Ljava/lang/String;", "GetGetSourceVideoUrlHandler")]
			get {
				const string __id = "getSourceVideoUrl.()Ljava/lang/String;";
			try {
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getStarRating' and count(parameter)=0]"
		public virtual unsafe float StarRating {
			// The signature ()F means a Java float result, mapped to a C# float.
			[Register ("getStarRating", "()F", "GetGetStarRatingHandler")]
			get {
				const string __id = "getStarRating.()F";
			try {
					return _members.InstanceMethods.InvokeVirtualSingleMethod (__id, this, null);
				} finally {
				}
			}
			// Setter for setStarRating. Its signature (F)V means one float argument and no result.
			[Register ("setStarRating", "(F)V", "GetSetStarRating_FHandler")]
			set {
				const string __id = "setStarRating.(F)V";
			try {
				// A float is passed by value in the argument slot. Unlike the string setters,
				// there is no Java reference to create or release, so the finally block stays
				// empty.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getTitle' and count(parameter)=0]"
		public virtual unsafe string Title {
			[Register ("getTitle", "()Ljava/lang/String;", "GetGetTitleHandler")]
			get {
				const string __id = "getTitle.()Ljava/lang/String;";
			try {
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getVideoStartTrackingUrl' and count(parameter)=0]"
		public virtual unsafe string VideoStartTrackingUrl {
			// Getter for getVideoStartTrackingUrl. The end-of-video counterpart is the method
			// GetVideoEndTrackingUrl below, because that Java method takes two arguments.
			[Register ("getVideoStartTrackingUrl", "()Ljava/lang/String;", "GetGetVideoStartTrackingUrlHandler")]
			get {
				const string __id = "getVideoStartTrackingUrl.()Ljava/lang/String;";
			try {
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getVideoUrl' and count(parameter)=0]"
		public virtual unsafe string VideoUrl {
			[Register ("getVideoUrl", "()Ljava/lang/String;", "GetGetVideoUrlHandler")]
			get {
				const string __id = "getVideoUrl.()Ljava/lang/String;";
			try {
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			// String setter for setVideoUrl, built the same way as the IconUrl and ImageUrl
			// setters.
			[Register ("setVideoUrl", "(Ljava/lang/String;)V", "GetSetVideoUrl_Ljava_lang_String_Handler")]
			set {
				const string __id = "setVideoUrl.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString (value);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getZoneId' and count(parameter)=0]"
		public virtual unsafe string ZoneId {
			// Only a getter is bound for getZoneId, so the value cannot be set from managed code
			// through this property.
			[Register ("getZoneId", "()Ljava/lang/String;", "GetGetZoneIdHandler")]
			get {
				const string __id = "getZoneId.()Ljava/lang/String;";
			try {
					return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='getVideoEndTrackingUrl' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='boolean']]"
		[Register ("getVideoEndTrackingUrl", "(IZ)Ljava/lang/String;", "GetGetVideoEndTrackingUrl_IZHandler")]
		public virtual unsafe string GetVideoEndTrackingUrl (int p0, bool p1)
		{
			// The signature (IZ) lists a Java int, then a Java boolean, and the method returns a
			// String. The argument slots below must follow that order.
			const string __id = "getVideoEndTrackingUrl.(IZ)Ljava/lang/String;";
			// Two stack slots, filled before the try block because neither argument is a Java
			// reference that would need freeing afterwards.
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue (p0);
			__args [1] = new JniArgumentValue (p1);
			try {
				// Passes p0 and p1 unchanged to Java and converts the returned String the same way
				// the getters do.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='launchClickTarget' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("launchClickTarget", "(Landroid/content/Context;)V", "GetLaunchClickTarget_Landroid_content_Context_Handler")]
		public virtual unsafe void LaunchClickTarget (global::Android.Content.Context p0)
		{
			// The signature takes an android.content.Context and returns nothing.
			const string __id = "launchClickTarget.(Landroid/content/Context;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null context is sent as a zero handle, which Java sees as null; otherwise the
			// handle of the managed wrapper is passed.
			__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the context wrapper reachable until the Java call returns. Only its raw
				// handle was placed in the argument block, so without this the wrapper could be
				// collected, and its Java reference released, during the call.
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='trackImpression' and count(parameter)=0]"
		[Register ("trackImpression", "()V", "GetTrackImpressionHandler")]
		public virtual unsafe void TrackImpression ()
		{
			// Parameterless trackImpression overload. Its key with signature ()V keeps it distinct
			// from the listener overload below, which shares the Java name.
			const string __id = "trackImpression.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.applovin.impl.sdk.ad']/class[@name='NativeAdImpl']/method[@name='trackImpression' and count(parameter)=1 and parameter[1][@type='com.applovin.sdk.AppLovinPostbackListener']]"
		[Register ("trackImpression", "(Lcom/applovin/sdk/AppLovinPostbackListener;)V", "GetTrackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_Handler")]
		public virtual unsafe void TrackImpression (global::Com.Applovin.Sdk.IAppLovinPostbackListener p0)
		{
			// Listener overload. The signature part of the key selects this Java method rather
			// than the parameterless one.
			const string __id = "trackImpression.(Lcom/applovin/sdk/AppLovinPostbackListener;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null listener goes to Java as null. A non-null listener must be a Java.Lang.Object
			// so that it has a handle to pass; otherwise the cast throws.
			__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// The listener wrapper stays alive until Java has returned, for the same reason as
				// in LaunchClickTarget.
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Cached delegate for Java-to-managed calls of getAdId. It stays null until
		/// GetGetAdIdHandler first runs.
		/// </summary>
		static Delegate cb_getAdId;
#pragma warning disable 0169
		/// <summary>
		/// Handler factory named by the Register attribute on the AdId getter. It is looked up by
		/// name when Java needs to reach an override of that getter.
		/// </summary>
		static Delegate GetGetAdIdHandler ()
		{
			// Creates the delegate only on the first request and reuses it afterwards. Holding it
			// in a static field keeps the delegate reachable while native code can still call it.
			if (cb_getAdId == null)
				cb_getAdId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_J) n_GetAdId);
			return cb_getAdId;
		}

		/// <summary>
		/// Entry point that Java calls with the JNI environment and its own reference to the
		/// object. It returns the managed AdId value as a Java long.
		/// </summary>
		static long n_GetAdId (IntPtr jnienv, IntPtr native__this)
		{
			// Finds or creates the managed peer for the Java reference. DoNotTransfer is used
			// because the reference belongs to the calling JNI frame and must not be released
			// here.
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Reads through the virtual property, so a managed subclass override supplies the
			// value.
			return __this.AdId;
		}
#pragma warning restore 0169

		static Delegate cb_getCaptionText;
#pragma warning disable 0169
		static Delegate GetGetCaptionTextHandler ()
		{
			if (cb_getCaptionText == null)
				cb_getCaptionText = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCaptionText);
			return cb_getCaptionText;
		}

		/// <summary>
		/// String callback: the managed result has to go back to Java as a Java String reference.
		/// </summary>
		static IntPtr n_GetCaptionText (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// NewString makes a new local reference for the result, which Java takes as the
			// method's return value. It is not released here because Java still needs it.
			return JNIEnv.NewString (__this.CaptionText);
		}
#pragma warning restore 0169

		static Delegate cb_getClCode;
#pragma warning disable 0169
		static Delegate GetGetClCodeHandler ()
		{
			if (cb_getClCode == null)
				cb_getClCode = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetClCode);
			return cb_getClCode;
		}

		static IntPtr n_GetClCode (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.ClCode);
		}
#pragma warning restore 0169

		static Delegate cb_getCtaText;
#pragma warning disable 0169
		static Delegate GetGetCtaTextHandler ()
		{
			if (cb_getCtaText == null)
				cb_getCtaText = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCtaText);
			return cb_getCtaText;
		}

		static IntPtr n_GetCtaText (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.CtaText);
		}
#pragma warning restore 0169

		static Delegate cb_getDescriptionText;
#pragma warning disable 0169
		static Delegate GetGetDescriptionTextHandler ()
		{
			if (cb_getDescriptionText == null)
				cb_getDescriptionText = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDescriptionText);
			return cb_getDescriptionText;
		}

		static IntPtr n_GetDescriptionText (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.DescriptionText);
		}
#pragma warning restore 0169

		static Delegate cb_getIconUrl;
#pragma warning disable 0169
		static Delegate GetGetIconUrlHandler ()
		{
			if (cb_getIconUrl == null)
				cb_getIconUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetIconUrl);
			return cb_getIconUrl;
		}

		static IntPtr n_GetIconUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.IconUrl);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the setIconUrl callback. Each accessor, getter or setter, has its
		/// own cache field and factory.
		/// </summary>
		static Delegate cb_setIconUrl_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetIconUrl_Ljava_lang_String_Handler ()
		{
			if (cb_setIconUrl_Ljava_lang_String_ == null)
				cb_setIconUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetIconUrl_Ljava_lang_String_);
			return cb_setIconUrl_Ljava_lang_String_;
		}

		/// <summary>
		/// Callback that Java uses to pass a new icon URL into a managed override; native_p0 is the
		/// Java String argument.
		/// </summary>
		static void n_SetIconUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Converts the argument without taking ownership, because the caller's frame holds
			// that reference.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// Assigns through the virtual setter, which reaches the override. If the override
			// calls base, the value goes back to Java through the setter above.
			__this.IconUrl = p0;
		}
#pragma warning restore 0169

		static Delegate cb_getImageUrl;
#pragma warning disable 0169
		static Delegate GetGetImageUrlHandler ()
		{
			if (cb_getImageUrl == null)
				cb_getImageUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetImageUrl);
			return cb_getImageUrl;
		}

		static IntPtr n_GetImageUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.ImageUrl);
		}
#pragma warning restore 0169

		static Delegate cb_setImageUrl_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetImageUrl_Ljava_lang_String_Handler ()
		{
			if (cb_setImageUrl_Ljava_lang_String_ == null)
				cb_setImageUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetImageUrl_Ljava_lang_String_);
			return cb_setImageUrl_Ljava_lang_String_;
		}

		static void n_SetImageUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.ImageUrl = p0;
		}
#pragma warning restore 0169

		static Delegate cb_isImagePrecached;
#pragma warning disable 0169
		static Delegate GetIsImagePrecachedHandler ()
		{
			if (cb_isImagePrecached == null)
				cb_isImagePrecached = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsImagePrecached);
			return cb_isImagePrecached;
		}

		/// <summary>
		/// Boolean callbacks return the managed bool directly, because JNI needs no reference for
		/// primitives.
		/// </summary>
		static bool n_IsImagePrecached (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsImagePrecached;
		}
#pragma warning restore 0169

		static Delegate cb_isVideoPrecached;
#pragma warning disable 0169
		static Delegate GetIsVideoPrecachedHandler ()
		{
			if (cb_isVideoPrecached == null)
				cb_isVideoPrecached = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsVideoPrecached);
			return cb_isVideoPrecached;
		}

		static bool n_IsVideoPrecached (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsVideoPrecached;
		}
#pragma warning restore 0169

		static Delegate cb_getResourcePrefixes;
#pragma warning disable 0169
		static Delegate GetGetResourcePrefixesHandler ()
		{
			if (cb_getResourcePrefixes == null)
				cb_getResourcePrefixes = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetResourcePrefixes);
			return cb_getResourcePrefixes;
		}

		/// <summary>
		/// Callback for the list getter. The managed list has to become a Java List before it can
		/// be returned.
		/// </summary>
		static IntPtr n_GetResourcePrefixes (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle turns the managed IList<string> into a Java list local reference,
			// which Java receives as the result.
			return global::Android.Runtime.JavaList<string>.ToLocalJniHandle (__this.ResourcePrefixes);
		}
#pragma warning restore 0169

		static Delegate cb_getSourceIconUrl;
#pragma warning disable 0169
		static Delegate GetGetSourceIconUrlHandler ()
		{
			if (cb_getSourceIconUrl == null)
				cb_getSourceIconUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSourceIconUrl);
			return cb_getSourceIconUrl;
		}

		static IntPtr n_GetSourceIconUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.SourceIconUrl);
		}
#pragma warning restore 0169

		static Delegate cb_getSourceImageUrl;
#pragma warning disable 0169
		static Delegate GetGetSourceImageUrlHandler ()
		{
			if (cb_getSourceImageUrl == null)
				cb_getSourceImageUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSourceImageUrl);
			return cb_getSourceImageUrl;
		}

		static IntPtr n_GetSourceImageUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.SourceImageUrl);
		}
#pragma warning restore 0169

		static Delegate cb_getSourceStarRatingImageUrl;
#pragma warning disable 0169
		static Delegate GetGetSourceStarRatingImageUrlHandler ()
		{
			if (cb_getSourceStarRatingImageUrl == null)
				cb_getSourceStarRatingImageUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSourceStarRatingImageUrl);
			return cb_getSourceStarRatingImageUrl;
		}

		static IntPtr n_GetSourceStarRatingImageUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.SourceStarRatingImageUrl);
		}
#pragma warning restore 0169

		static Delegate cb_getSourceVideoUrl;
#pragma warning disable 0169
		static Delegate GetGetSourceVideoUrlHandler ()
		{
			if (cb_getSourceVideoUrl == null)
				cb_getSourceVideoUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSourceVideoUrl);
			return cb_getSourceVideoUrl;
		}

		static IntPtr n_GetSourceVideoUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.SourceVideoUrl);
		}
#pragma warning restore 0169

		static Delegate cb_getStarRating;
#pragma warning disable 0169
		static Delegate GetGetStarRatingHandler ()
		{
			if (cb_getStarRating == null)
				cb_getStarRating = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_F) n_GetStarRating);
			return cb_getStarRating;
		}

		static float n_GetStarRating (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.StarRating;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the setStarRating callback.
		/// </summary>
		static Delegate cb_setStarRating_F;
#pragma warning disable 0169
		static Delegate GetSetStarRating_FHandler ()
		{
			if (cb_setStarRating_F == null)
				cb_setStarRating_F = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPF_V) n_SetStarRating_F);
			return cb_setStarRating_F;
		}

		/// <summary>
		/// Receives the float that Java passed to setStarRating and hands it to the managed setter
		/// unchanged.
		/// </summary>
		static void n_SetStarRating_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.StarRating = p0;
		}
#pragma warning restore 0169

		static Delegate cb_getTitle;
#pragma warning disable 0169
		static Delegate GetGetTitleHandler ()
		{
			if (cb_getTitle == null)
				cb_getTitle = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetTitle);
			return cb_getTitle;
		}

		static IntPtr n_GetTitle (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Title);
		}
#pragma warning restore 0169

		static Delegate cb_getVideoStartTrackingUrl;
#pragma warning disable 0169
		static Delegate GetGetVideoStartTrackingUrlHandler ()
		{
			if (cb_getVideoStartTrackingUrl == null)
				cb_getVideoStartTrackingUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetVideoStartTrackingUrl);
			return cb_getVideoStartTrackingUrl;
		}

		static IntPtr n_GetVideoStartTrackingUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.VideoStartTrackingUrl);
		}
#pragma warning restore 0169

		static Delegate cb_getVideoUrl;
#pragma warning disable 0169
		static Delegate GetGetVideoUrlHandler ()
		{
			if (cb_getVideoUrl == null)
				cb_getVideoUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetVideoUrl);
			return cb_getVideoUrl;
		}

		static IntPtr n_GetVideoUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.VideoUrl);
		}
#pragma warning restore 0169

		static Delegate cb_setVideoUrl_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetVideoUrl_Ljava_lang_String_Handler ()
		{
			if (cb_setVideoUrl_Ljava_lang_String_ == null)
				cb_setVideoUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetVideoUrl_Ljava_lang_String_);
			return cb_setVideoUrl_Ljava_lang_String_;
		}

		/// <summary>
		/// Same path as the icon and image setters: convert the Java String to a managed string,
		/// then assign it through the virtual setter.
		/// </summary>
		static void n_SetVideoUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.VideoUrl = p0;
		}
#pragma warning restore 0169

		static Delegate cb_getZoneId;
#pragma warning disable 0169
		static Delegate GetGetZoneIdHandler ()
		{
			if (cb_getZoneId == null)
				cb_getZoneId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetZoneId);
			return cb_getZoneId;
		}

		static IntPtr n_GetZoneId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.ZoneId);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the two-argument getVideoEndTrackingUrl callback.
		/// </summary>
		static Delegate cb_getVideoEndTrackingUrl_IZ;
#pragma warning disable 0169
		static Delegate GetGetVideoEndTrackingUrl_IZHandler ()
		{
			if (cb_getVideoEndTrackingUrl_IZ == null)
				cb_getVideoEndTrackingUrl_IZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIZ_L) n_GetVideoEndTrackingUrl_IZ);
			return cb_getVideoEndTrackingUrl_IZ;
		}

		/// <summary>
		/// Java passes its int and boolean straight through as p0 and p1, in the same order as the
		/// (IZ) signature.
		/// </summary>
		static IntPtr n_GetVideoEndTrackingUrl_IZ (IntPtr jnienv, IntPtr native__this, int p0, bool p1)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Calls the virtual method so that an override builds the URL, then returns it to Java
			// as a new String local reference.
			return JNIEnv.NewString (__this.GetVideoEndTrackingUrl (p0, p1));
		}
#pragma warning restore 0169

		static Delegate cb_launchClickTarget_Landroid_content_Context_;
#pragma warning disable 0169
		static Delegate GetLaunchClickTarget_Landroid_content_Context_Handler ()
		{
			if (cb_launchClickTarget_Landroid_content_Context_ == null)
				cb_launchClickTarget_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_LaunchClickTarget_Landroid_content_Context_);
			return cb_launchClickTarget_Landroid_content_Context_;
		}

		/// <summary>
		/// Callback that lets Java start a managed override of launchClickTarget with the given
		/// context.
		/// </summary>
		static void n_LaunchClickTarget_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Wraps the incoming Context reference, reusing an existing managed wrapper if one is
			// already registered for it. DoNotTransfer leaves the reference with the caller.
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LaunchClickTarget (p0);
		}
#pragma warning restore 0169

		static Delegate cb_trackImpression;
#pragma warning disable 0169
		static Delegate GetTrackImpressionHandler ()
		{
			if (cb_trackImpression == null)
				cb_trackImpression = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_TrackImpression);
			return cb_trackImpression;
		}

		/// <summary>
		/// Callback for the parameterless trackImpression; it returns nothing to Java.
		/// </summary>
		static void n_TrackImpression (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.TrackImpression ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the listener overload. Its factory name differs from the
		/// parameterless one, so the two Register attributes do not collide.
		/// </summary>
		static Delegate cb_trackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_;
#pragma warning disable 0169
		static Delegate GetTrackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_Handler ()
		{
			if (cb_trackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_ == null)
				cb_trackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_TrackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_);
			return cb_trackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_;
		}

		/// <summary>
		/// Callback for trackImpression with a listener, which arrives as a Java reference in
		/// native_p0.
		/// </summary>
		static void n_TrackImpression_Lcom_applovin_sdk_AppLovinPostbackListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl __this = global::Java.Lang.Object.GetObject<global::Com.Applovin.Impl.Sdk.AD.NativeAdImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Gets a managed IAppLovinPostbackListener for the Java listener without taking
			// ownership of the reference.
			global::Com.Applovin.Sdk.IAppLovinPostbackListener p0 = global::Java.Lang.Object.GetObject<global::Com.Applovin.Sdk.IAppLovinPostbackListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Calls the overload that takes a listener, so the managed override receives it.
			__this.TrackImpression (p0);
		}
#pragma warning restore 0169
	}
}
