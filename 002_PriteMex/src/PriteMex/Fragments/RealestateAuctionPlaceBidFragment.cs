/*
 * Bottom sheet for entering a bid in a real estate auction. The constructor supplies the user, the
 * turn cost, the last bid and the initial bid. OnCreateView pre-fills the field with the last bid,
 * wires six preset buttons that raise it by a percentage through SelectBid, and keeps a
 * money-formatted preview in step with the typed text. Confirm checks turns, a parsable number,
 * the minimum bid and the company's money in that order, showing a warning and stopping at the
 * first failure. Only then is OnConfirm invoked, so the caller must assign OnConfirm first.
 */
using System;

using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using PriteMex.Helpers;
using PriteMex.Models;

using Google.Android.Material.BottomSheet;

namespace PriteMex.Fragments
{
	class RealestateAuctionPlaceBidFragment : BottomSheetDialogFragment
	{
		Activity context;
		Usuario usuario;

		EditText bidValueEdt;
		/// <summary>
		/// Remembers the highlighted preset so that only one button is shown as selected at a time.
		/// </summary>
		Button lastSelectedBtn;

		int costTurns;
		/// <summary>
		/// lastBidValue is both the base for the preset increments and the minimum a new bid must
		/// exceed; initialBidValue is the one value allowed through without exceeding it.
		/// </summary>
		double lastBidValue, initialBidValue;
		/// <summary>
		/// Receives the validated bid; the sheet does not dismiss itself here.
		/// </summary>
		public Action<double> OnConfirm;

		/// <summary>
		/// On create default
		/// </summary>
		public RealestateAuctionPlaceBidFragment() { }

		public RealestateAuctionPlaceBidFragment(Activity context, Usuario usuario, int costTurns, double lastBidValue, double initialBidValue)
		{
			this.context = context;
			this.usuario = usuario;

			this.costTurns = costTurns;
			this.lastBidValue = lastBidValue;
			this.initialBidValue = initialBidValue;
		}

		/// <summary>
		/// Writes lastBidValue times (1 + bidPercent) into the field with two decimals, e.g. 1000
		/// with 0.25 gives 1250. That text change also refreshes the preview through the
		/// TextChanged handler.
		/// </summary>
		public void SelectBid(double bidPercent, Button selectedBidBtn)
		{
			bidValueEdt.Text = (lastBidValue + (lastBidValue * bidPercent)).ToString("N2");

			if (lastSelectedBtn != null)
				this.lastSelectedBtn.Selected = false;

			lastSelectedBtn = selectedBidBtn;
			this.lastSelectedBtn.Selected = true;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var fragmentView = inflater.Inflate(Resource.Layout.fragment_bid_place, container, false);

			// Without a user the confirm checks could not run, so the sheet dismisses itself and
			// returns the unwired view.
			if (usuario == null)
			{
				DismissAllowingStateLoss();
				return fragmentView;
			}

			// setup dialog
			bidValueEdt = fragmentView.FindViewById<EditText>(Resource.Id.bid_value_edt);
			var costTurnsText = fragmentView.FindViewById<TextView>(Resource.Id.cost_turns);
			var plus5Btn = fragmentView.FindViewById<Button>(Resource.Id.plus_5_btn);
			var plus10Btn = fragmentView.FindViewById<Button>(Resource.Id.plus_10_btn);
			var plus25Btn = fragmentView.FindViewById<Button>(Resource.Id.plus_25_btn);
			var plus50Btn = fragmentView.FindViewById<Button>(Resource.Id.plus_50_btn);
			var plus100Btn = fragmentView.FindViewById<Button>(Resource.Id.plus_100_btn);
			var plus150Btn = fragmentView.FindViewById<Button>(Resource.Id.plus_150_btn);
			var previewText = fragmentView.FindViewById<TextView>(Resource.Id.value_text);
			var confirmBtn = fragmentView.FindViewById<Button>(Resource.Id.confirm_btn);

			costTurnsText.Text = costTurns.ToString();
			// Formats with group separators and then strips dots, so under a culture that groups
			// with "." the value 1234567 becomes "1234567".
			bidValueEdt.Text = lastBidValue.ToString("N0").Replace(".", string.Empty);
			previewText.Text = MaskHelper.ToMoney(lastBidValue);

			bidValueEdt.TextChanged += (s, e) =>
			{
				// Parses with the current culture; text that does not parse clears the preview
				// instead of showing a stale amount.
				previewText.Text = double.TryParse(bidValueEdt.Text.Trim(), out var value) ? previewText.Text = MaskHelper.ToMoney(value) : previewText.Text = "";
			};

			// The presets add 5, 10, 25, 50, 100 and 150 percent, each with a short fade as tap
			// feedback.
			plus5Btn.Click += (e, i) =>
			{
				plus5Btn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				SelectBid(0.05, plus5Btn);
			};
			plus10Btn.Click += (e, i) =>
			{
				plus10Btn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				SelectBid(0.1, plus10Btn);
			};
			plus25Btn.Click += (e, i) =>
			{
				plus25Btn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				SelectBid(0.25, plus25Btn);
			};
			plus50Btn.Click += (e, i) =>
			{
				plus50Btn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				SelectBid(0.5, plus50Btn);
			};
			plus100Btn.Click += (e, i) =>
			{
				plus100Btn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				SelectBid(1, plus100Btn);
			};
			plus150Btn.Click += (e, i) =>
			{
				plus150Btn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				SelectBid(1.5, plus150Btn);
			};

			confirmBtn.Click += (e, i) =>
			{
				confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

				// Checked before the amount, so a user without enough turns is stopped no matter
				// what was typed.
				if (usuario.personagem.turnos < costTurns)
				{
					AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(context);
					builder.SetTitle("Warning!");
					builder.SetMessage("You do not have turns to perform the operation.");
					builder.SetPositiveButton("OK", (s, args) => { });
					builder.Show();

					return;
				}

				if (!double.TryParse(bidValueEdt.Text.Trim(), out var newBidValue))
				{
					AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(context);
					builder.SetTitle("Warning!");
					builder.SetMessage("Enter the bid amount.");
					builder.SetPositiveButton("OK", (s, args) =>
					{
						bidValueEdt.RequestFocus();
					});
					builder.Show();

					return;
				}

				// A bid must be above lastBidValue unless it exactly equals initialBidValue. With
				// last 800 and initial 500, entering 700 fails, while 500 passes because the
				// equality skips the check.
				if (newBidValue <= lastBidValue && newBidValue != initialBidValue)
				{
					AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(context);
					builder.SetTitle("Warning!");
					// Shows lastBidValue as the minimum through MaskHelper.ToMoney with the second
					// argument as given.
					builder.SetMessage($"Enter a bid greater than {MaskHelper.ToMoney(lastBidValue, 100000)}.");
					builder.SetPositiveButton("OK", (s, args) =>
					{
						bidValueEdt.RequestFocus();
					});
					builder.Show();

					return;
				}

				// The company's cash, not the user's, has to cover the bid.
				if (usuario.empresa.dinheiro < newBidValue)
				{
					AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(context);
					builder.SetTitle("Warning!");
					builder.SetMessage("Insufficient balance to place the bid.");
					builder.SetPositiveButton("OK", (s, args) => { });
					builder.Show();

					return;
				}

				// Reached only after all four checks pass.
				OnConfirm(newBidValue);
			};

			return fragmentView;
		}
	}
}
