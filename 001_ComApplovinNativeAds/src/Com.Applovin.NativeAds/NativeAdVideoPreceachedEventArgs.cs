/*
 * Carries the ad from the onNativeAdVideoPreceached callback to .NET handlers as the read-only P0.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Applovin.NativeAds {
	public class NativeAdVideoPreceachedEventArgs :EventArgs {
		IAppLovinNativeAd p0;

		public NativeAdVideoPreceachedEventArgs(IAppLovinNativeAd p0)
		{
			this.p0 = p0;
		}
		public IAppLovinNativeAd P0 {
			get { return p0; }
		}
	}
}
