/*
 * Bottom sheet that shows a character's name and runs the caller's OnConfirm callback when the
 * confirm button is tapped. If no name was supplied, it dismisses itself right after inflating its
 * layout.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Google.Android.Material.BottomSheet;

namespace PriteMex.Fragments
{
	class ConfirmCharacterDeletionFragment : BottomSheetDialogFragment
	{
		/// <summary>
		/// Set only by the one-argument constructor, and null otherwise.
		/// </summary>
		string characterName;

		public Action OnConfirm;

		/// <summary>
		/// Android recreates fragments through this constructor, which leaves characterName null,
		/// so OnCreateView closes the sheet.
		/// </summary>
		public ConfirmCharacterDeletionFragment() { }

		public ConfirmCharacterDeletionFragment(string characterName)
		{
			this.characterName = characterName;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.confirm_character_deletion_bottomsheet_fragment, container, false);

			// Without a name, nothing is bound and the sheet closes without waiting for saved
			// state.
			if (characterName == null)
			{
				DismissAllowingStateLoss();
				return view;
			}

			TextView characterNameTxt = view.FindViewById<TextView>(Resource.Id.characterNameTxt);
			Button confirmBtn = view.FindViewById<Button>(Resource.Id.confirmBtn);

			characterNameTxt.Text = characterName;

			confirmBtn.Click += delegate {
				// Brief fade from full to 0.8 opacity as tap feedback before the callback runs.
				confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
				OnConfirm();
			};

			return view;
		}
	}

}
