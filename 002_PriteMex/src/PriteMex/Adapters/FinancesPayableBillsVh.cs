/*
 * Holds the payable-bills card row of the finances list and exposes its card and inner ListView
 * for FinancesAdapter to fill; on each tap the card fades to 0.8 alpha and then calls the supplied
 * click action.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;

namespace PriteMex.Adapters
{
    class FinancesPayableBillsVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public ListView payableBillsList;

        public FinancesPayableBillsVh(View itemView, Action cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            payableBillsList = ItemView.FindViewById<ListView>(Resource.Id.clpFinancesFixedCostsList);

            card.Click += delegate
            {
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                cardClickListener();
            };
        }
    }
}
