/*
 * Carries the list of loaded native ads, which may be null, to event handlers. The list is stored
 * as given, and P0 returns that same reference.
 */
using System;
using Android.Runtime;

namespace Com.Applovin.NativeAds {
	public partial class NativeAdsLoadedEventArgs : global::System.EventArgs {

		public NativeAdsLoadedEventArgs (global::System.Collections.Generic.IList<global::Com.Applovin.NativeAds.IAppLovinNativeAd>? p0)
		{
			this.p0 = p0;
		}
		global::System.Collections.Generic.IList<global::Com.Applovin.NativeAds.IAppLovinNativeAd>? p0;
		public global::System.Collections.Generic.IList<global::Com.Applovin.NativeAds.IAppLovinNativeAd>? P0 {
			get { return p0; }
		}
	}
}
