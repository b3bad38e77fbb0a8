/*
 * Holds the views of the finances header row and wires its three buttons to actions supplied by
 * FinancesAdapter. Each tap plays a short fade from full to 0.8 alpha, then calls that button's
 * action. The actions are captured once in the constructor, so a holder keeps the ones it was
 * built with.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;

namespace PriteMex.Adapters
{
    class FinancesHeaderVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView balanceText;
        public Button depositBtn;
        public Button withdrawBtn;

        public Button scheduledWithdrawBtn;

        public FinancesHeaderVh(View itemView, Action depositBtnClickListener, Action withdrawBtnClickListener,
            Action scheduledWithdrawBtnClickListener) : base(itemView)
        {
            // card and balanceText stay public because FinancesAdapter sets the balance text and
            // the card's bottom margin on every bind.
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            balanceText = ItemView.FindViewById<TextView>(Resource.Id.financesHeaderBalanceText);
            depositBtn = ItemView.FindViewById<Button>(Resource.Id.financesHeaderDepositBtn);
            withdrawBtn = ItemView.FindViewById<Button>(Resource.Id.financesHeaderWithdrawBtn);
            scheduledWithdrawBtn = ItemView.FindViewById<Button>(Resource.Id.financesHeaderScheduledWithdrawBtn);

            depositBtn.Click += delegate
            {
                depositBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                depositBtnClickListener();
            };

            withdrawBtn.Click += delegate
            {
                withdrawBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                withdrawBtnClickListener();
            };

            scheduledWithdrawBtn.Click += delegate
            {
                scheduledWithdrawBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                scheduledWithdrawBtnClickListener();
            };
        }
    }
}
