/*
 * Holds the looked-up child views of one business list row so a RecyclerView adapter can fill them
 * without searching the row again. The constructor resolves every child by resource id once. It
 * also wires the card's click so that each tap dims the card and reports the row's position
 * through the supplied callback.
 */
using System;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace PriteMex.Adapters
{
    internal class BusinessListRowVh : RecyclerView.ViewHolder
    {
        public CardView card { get; set; }
        public View headerBg { get; set; }
        public TextView nameText { get; set; }
        public TextView ratingText { get; set; }
        public TextView segmentText { get; set; }
        public TextView employeeCountText { get; set; }
        public TextView buildAreaText { get; set; }
        public TextView regionText { get; set; }
        public TextView valuationText { get; set; }
        public TextView balanceText { get; set; }
        public LinearLayout statusLayout { get; set; }
        public ImageView statusIcon { get; set; }
        public TextView statusText { get; set; }
        public LinearLayout chainLayout { get; set; }
        public RecyclerView chainList { get; set; }

        /// <summary>
        /// cardClickListener runs on every card tap with the holder's current position. It must be
        /// non-null because the handler calls it without a check.
        /// </summary>
        public BusinessListRowVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = itemView.FindViewById<CardView>(Resource.Id.card);
            headerBg = itemView.FindViewById<View>(Resource.Id.header_bg);

            nameText = itemView.FindViewById<TextView>(Resource.Id.name_text);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.rating_text);
            segmentText = itemView.FindViewById<TextView>(Resource.Id.segment_text);
            employeeCountText = itemView.FindViewById<TextView>(Resource.Id.employee_count_text);
            buildAreaText = itemView.FindViewById<TextView>(Resource.Id.build_area_text);
            regionText = itemView.FindViewById<TextView>(Resource.Id.region_text);
            valuationText = itemView.FindViewById<TextView>(Resource.Id.valuation_text);
            balanceText = itemView.FindViewById<TextView>(Resource.Id.balance_text);
            statusLayout = itemView.FindViewById<LinearLayout>(Resource.Id.status_layout);
            statusIcon = itemView.FindViewById<ImageView>(Resource.Id.status_icon);
            statusText = itemView.FindViewById<TextView>(Resource.Id.status_text);
            chainLayout = itemView.FindViewById<LinearLayout>(Resource.Id.chain_layout);
            chainList = itemView.FindViewById<RecyclerView>(Resource.Id.chain_list);

            card.Click += (e, i) => {
                // Animates the card from full to 80% opacity as tap feedback before the callback
                // runs.
                card.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                // LayoutPosition is read when the tap happens, not when the row was bound. If
                // items shift after binding, the reported index follows the row.
                cardClickListener(LayoutPosition);
            };
        }
    }
}
