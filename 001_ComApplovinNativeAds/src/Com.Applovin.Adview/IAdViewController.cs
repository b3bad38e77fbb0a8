/*
 * Declares the C# side of the Java ad-view controller interface. Each getter and method carries a
 * Register attribute with three strings: the Java name, the JNI signature and a connector.
 * Together these let a C# call reach the Java object, and let a Java call reach a C#
 * implementation. Every connector is a handler name followed by Connectors.Controller. That suffix
 * names IAdViewControllerInvoker in ComApplovinNativeAds as the type holding each handler. The
 * interface's own Register names the same invoker as the class that wraps a Java instance.
 */
using Android.Runtime;
using Com.Applovin.NativeAds;

namespace Com.Applovin.Adview {

	[Register ("com/applovin/adview/AdViewController", "", "Com.Applovin.Adview.IAdViewControllerInvoker")]
	public partial interface IAdViewController : IJavaObject {
		/// <summary>
		/// A JNI signature lists the argument types in brackets and then the return type: ()Z takes
		/// nothing and returns a Java boolean, L...; is an object of the named Java class, and V is
		/// void.
		/// </summary>
		bool IsAdReadyToDisplay { [Register ("isAdReadyToDisplay", "()Z", "GetIsAdReadyToDisplayHandler" + Connectors.Controller)] get; }
		/// <summary>
		/// ()Lcom/applovin/sdk/AppLovinAdSize; returns a Java object, which reaches C# wrapped as
		/// an AppLovinAdSize.
		/// </summary>
		global::Com.Applovin.Sdk.AppLovinAdSize Size { [Register ("getSize", "()Lcom/applovin/sdk/AppLovinAdSize;", "GetGetSizeHandler" + Connectors.Controller)] get; }
		string ZoneId { [Register ("getZoneId", "()Ljava/lang/String;", "GetGetZoneIdHandler" + Connectors.Controller)] get; }

		[Register ("contractAd", "()V", "GetContractAdHandler" + Connectors.Controller)]
		void ContractAd ();

		[Register ("destroy", "()V", "GetDestroyHandler" + Connectors.Controller)]
		void Destroy ();

		/// <summary>
		/// One PointF argument and no result; p0 holds the value in the position the signature
		/// gives it.
		/// </summary>
		[Register ("expandAd", "(Landroid/graphics/PointF;)V", "GetExpandAd_Landroid_graphics_PointF_Handler" + Connectors.Controller)]
		void ExpandAd (global::Android.Graphics.PointF p0);

		/// <summary>
		/// Six object arguments, in the same order as p0 to p5: ad view, context, ad size, zone id
		/// string, SDK and attribute set. The handler name is built from this signature with each /
		/// and ; turned into _, so Lcom/applovin/adview/AppLovinAdView; becomes
		/// Lcom_applovin_adview_AppLovinAdView_.
		/// </summary>
		[Register ("initializeAdView", "(Lcom/applovin/adview/AppLovinAdView;Landroid/content/Context;Lcom/applovin/sdk/AppLovinAdSize;Ljava/lang/String;Lcom/applovin/sdk/AppLovinSdk;Landroid/util/AttributeSet;)V", "GetInitializeAdView_Lcom_applovin_adview_AppLovinAdView_Landroid_content_Context_Lcom_applovin_sdk_AppLovinAdSize_Ljava_lang_String_Lcom_applovin_sdk_AppLovinSdk_Landroid_util_AttributeSet_Handler" + Connectors.Controller)]
		void InitializeAdView (AppLovinAdView p0, global::Android.Content.Context p1, global::Com.Applovin.Sdk.AppLovinAdSize p2, string p3, global::Com.Applovin.Sdk.AppLovinSdk p4, global::Android.Util.IAttributeSet p5);

		[Register ("loadNextAd", "()V", "GetLoadNextAdHandler" + Connectors.Controller)]
		void LoadNextAd ();

		[Register ("onAttachedToWindow", "()V", "GetOnAttachedToWindowHandler" + Connectors.Controller)]
		void OnAttachedToWindow ();

		[Register ("onDetachedFromWindow", "()V", "GetOnDetachedFromWindowHandler" + Connectors.Controller)]
		void OnDetachedFromWindow ();

		[Register ("pause", "()V", "GetPauseHandler" + Connectors.Controller)]
		void Pause ();

		/// <summary>
		/// Both Java renderAd overloads share one C# name; their JNI signatures and handler names
		/// keep them apart, and the second adds a String.
		/// </summary>
		[Register ("renderAd", "(Lcom/applovin/sdk/AppLovinAd;)V", "GetRenderAd_Lcom_applovin_sdk_AppLovinAd_Handler" + Connectors.Controller)]
		void RenderAd (global::Com.Applovin.Sdk.IAppLovinAd p0);

		[Register ("renderAd", "(Lcom/applovin/sdk/AppLovinAd;Ljava/lang/String;)V", "GetRenderAd_Lcom_applovin_sdk_AppLovinAd_Ljava_lang_String_Handler" + Connectors.Controller)]
		void RenderAd (global::Com.Applovin.Sdk.IAppLovinAd p0, string p1);

		[Register ("resume", "()V", "GetResumeHandler" + Connectors.Controller)]
		void Resume ();

		[Register ("setAdClickListener", "(Lcom/applovin/sdk/AppLovinAdClickListener;)V", "GetSetAdClickListener_Lcom_applovin_sdk_AppLovinAdClickListener_Handler" + Connectors.Controller)]
		void SetAdClickListener (global::Com.Applovin.Sdk.IAppLovinAdClickListener p0);

		[Register ("setAdDisplayListener", "(Lcom/applovin/sdk/AppLovinAdDisplayListener;)V", "GetSetAdDisplayListener_Lcom_applovin_sdk_AppLovinAdDisplayListener_Handler" + Connectors.Controller)]
		void SetAdDisplayListener (global::Com.Applovin.Sdk.IAppLovinAdDisplayListener p0);

		[Register ("setAdLoadListener", "(Lcom/applovin/sdk/AppLovinAdLoadListener;)V", "GetSetAdLoadListener_Lcom_applovin_sdk_AppLovinAdLoadListener_Handler" + Connectors.Controller)]
		void SetAdLoadListener (global::Com.Applovin.Sdk.IAppLovinAdLoadListener p0);

		[Register ("setAdViewEventListener", "(Lcom/applovin/adview/AppLovinAdViewEventListener;)V", "GetSetAdViewEventListener_Lcom_applovin_adview_AppLovinAdViewEventListener_Handler" + Connectors.Controller)]
		void SetAdViewEventListener (IAppLovinAdViewEventListener p0);
	}

	// The SDK's ad view and its event listener, as far as the controller's bound methods take them.
	[Register ("com/applovin/adview/AppLovinAdView", DoNotGenerateAcw=true)]
	public partial class AppLovinAdView : global::Java.Lang.Object {
		public AppLovinAdView () { }
		/// <summary>
		/// The runtime calls this constructor to wrap a Java reference it already holds; transfer
		/// tells the wrapper whether to take over that reference or leave it with the caller.
		/// </summary>
		protected AppLovinAdView (System.IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}

	[Register ("com/applovin/adview/AppLovinAdViewEventListener", "", "")]
	public partial interface IAppLovinAdViewEventListener : IJavaObject { }
}
