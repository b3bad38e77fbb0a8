/*
 * Holds the views of one buy offer row: name, region, areas, first, last and own bid, time left
 * and a nested structures list. They are looked up once so binding can set them directly. A card
 * click fades the card to 0.8 opacity and passes Position - 1 to the listener. That value is a
 * data index only in a list whose position 0 is a header row; for example, position 1 reports 0.
 * Position is read at click time, and the listener captured here must be non-null.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using System;

namespace PriteMex.Adapters
{
    class RealestateBuyOfferVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView buildingNameText;
        public TextView regionText;
        public TextView avalaibleAreaText;
        public TextView buildAreaText;
        public TextView firstBidText;
        public TextView lastBidText;
        public TextView yourBidText;
        public TextView timeLeftText;
        public RecyclerView structuresList;

        public RealestateBuyOfferVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            buildingNameText = ItemView.FindViewById<TextView>(Resource.Id.buildingNameText);
            regionText = ItemView.FindViewById<TextView>(Resource.Id.regionText);
            avalaibleAreaText = ItemView.FindViewById<TextView>(Resource.Id.availableAreaText);
            buildAreaText = ItemView.FindViewById<TextView>(Resource.Id.builtAreaText);
            firstBidText = ItemView.FindViewById<TextView>(Resource.Id.firstBidText);
            lastBidText = ItemView.FindViewById<TextView>(Resource.Id.lastBidText);
            yourBidText = ItemView.FindViewById<TextView>(Resource.Id.yourBidText);
            timeLeftText = ItemView.FindViewById<TextView>(Resource.Id.timeLeftText);
            structuresList = ItemView.FindViewById<RecyclerView>(Resource.Id.structuresList);
            //adding fade animation to the item
            card.Click += (e, i) =>
            {
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                cardClickListener(Position - 1);
            };
        }
    }
}
