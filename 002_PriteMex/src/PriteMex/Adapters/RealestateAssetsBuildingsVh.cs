/*
 * Holds the views of the single buildings summary card. A click fades the card to 0.8 opacity and
 * calls the parameterless listener captured at construction, so that listener must be non-null
 * when the holder is created.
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
    class RealestateAssetsBuildingsVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView buildingText;        

        public RealestateAssetsBuildingsVh(View itemView, Action cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            buildingText = ItemView.FindViewById<TextView>(Resource.Id.buildingText);

            //adding fade animation to the item
            card.Click += (e, i) =>
            {
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                cardClickListener();
            };
        }
    }
}
