/*
 * Renders a RecyclerView list whose string entries only pick a row type. An entry equal to
 * "contas_a_pagar" becomes a card holding a nested list of payable bills, and any other entry
 * becomes a header card showing the balance with deposit, withdraw and transfer buttons. The click
 * callbacks are public Action fields that OnCreateViewHolder reads and hands to each new view
 * holder, so assigning them later does not reach holders that already exist. Every bind also
 * resets the card's bottom margin, so the last row gets the larger gap.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    class ChainFinancesAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The two row view types returned by GetItemViewType; OnCreateViewHolder builds a header
        /// for any value other than PAYABLE_BILLS_VIEW.
        /// </summary>
        public static readonly int HEADER_VIEW = 1;
        public static readonly int PAYABLE_BILLS_VIEW = 2;
        public Action OnDepositBtnClick;
        public Action OnWithdrawBtnClick;
        public Action OnUnitTransferBtnClick;
        public Action OnPayableBillsCardClick;
        protected LayoutInflater inflater;
        private Context context;
        /// <summary>
        /// Row keys: the text matters only when it is "contas_a_pagar", and every other entry gets
        /// a header row.
        /// </summary>
        List<string> items;
        /// <summary>
        /// Balance written into every header row on bind.
        /// </summary>
        double dinheiro;
        List<ContaAPagar> contas_a_pagar;

        public ChainFinancesAdapter(Context context, List<string>items, double dinheiro, List<ContaAPagar> contas_a_pagar)
        {
            this.context = context;
            this.items = items;
            this.dinheiro = dinheiro;
            this.contas_a_pagar = contas_a_pagar;
            this.inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Fills the holder according to its concrete type, then applies the bottom margin to
        /// whichever card it found.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = items[position];
            AndroidX.CardView.Widget.CardView card = null;

            if (holder is ChainFinancesHeaderVh)
            {
                ChainFinancesHeaderVh vh = (holder as ChainFinancesHeaderVh);
                vh.balanceText.Text = MaskHelper.ToMoney(dinheiro, 9999999, false, "$ ");
                card = vh.card;
            }
            else if(holder is ChainFinancesPayableBillsVh)
            {
                ChainFinancesPayableBillsVh vh = (holder as ChainFinancesPayableBillsVh);
                // A new nested adapter is built on every bind over the same bill list, and tapping
                // any bill row simulates a tap on the surrounding card so both paths reach
                // OnPayableBillsCardClick.
                FinancesPayableBillsCardAdapter adapter = new FinancesPayableBillsCardAdapter(context, contas_a_pagar);
                vh.payableBillsList.Adapter = adapter;
                adapter.ItemClick += delegate
                {
                    vh.card.PerformClick();
                };
                ListHelper.SetDynamicHeight(vh.payableBillsList);
                card = vh.card;
            }

            // card stays null only for a holder of neither known type, and then no margin is
            // touched.
            if (card != null)
            {
                // The cast requires the card's layout params to be LinearLayout params, which
                // means the card's parent in the inflated layout must be a LinearLayout.
                var card_params = (LinearLayout.LayoutParams)card.LayoutParameters;
                // Set on every bind because holders are recycled, so a reused last-row holder must
                // drop back to 39; with 3 items, position 2 gets 250 and positions 0 and 1 get 39.
                card_params.BottomMargin = (position == items.Count - 1) ? 250 : 39;
                card.LayoutParameters = card_params;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The current Action field values are captured here, once per holder.
            if (viewType == PAYABLE_BILLS_VIEW)
                return new ChainFinancesPayableBillsVh(inflater.Inflate(Resource.Layout.item_newgame_coworkers_unitpayablebills, parent, false), OnPayableBillsCardClick);
            else
                return new ChainFinancesHeaderVh(inflater.Inflate(Resource.Layout.item_newgame_coworkers_unithalfheader, parent, false), OnDepositBtnClick, OnWithdrawBtnClick, OnUnitTransferBtnClick);
        }

        public override int GetItemViewType(int position)
        {
            // Exact, case-sensitive match against the key text.
            if (items[position] == "contas_a_pagar")
                return PAYABLE_BILLS_VIEW;
            else
                return HEADER_VIEW;
        }

        public override int ItemCount => items.Count;
    }

    /// <summary>
    /// Header row holder: it looks its views up once, and each button tap plays a fade and then
    /// calls the listener passed at construction.
    /// </summary>
    class ChainFinancesHeaderVh: RecyclerView.ViewHolder
    {
        public AndroidX.CardView.Widget.CardView card;
        public TextView balanceText;
        public Button depositBtn;
        public Button withdrawBtn;
        public Button unitsTransferBtn;
        public ChainFinancesHeaderVh(View itemView, Action depositBtnClickListener, Action withdrawBtnClickListener, Action unitsTransferBtnClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.itemCard);
            balanceText = ItemView.FindViewById<TextView>(Resource.Id.balanceText);
            depositBtn = ItemView.FindViewById<Button>(Resource.Id.depositBtn);
            withdrawBtn = ItemView.FindViewById<Button>(Resource.Id.withdrawBtn);
            unitsTransferBtn = ItemView.FindViewById<Button>(Resource.Id.unitsTransferBtn);

            depositBtn.Click += delegate
            {
                // Starts a fade from full opacity to 0.8 as tap feedback before the listener runs.
                depositBtn.StartAnimation(new AlphaAnimation(1.0F, 0.8F));
                depositBtnClickListener();
            };

            withdrawBtn.Click += delegate
            {
                withdrawBtn.StartAnimation(new AlphaAnimation(1.0F, 0.8F));
                withdrawBtnClickListener();
            };

            unitsTransferBtn.Click += delegate
            {
                unitsTransferBtn.StartAnimation(new AlphaAnimation(1.0F, 0.8F));
                unitsTransferBtnClickListener();
            };
        }
    }

    /// <summary>
    /// Holder for the payable-bills card; the nested list's adapter is assigned later, in
    /// OnBindViewHolder.
    /// </summary>
    class ChainFinancesPayableBillsVh : RecyclerView.ViewHolder
    {
        public AndroidX.CardView.Widget.CardView card;
        public ListView payableBillsList;

        public ChainFinancesPayableBillsVh(View itemView, Action cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.itemCard);
            payableBillsList = ItemView.FindViewById<ListView>(Resource.Id.payableBillsList);

            card.Click += delegate
            {
                card.StartAnimation(new AlphaAnimation(1.0F, 0.8F));
                // Also reached when a nested bill row is tapped, through the PerformClick in
                // OnBindViewHolder.
                cardClickListener.Invoke();
            };
        }
    }
};
