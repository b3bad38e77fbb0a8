/*
 * Holds the card and count text of one offer summary card. A click fades the card to 0.8 opacity
 * and passes the listener the view type the holder was created with, not its position.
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
    class RealestateOffersVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView offersText;
        public RealestateOffersVh(View itemView, int viewType, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            offersText = ItemView.FindViewById<TextView>(Resource.Id.offersText);

            //adding fade animation to the item
            card.Click += (e, i) =>
            {
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                cardClickListener(viewType);
            };
        }
    }
}
