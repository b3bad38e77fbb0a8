/*
 * Holds every view of one property row, including a header block (background, in-use toggle and
 * two filter strips) that the adapter shows only on the first row. The constructor finds all views
 * once and attaches click handlers that fade the tapped view and forward to callbacks from the
 * adapter. Card and region clicks pass the item index rather than the adapter position, while the
 * toggle buttons pass nothing.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using PriteMex.Models;
using PriteMex.Helpers;
using AndroidX.CardView.Widget;

namespace PriteMex.Adapters
{
    class PropertiesListVh : RecyclerView.ViewHolder
    {
        /// <summary>
        /// The header views exist in every row's layout; their visibility, not their presence,
        /// decides whether a row looks like the first one.
        /// </summary>
        public View headerBg { get; set; }
        public LinearLayout headerButtons { get; set; }
        public Button inUseBtn { get; set; }
        public Button notInUseBtn { get; set; }
        public RecyclerView filterList { get; set; }
        public RecyclerView filterList2 { get; set; }
        /// <summary>
        /// The adapter casts this card's layout parameters to LinearLayout.LayoutParams, so the
        /// card's parent in the row layout must be a LinearLayout.
        /// </summary>
        public CardView card { get; set; }
        public TextView buildingNameText { get; set; }
        public TextView usefulAreaText { get; set; }
        public TextView buildAreaText { get; set; }
        public TextView baseValueText { get; set; }
        public TextView valueText { get; set; }
        public TextView buildingTypeText { get; set; }
        public TextView buildingTypeDescText { get; set; }
        public RecyclerView structuresList { get; set; }
        public LinearLayout regionLayout { get; set; }
        public TextView regionNameText { get; set; }
        public TextView businessNameText { get; set; }

        public PropertiesListVh(View itemView, Action inUseBtnClickLister, Action notInUseBtnClickLister, Action<int> cardClickListener, Action<int> regionLayoutClickListener) : base(itemView)
        {
            headerBg = itemView.FindViewById<View>(Resource.Id.headerBg);
            headerButtons = itemView.FindViewById<LinearLayout>(Resource.Id.headerButtons);
            inUseBtn = itemView.FindViewById<Button>(Resource.Id.inUseBtn);
            notInUseBtn = itemView.FindViewById<Button>(Resource.Id.notInUseBtn);
            filterList = itemView.FindViewById<RecyclerView>(Resource.Id.filterList);
            filterList2 = itemView.FindViewById<RecyclerView>(Resource.Id.filterList2);
            card = itemView.FindViewById<CardView>(Resource.Id.card);
            buildingNameText = itemView.FindViewById<TextView>(Resource.Id.buildingNameText);
            usefulAreaText = itemView.FindViewById<TextView>(Resource.Id.usefulAreaText);
            buildAreaText = itemView.FindViewById<TextView>(Resource.Id.buildAreaText);
            baseValueText = itemView.FindViewById<TextView>(Resource.Id.baseValueText);
            valueText = itemView.FindViewById<TextView>(Resource.Id.valueText);
            buildingTypeText = itemView.FindViewById<TextView>(Resource.Id.buildingTypeText);
            buildingTypeDescText = itemView.FindViewById<TextView>(Resource.Id.buildingTypeDescText);
            structuresList = itemView.FindViewById<RecyclerView>(Resource.Id.structuresList);
            regionLayout = itemView.FindViewById<LinearLayout>(Resource.Id.regionLayout);
            regionNameText = itemView.FindViewById<TextView>(Resource.Id.regionNameText);
            businessNameText = itemView.FindViewById<TextView>(Resource.Id.businessNameText);

            // Toggle clicks carry no position, and the empty-state row uses the same two
            // callbacks.
            inUseBtn.Click += delegate
            {
                inUseBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                inUseBtnClickLister();
            };

            notInUseBtn.Click += delegate
            {
                notInUseBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                notInUseBtnClickLister();
            };

            // LayoutPosition counts the header as 0, so subtracting 1 gives the index into the
            // adapter's item list; the card at position 1 reports 0.
            card.Click += delegate
            {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition - 1);
            };

            // Uses the same position-to-index mapping as the card, for the region area of the row.
            regionLayout.Click += delegate
            {
                regionLayout.StartAnimation(new AlphaAnimation(1f, 0.8f));
                regionLayoutClickListener(LayoutPosition - 1);
            };
        }
    }
}
