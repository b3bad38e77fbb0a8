/*
 * Bottom sheet that shows a support feature's name (dfuncao) and description, and forwards a tap
 * on its button to OnMoreInfoBtnClick. If no feature was supplied, it closes itself as soon as the
 * view exists.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using PriteMex.Models;
using Google.Android.Material.BottomSheet;

namespace PriteMex.Fragments
{
	class SupporterFeatureFragment : BottomSheetDialogFragment
	{
		FuncaoApoio feature;

		/// <summary>
		/// Invoked directly on tap, so it must be assigned before the sheet is shown.
		/// </summary>
		public Action OnMoreInfoBtnClick;

		/// <summary>
		/// Used when Android recreates the fragment; feature stays null, so the sheet dismisses
		/// itself.
		/// </summary>
		public SupporterFeatureFragment() { }

		public SupporterFeatureFragment(FuncaoApoio feature)
		{
			this.feature = feature;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.supporter_feature_popup_fragment, container, false);

			TextView titleTxt = view.FindViewById<TextView>(Resource.Id.titleTxt);
			TextView descriptionTxt = view.FindViewById<TextView>(Resource.Id.descriptionTxt);
			Button moreInfoBtn = view.FindViewById<Button>(Resource.Id.moreInfoBtn);

			// The views are already found, but nothing is bound when there is no feature to show.
			if (feature == null)
			{
				DismissAllowingStateLoss();
				return view;
			}

			titleTxt.Text = feature.dfuncao;
			descriptionTxt.Text = feature.descricao;

			moreInfoBtn.Click += delegate {
				OnMoreInfoBtnClick();
			};

			return view;
		}

	}

}
