/*
 * Holds the views of one sell offer row: name, region, areas, buy and sell prices and markup. They
 * are looked up once so binding can set them directly. A card click fades the card to 0.8 opacity
 * and passes Position - 1 to the listener. The subtraction skips the header row, so the value
 * indexes the adapter's items list; for example, position 1 reports 0. Position is read at click
 * time.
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
    class RealestateSellOfferVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView buildingNameText;
        public TextView regionText;
        public TextView avalaibleAreaText;
        public TextView buildAreaText;
        public TextView buyPriceText;
        public TextView sellPriceText;
        public TextView markupText;

        public RealestateSellOfferVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            buildingNameText = ItemView.FindViewById<TextView>(Resource.Id.buildingNameText);
            regionText = ItemView.FindViewById<TextView>(Resource.Id.regionText);
            avalaibleAreaText = ItemView.FindViewById<TextView>(Resource.Id.availableAreaText);
            buildAreaText = ItemView.FindViewById<TextView>(Resource.Id.builtAreaText);
            buyPriceText = ItemView.FindViewById<TextView>(Resource.Id.buyPriceText);
            sellPriceText = ItemView.FindViewById<TextView>(Resource.Id.sellPriceText);
            markupText = ItemView.FindViewById<TextView>(Resource.Id.markupText);
            //adding fade animation to the item
            card.Click += (e, i) =>
            {
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                cardClickListener(Position - 1);
            };
        }
    }
}
