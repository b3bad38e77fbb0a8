using System;
using Android.Runtime;

// The SDK's own types that the bound members take and return, as far as this library uses them:
// nothing calls their members here, so they carry only their Java names.
namespace Com.Applovin.Sdk {

	[Register ("com/applovin/sdk/AppLovinAdSize", DoNotGenerateAcw=true)]
	public partial class AppLovinAdSize : global::Java.Lang.Object {
		public AppLovinAdSize () { }
		protected AppLovinAdSize (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}

	[Register ("com/applovin/sdk/AppLovinSdk", DoNotGenerateAcw=true)]
	public partial class AppLovinSdk : global::Java.Lang.Object {
		public AppLovinSdk () { }
		protected AppLovinSdk (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}

	[Register ("com/applovin/sdk/AppLovinAd", "", "")]
	public partial interface IAppLovinAd : IJavaObject { }

	[Register ("com/applovin/sdk/AppLovinAdClickListener", "", "")]
	public partial interface IAppLovinAdClickListener : IJavaObject { }

	[Register ("com/applovin/sdk/AppLovinAdDisplayListener", "", "")]
	public partial interface IAppLovinAdDisplayListener : IJavaObject { }

	[Register ("com/applovin/sdk/AppLovinAdLoadListener", "", "")]
	public partial interface IAppLovinAdLoadListener : IJavaObject { }

	[Register ("com/applovin/sdk/AppLovinPostbackListener", "", "")]
	public partial interface IAppLovinPostbackListener : IJavaObject { }
}
