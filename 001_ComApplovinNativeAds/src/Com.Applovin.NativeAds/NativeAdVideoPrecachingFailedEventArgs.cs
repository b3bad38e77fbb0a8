/*
 * Carries the ad and the integer code from the video-precaching failure callback to .NET handlers
 * as the read-only P0 and P1.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Applovin.NativeAds {
	public class NativeAdVideoPrecachingFailedEventArgs :EventArgs {
		IAppLovinNativeAd p0;

		int p1;

		public NativeAdVideoPrecachingFailedEventArgs(IAppLovinNativeAd p0, int p1)
		{
			this.p0 = p0;
			this.p1 = p1;
		}
		public IAppLovinNativeAd P0 {
			get { return p0; }
		}

		public int P1 {
			get { return p1; }
		}
	}
}
