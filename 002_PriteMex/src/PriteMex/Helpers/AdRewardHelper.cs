/*
 * Shows rewarded-video ads through the IronSource SDK and ties each viewing to a reward on the
 * game server. The constructor registers the nested listener, sets the user id and starts the SDK.
 * The listener then sets isRewardedVideoAdLoaded and calls back into OnAdLoaded, OnAdFailed and
 * OnRewardEarned. Each dialog method builds a confirm dialog whose button calls ShowAd with a
 * placement name; ShowAd starts a server request in the background and then shows the video. When
 * the SDK reports the reward, OnRewardEarned waits for that request, asks the server to verify the
 * same ad id and placement, and refreshes the home screen.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PriteMex.Activities;
using PriteMex.Api;
using Com.Ironsource.Mediationsdk;
using Com.Ironsource.Mediationsdk.Logger;
using Com.Ironsource.Mediationsdk.Model;
using Com.Ironsource.Mediationsdk.Sdk;
using Microsoft.AppCenter.Analytics;

namespace PriteMex.Helpers
{
    class AdRewardHelper
    {
        /// <summary>
        /// Used for dialogs and toasts; OnRewardEarned also calls UpdateUserData on it as a
        /// HomeActivity.
        /// </summary>
        private Activity mContext;
        private LoginHelper mLoginHelper;

        /// <summary>
        /// Holds the most recently built dialog and its views; each Show…Dialog call overwrites all
        /// of them, and OnAdLoaded, OnAdFailed and OnRewardEarned act on whichever set is current.
        /// </summary>
        private Dialog dialog;
        private LinearLayout defaultView;
        private LinearLayout successView;
        private TextView adsCountText;
        private ProgressBar loader;
        private Button confirmBtn;

        /// <summary>
        /// Written by the listener from SDK availability events; while it is false ShowAd does
        /// nothing and returns false.
        /// </summary>
        public bool isRewardedVideoAdLoaded = false;
        /// <summary>
        /// The ad id and placement of the video being shown, kept so that OnRewardEarned verifies
        /// the same pair that ShowAd registered.
        /// </summary>
        private string adId, adReward;
        /// <summary>
        /// The registration request started by ShowAd; OnRewardEarned awaits it before verifying,
        /// so verification never runs ahead of registration.
        /// </summary>
        private Task adRequest;

        private readonly String IRONSOURCE_APP_ID = "YOUR_IRONSOURCE_APP_KEY";

        /// <summary>
        /// The listener and user id are set before Init, so availability callbacks from the SDK can
        /// reach this helper from the start; a logged-in user is needed because
        /// GetUsuario().usuario is read here.
        /// </summary>
        public AdRewardHelper(Activity context, LoginHelper loginHelper)
        {
            mContext = context;
            mLoginHelper = loginHelper;

            IronSource.SetRewardedVideoListener(new MyIronSourceRewardedVideoListener(this));
            IronSource.SetDynamicUserId(mLoginHelper.GetUsuario().usuario);
            IronSource.Init(mContext, IRONSOURCE_APP_ID, IronSource.AD_UNIT.RewardedVideo);
        }

        /// <summary>
        /// Returns true only to say that the show was requested. A fresh GUID and the placement
        /// name become the ad id and reward type, so ShowAd("Cash") stores adReward "Cash".
        /// </summary>
        public bool ShowAd(string placementName)
        {
            if (isRewardedVideoAdLoaded)
            {
                // Abre a requisicao da recompensa no servidor; a verificacao aguarda por ela
                adId = Guid.NewGuid().ToString();
                adReward = placementName;
                // Task.Run keeps the network call off the UI thread; the task is stored rather
                // than awaited, so the video starts without waiting for the server.
                adRequest = Task.Run(() => new GameApi().CriaRequestAdMob(mLoginHelper.GetUsuario(), mLoginHelper, adId, adReward));
                IronSource.ShowRewardedVideo(placementName);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the turn-refill dialog and stores its views in the shared fields. The counter
        /// shows the next view: with ad_visto_dia 2 and max_anuncios 5 it reads "Watch 3 of 5". If
        /// a video is already loaded, the button shows at once; otherwise the layout's initial
        /// state stays until OnAdLoaded.
        /// </summary>
        public void ShowNoTurnsLeftDialog()
        {
            dialog = new Dialog(mContext);
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            dialog.SetContentView(Resource.Layout.dialog_require_turn_refill);
            dialog.SetCancelable(true);

            defaultView = dialog.FindViewById<LinearLayout>(Resource.Id.default_view);
            successView = dialog.FindViewById<LinearLayout>(Resource.Id.success_view);
            adsCountText = dialog.FindViewById<TextView>(Resource.Id.ads_count);
            loader = dialog.FindViewById<ProgressBar>(Resource.Id.progress);
            confirmBtn = dialog.FindViewById<Button>(Resource.Id.confirm);

            var p = mLoginHelper.GetUsuario().personagem;
            adsCountText.Text = "Watch " + (p.ad_visto_dia + 1).ToString() + " of " + p.max_anuncios.ToString();

            // On a successful ShowAd the button gives way to the loader, so it cannot be pressed
            // twice for one video.
            confirmBtn.Click += (s, e) =>
            {
                if (!ShowAd("Turnos"))
                {
                    Toast.MakeText(mContext, "The ad is not ready. Try in a few minutes.", ToastLength.Short).Show();
                }
                else
                {
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;
                }
            };

            if (isRewardedVideoAdLoaded)
            {
                confirmBtn.Visibility = ViewStates.Visible;
                loader.Visibility = ViewStates.Gone;
            }

            dialog.Show();
        }

        /// <summary>
        /// Follows the same flow as ShowNoTurnsLeftDialog, using the cash layout, the "Cash"
        /// placement and the _ii counters. For example, ad_visto_dia_ii 0 with max_anuncios_ii 3
        /// reads "Watch 1 of 3".
        /// </summary>
        public void ShowGetCashDialog()
        {
            dialog = new Dialog(mContext);
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            dialog.SetContentView(Resource.Layout.dialog_get_cash);
            dialog.SetCancelable(true);

            defaultView = dialog.FindViewById<LinearLayout>(Resource.Id.default_view);
            successView = dialog.FindViewById<LinearLayout>(Resource.Id.success_view);
            adsCountText = dialog.FindViewById<TextView>(Resource.Id.ads_count);
            loader = dialog.FindViewById<ProgressBar>(Resource.Id.progress);
            confirmBtn = dialog.FindViewById<Button>(Resource.Id.confirm);

            var p = mLoginHelper.GetUsuario().personagem;
            adsCountText.Text = "Watch " + (p.ad_visto_dia_ii + 1).ToString() + " of " + p.max_anuncios_ii.ToString();

            confirmBtn.Click += (s, e) =>
            {
                if (!ShowAd("Cash"))
                {
                    Toast.MakeText(mContext, "The ad is not ready. Try in a few minutes.", ToastLength.Short).Show();
                }
                else
                {
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;
                }
            };

            if (isRewardedVideoAdLoaded)
            {
                confirmBtn.Visibility = ViewStates.Visible;
                loader.Visibility = ViewStates.Gone;
            }

            dialog.Show();
        }

        /// <summary>
        /// Called when a video becomes available. It reveals the confirm button of the current
        /// dialog, if any dialog has been built.
        /// </summary>
        public void OnAdLoaded()
        {
            if (dialog != null)
            {
                confirmBtn.Visibility = ViewStates.Visible;
                loader.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Called when the SDK fails to show a video; it closes the current dialog if there is one,
        /// and the toast appears in either case.
        /// </summary>
        public void OnAdFailed()
        {
            if (dialog != null)
            {
                dialog.Dismiss();
            }
            Toast.MakeText(mContext, "No ads available at the moment.", ToastLength.Short).Show();
        }

        /// <summary>
        /// Shows the success view at once and then waits first for registration and then for
        /// verification. The blocking .Result sits inside Task.Run, so the UI thread is not held.
        /// It expects ShowAd and a dialog method to have run already, because it uses adRequest,
        /// adId and the dialog views. Being async void, its exceptions cannot be caught by the
        /// caller.
        /// </summary>
        public async void OnRewardEarned()
        {
            defaultView.Visibility = ViewStates.Gone;
            successView.Visibility = ViewStates.Visible;
            await adRequest;
            await Task.Run(() => new GameApi().VerificaRecompensaAdMob(mLoginHelper.GetUsuario(), mLoginHelper, adId, adReward).Result);
            (mContext as HomeActivity).UpdateUserData();
        }

        /// <summary>
        /// Passes SDK callbacks to the helper; Java.Lang.Object is the base that lets the Java SDK
        /// hold it. The clicked, closed, ended, opened and started callbacks only log and record
        /// analytics.
        /// </summary>
        public class MyIronSourceRewardedVideoListener : Java.Lang.Object, IRewardedVideoListener
        {
            AdRewardHelper mHelper;

            public MyIronSourceRewardedVideoListener(AdRewardHelper helper)
            {
                mHelper = helper;
            }

            public void OnRewardedVideoAdClicked(Placement placement)
            {
                Android.Util.Log.Debug(nameof(AdRewardHelper), "Rewarded video ad clicked!");
                Analytics.TrackEvent("Rewarded video ad clicked!");
            }

            public void OnRewardedVideoAdClosed()
            {
                Android.Util.Log.Debug(nameof(AdRewardHelper), "Rewarded video ad closes!");
                Analytics.TrackEvent("Rewarded video ad closed!");
            }

            public void OnRewardedVideoAdEnded()
            {
                Android.Util.Log.Debug(nameof(AdRewardHelper), "Rewarded video ad ended!");
                Analytics.TrackEvent("Rewarded video ad ended!");
            }

            public void OnRewardedVideoAdOpened()
            {
                Android.Util.Log.Debug(nameof(AdRewardHelper), "Rewarded video ad opened!");
                Analytics.TrackEvent("Rewarded video ad opened!");
            }

            /// <summary>
            /// The placement argument is ignored; the helper uses the adReward that ShowAd stored.
            /// </summary>
            public void OnRewardedVideoAdRewarded(Placement p0)
            {
                mHelper.OnRewardEarned();
            }

            /// <summary>
            /// Dismisses the dialog before recording the SDK's error message.
            /// </summary>
            public void OnRewardedVideoAdShowFailed(IronSourceError error)
            {
                mHelper.OnAdFailed();
                Analytics.TrackEvent("Rewarded video ad failed with " + error.ErrorMessage);
            }

            public void OnRewardedVideoAdStarted()
            {
                Android.Util.Log.Debug(nameof(AdRewardHelper), "Rewarded video ad started!");
                Analytics.TrackEvent("Rewarded video ad started!");
            }

            /// <summary>
            /// Only a change to available calls OnAdLoaded; a change to unavailable just clears the
            /// flag and leaves any open dialog as it is.
            /// </summary>
            public void OnRewardedVideoAvailabilityChanged(bool available)
            {
                if (available)
                {
                    Analytics.TrackEvent("Rewarded video ad available!");
                    mHelper.isRewardedVideoAdLoaded = true;
                    mHelper.OnAdLoaded();
                }
                else
                {
                    Analytics.TrackEvent("Rewarded video ad NOT available!");
                    mHelper.isRewardedVideoAdLoaded = false;
                }
            }
        }
    }
}
