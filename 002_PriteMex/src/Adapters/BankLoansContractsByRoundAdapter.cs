using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using PriteMex.RequestHttp;
using PriteMex.Statics;

namespace PriteMex.Adapters
{
    class BankLoansContractsByRoundVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView roundText;
        public TextView contractsCountText;

        public TextView requestedCreditText;
        public TextView expectedProfitText;

        public TextView paidPercentText;
        public TextView pendingPercentText;
        public TextView overduePercentText;

        public BankLoansContractsByRoundVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);

            roundText = ItemView.FindViewById<TextView>(Resource.Id.roundText);
            contractsCountText = ItemView.FindViewById<TextView>(Resource.Id.contractsCountText);

            requestedCreditText = ItemView.FindViewById<TextView>(Resource.Id.requestedCreditText);
            expectedProfitText = ItemView.FindViewById<TextView>(Resource.Id.expectedProfitText);

            paidPercentText = ItemView.FindViewById<TextView>(Resource.Id.paidPercentText);
            pendingPercentText = ItemView.FindViewById<TextView>(Resource.Id.pendingPercentText);
            overduePercentText = ItemView.FindViewById<TextView>(Resource.Id.overduePercentText);

            card.Click += (e, i) =>
            {
                // Animação de clique no botão
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                cardClickListener(Position);
            };

        }
    }
}
