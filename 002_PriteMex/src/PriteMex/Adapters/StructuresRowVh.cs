/*
 * Holds the views of one structure card in a RecyclerView and reports upgrade taps with the row's
 * index, shifted by one from its layout position.
 */
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using System;

namespace PriteMex.Adapters
{
    class StructuresRowVh : RecyclerView.ViewHolder
    {
        public CardView card { get; set; }
        public TextView structureNameText { get; set; }
        public TextView structureAreaText { get; set; }
        public TextView structureCapText { get; set; }
        public TextView structureCostText { get; set; }
        public TextView structureActualAreaText { get; set; }
        public TextView structureActualCapText { get; set; }
        public TextView structureLevelText { get; set; }
        public TextView structureNextAreaText { get; set; }
        public TextView structureNextCapText { get; set; }
        public LinearLayout structureUpgradeBtn { get; set; }
        /// <summary>
        /// The callback is captured at construction and receives the shifted index on each upgrade
        /// tap.
        /// </summary>
        public StructuresRowVh(View itemView, Action<int> OnUpgradeBtnClickListener) : base(itemView)
        {
            card = itemView.FindViewById<CardView>(Resource.Id.itemCard);
            structureNameText = itemView.FindViewById<TextView>(Resource.Id.structureNameText);
            structureAreaText = itemView.FindViewById<TextView>(Resource.Id.structureAreaText);
            structureCapText = itemView.FindViewById<TextView>(Resource.Id.structureCapText);
            structureCostText = itemView.FindViewById<TextView>(Resource.Id.structureCostText);
            structureActualAreaText = itemView.FindViewById<TextView>(Resource.Id.structureActualAreaText);
            structureActualCapText = itemView.FindViewById<TextView>(Resource.Id.structureActualCapText);
            structureLevelText = itemView.FindViewById<TextView>(Resource.Id.structureLevelText);
            structureNextAreaText = itemView.FindViewById<TextView>(Resource.Id.structureNextAreaText);
            structureNextCapText = itemView.FindViewById<TextView>(Resource.Id.structureNextCapText);
            structureUpgradeBtn = itemView.FindViewById<LinearLayout>(Resource.Id.structureUpgradeBtn);

            structureUpgradeBtn.Click += delegate
            {
                structureUpgradeBtn.StartAnimation(new AlphaAnimation(1.0F, 0.8F));
                // LayoutPosition is read when the tap happens, so it reflects the current layout;
                // the row at layout position 3 reports 2, which counts rows from the second row of
                // the list.
                OnUpgradeBtnClickListener(LayoutPosition - 1);
            };
        }
    }
}
