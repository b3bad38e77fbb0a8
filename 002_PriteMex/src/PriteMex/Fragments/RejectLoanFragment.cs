/*
 * Bottom sheet offering fixed reasons for rejecting a loan. Each button fades briefly on tap and
 * passes its own English reason text to OnConfirm. The caller must assign OnConfirm before a
 * button is pressed, because every handler invokes it directly.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Google.Android.Material.BottomSheet;

namespace PriteMex.Fragments
{
	class RejectLoanFragment : BottomSheetDialogFragment
	{
		/// <summary>
		/// Receives the chosen reason text exactly as written below; for example, scoreBtn sends
		/// "Low Credit Score".
		/// </summary>
		public Action<string> OnConfirm;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.reject_loan_bottomsheet_fragment, container, false);

			Button scoreBtn = view.FindViewById<Button>(Resource.Id.scoreBtn);
			Button revenueBtn = view.FindViewById<Button>(Resource.Id.revenueBtn);
			Button uptimeBtn = view.FindViewById<Button>(Resource.Id.uptimeBtn);
			Button valueBtn = view.FindViewById<Button>(Resource.Id.valueBtn);
			Button termBtn = view.FindViewById<Button>(Resource.Id.termBtn);
			Button riskyBtn = view.FindViewById<Button>(Resource.Id.riskyBtn);
			Button undefinedBtn = view.FindViewById<Button>(Resource.Id.undefinedBtn);
			
			// Each button handler follows the same pattern: a fade from full to 0.8 opacity, then
			// the callback with a fixed reason text.
			scoreBtn.Click += delegate {
				scoreBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				OnConfirm("Low Credit Score");
			};

			revenueBtn.Click += delegate {
				revenueBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				OnConfirm("Low billing");
			};

			uptimeBtn.Click += delegate {
				uptimeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				OnConfirm("Little uptime");
			};

			valueBtn.Click += delegate {
				valueBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				OnConfirm("Requested amount");
			};

			termBtn.Click += delegate {
				termBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				OnConfirm("Requested deadline");
			};

			riskyBtn.Click += delegate {
				riskyBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				OnConfirm("Risk analysis");
			};

			// The "not informed" option still sends a non-empty reason text to the callback.
			undefinedBtn.Click += delegate {
				undefinedBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				OnConfirm("Reason not informed");
			};

			return view;
		}


	}
}
