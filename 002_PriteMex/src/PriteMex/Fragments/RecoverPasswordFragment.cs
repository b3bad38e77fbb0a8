/*
 * Bottom sheet that asks for an email address for password recovery. Confirm validates the trimmed
 * text with RegexValidations.IsValidEmail, warns and refocuses the field when it fails, and
 * otherwise hands the trimmed address to OnConfirm. Built through the parameterless constructor,
 * it has no context for its dialogs and dismisses itself at once.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using PriteMex.Helpers;
using PriteMex.Models;

using Google.Android.Material.BottomSheet;

namespace PriteMex.Fragments
{
	class RecoverPasswordFragment : BottomSheetDialogFragment
	{
		Activity context;
		/// <summary>
		/// Must be assigned by the caller before confirm is tapped, since it is invoked without a
		/// check.
		/// </summary>
		public Action<string> OnConfirm;

		/// <summary>
		/// On create default
		/// </summary>
		public RecoverPasswordFragment() { }

		public RecoverPasswordFragment(Activity context)
		{
			this.context = context;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var fragmentView = inflater.Inflate(Resource.Layout.fragment_recover_password, container, false);

			if (context == null)
			{
				DismissAllowingStateLoss();
				return fragmentView;
			}

			// setup dialog
			var emailEdt = fragmentView.FindViewById<TextView>(Resource.Id.email_edt);
			var confirmBtn = fragmentView.FindViewById<TextView>(Resource.Id.confirm_btn);

			// The same trimmed text is validated and then passed on, so surrounding spaces never
			// reach OnConfirm.
			confirmBtn.Click += delegate
			{
				confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				if (!RegexValidations.IsValidEmail(emailEdt.Text.Trim()))
				{
					AlertDialog.Builder builder = new AlertDialog.Builder(context);
					builder.SetTitle("Warning!");
					builder.SetMessage("Enter a valid email.");
					builder.SetPositiveButton("OK", (sender, e) =>
					{
						emailEdt.RequestFocus();
					});
					builder.Show();

					return;
				}

				OnConfirm(emailEdt.Text.Trim());
			};

			return fragmentView;
		}
	}
}
