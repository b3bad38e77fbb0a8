/*
 * Holds the views of a RecyclerView header row, with three area texts, a region name and three
 * tappable layouts; each tap plays a brief fade and then calls the matching callback given to the
 * constructor.
 */
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using System;
using AndroidX.RecyclerView.Widget;

namespace PriteMex.Adapters
{
    class StructuresHeaderVh : RecyclerView.ViewHolder
    {
        public LinearLayout restructureBuildingBtn { get; set; }
        public LinearLayout changeBuildingBtn { get; set; }
        public TextView totalAreaText { get; set; }
        public TextView buildAreaText { get; set; }
        public TextView avalaibleAreaText { get; set; }
        public TextView regionNameText { get; set; }
        public LinearLayout regionBtn { get; set; }
        /// <summary>
        /// Every id must exist in the inflated layout, because FindViewById returns null for a
        /// missing id and subscribing to Click on null throws; the three callbacks are captured
        /// here and must be non-null when tapped.
        /// </summary>
        public StructuresHeaderVh(View itemView, Action OnRestructureBuildingBtnClickListener, Action OnChangeBuildingBtnClickListener, Action OnRegionBtnClickListener) : base(itemView)
        {
            restructureBuildingBtn = itemView.FindViewById<LinearLayout>(Resource.Id.restructureBuildingBtn);
            changeBuildingBtn = itemView.FindViewById<LinearLayout>(Resource.Id.changeBuildingBtn);
            totalAreaText = itemView.FindViewById<TextView>(Resource.Id.totalAreaText);
            buildAreaText = itemView.FindViewById<TextView>(Resource.Id.buildAreaText);
            avalaibleAreaText = itemView.FindViewById<TextView>(Resource.Id.avalaibleAreaText);
            regionNameText = itemView.FindViewById<TextView>(Resource.Id.regionNameText);
            regionBtn = itemView.FindViewById<LinearLayout>(Resource.Id.regionBtn);

            restructureBuildingBtn.Click += delegate
            {
                // A fade from full opacity to 0.8 gives tap feedback before the callback runs.
                restructureBuildingBtn.StartAnimation(new AlphaAnimation(1.0F, 0.8F));
                OnRestructureBuildingBtnClickListener();
            };

            changeBuildingBtn.Click += delegate
            {
                changeBuildingBtn.StartAnimation(new AlphaAnimation(1.0F, 0.8F));
                OnChangeBuildingBtnClickListener();
            };

            regionBtn.Click += delegate
            {
                regionBtn.StartAnimation(new AlphaAnimation(1.0F, 0.8F));
                OnRegionBtnClickListener();
            };
        }
    }
}
