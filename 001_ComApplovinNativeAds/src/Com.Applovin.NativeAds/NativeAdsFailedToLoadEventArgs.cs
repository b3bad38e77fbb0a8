/*
 * Carries the single integer from a failed native-ad load to event handlers, unchanged.
 */
using System;
using Android.Runtime;

namespace Com.Applovin.NativeAds {
	public partial class NativeAdsFailedToLoadEventArgs : global::System.EventArgs {

		public NativeAdsFailedToLoadEventArgs (int p0)
		{
			this.p0 = p0;
		}
		int p0;
		public int P0 {
			get { return p0; }
		}
	}
}
