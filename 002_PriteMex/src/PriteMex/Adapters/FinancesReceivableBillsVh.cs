/*
 * Holds the receivable-bills card row of the finances list and exposes its card and inner ListView
 * for FinancesAdapter to fill; on each tap the card fades to 0.8 alpha before calling the supplied
 * click action.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;

namespace PriteMex.Adapters
{
    class FinancesReceivableBillsVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public ListView receivableBillsList;

        public FinancesReceivableBillsVh(View itemView, Action cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            receivableBillsList = ItemView.FindViewById<ListView>(Resource.Id.clrFinancesReceivableBillsList);

            card.Click += delegate
            {
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                cardClickListener();
            };
        }
    }
}
