/*
 * Holds the views of one residence offer card in the brokerage list and finds them all once at
 * construction. Tapping the card fades it and calls the callback with the item index. The other
 * views are written only by the adapter's bind.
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
    class RealestateBrokerageOfferVh : RecyclerView.ViewHolder
    {
        /// <summary>
        /// These are plain fields rather than properties, and the adapter writes their Text on each
        /// bind.
        /// </summary>
        public CardView card;
        public TextView buildingNameText;
        public TextView buildingTypeText;
        public TextView regionText;
        public TextView buildAreaText;
        public TextView buildBedsText;
        public TextView buildBathsText;
        public ImageView ratingImg;
        public TextView ratingText;
        public TextView realestateComissionText;
        public TextView sellPriceText;
        public TextView schedulesText;

        public RealestateBrokerageOfferVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            buildingNameText = ItemView.FindViewById<TextView>(Resource.Id.buildingNameText);
            buildingTypeText = ItemView.FindViewById<TextView>(Resource.Id.buildingTypeText);
            regionText = ItemView.FindViewById<TextView>(Resource.Id.regionText);
            buildAreaText = ItemView.FindViewById<TextView>(Resource.Id.buildAreaText);
            buildBedsText = ItemView.FindViewById<TextView>(Resource.Id.buildBedsText);
            buildBathsText = ItemView.FindViewById<TextView>(Resource.Id.buildBathsText);
            ratingImg = ItemView.FindViewById<ImageView>(Resource.Id.ratingImg);
            ratingText = ItemView.FindViewById<TextView>(Resource.Id.ratingText);
            realestateComissionText = ItemView.FindViewById<TextView>(Resource.Id.realestateComissionText);
            sellPriceText = ItemView.FindViewById<TextView>(Resource.Id.sellPriceText);
            schedulesText = ItemView.FindViewById<TextView>(Resource.Id.schedulesText);

            card.Click += delegate
            {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                // Position counts the header row as 0, so Position - 1 is the index into the
                // adapter's items; the card at position 1 reports 0.
                cardClickListener(Position - 1);
            };
        }
    }
}
