/*
 * Drives the finances screen's RecyclerView, where each string in items picks one of three row
 * kinds: a balance header, a card of payable bills or a card of receivable bills. GetItemViewType
 * maps the string to a view-type constant. OnCreateViewHolder inflates the matching layout and
 * hands the new holder the click actions set on this adapter. OnBindViewHolder then fills the
 * holder from the balance and bill lists given to the constructor. The On...Click actions are read
 * only when a holder is created, so they must be assigned before the RecyclerView first asks for
 * views.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class FinancesAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View-type codes returned by GetItemViewType and tested in OnCreateViewHolder; any item
        /// string that is neither bills key falls back to HEADER_VIEW.
        /// </summary>
        public static readonly int HEADER_VIEW = 1;
        public static readonly int PAYABLE_BILLS_VIEW = 2;
        public static readonly int RECEIVABLE_BILLS_VIEW = 3;

        protected LayoutInflater inflater;

        /// <summary>
        /// Copied into each view holder when it is created, so reassigning one later does not reach
        /// holders that already exist.
        /// </summary>
        public Action OnDepositBtnClick;
        public Action OnWithdrawBtnClick;
        public Action OnScheduledWithdrawBtnClick;
        public Action OnPayableBillsCardClick;
        public Action OnReceivableBillsCardClick;

        Context context;
        /// <summary>
        /// One key per row; their order sets the row order, and the last key's row gets the larger
        /// bottom margin.
        /// </summary>
        List<string> items;
        double dinheiro;
        List<ContaAPagar> contas_a_pagar;
        List<ContaAReceber> contas_a_receber;

        public FinancesAdapter(Context context, List<string> items, double dinheiro, List<ContaAPagar> contas_a_pagar, List<ContaAReceber> contas_a_receber)
        {
            this.context = context;
            this.items = items;
            this.dinheiro = dinheiro;
            this.contas_a_pagar = contas_a_pagar;
            this.contas_a_receber = contas_a_receber;

            this.inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Branches on the holder's type, not on the item string. A new inner list adapter is built
        /// on every bind, so a rebind shows whatever the shared bill lists hold at that moment.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            string item = items[position];

            CardView card = null;

            if (holder is FinancesHeaderVh)
            {
                FinancesHeaderVh fholder = holder as FinancesHeaderVh;

                fholder.balanceText.Text = MaskHelper.ToMoney(dinheiro, 9999999, false, "$ ");

                card = fholder.card;
            }
            else if (holder is FinancesPayableBillsVh)
            {
                FinancesPayableBillsVh fholder = holder as FinancesPayableBillsVh;

                FinancesPayableBillsCardAdapter adapter = new FinancesPayableBillsCardAdapter(context, contas_a_pagar);
                fholder.payableBillsList.Adapter = adapter;

                // A tap on a row of the inner list is turned into a click on the surrounding card,
                // so both paths end in the same card callback.
                adapter.ItemClick += () =>
                {
                    fholder.card.PerformClick();
                };

                // Run after the adapter is assigned, so the list's height is set from the new
                // rows.
                ListHelper.SetDynamicHeight(fholder.payableBillsList);

                card = fholder.card;
            }
            else if (holder is FinancesReceivableBillsVh)
            {
                FinancesReceivableBillsVh fholder = holder as FinancesReceivableBillsVh;

                FinancesReceivableBillsCardAdapter adapter = new FinancesReceivableBillsCardAdapter(context, contas_a_receber);
                fholder.receivableBillsList.Adapter = adapter;

                adapter.ItemClick += () =>
                {
                    fholder.card.PerformClick();
                };

                ListHelper.SetDynamicHeight(fholder.receivableBillsList);

                card = fholder.card;
            }

            // The cast requires the card's layout params to be LinearLayout.LayoutParams. The last
            // row gets a bottom margin of 250 and every other row gets 39; with three items,
            // position 2 gets 250 and positions 0 and 1 get 39.
            if (card != null)
            {
                LinearLayout.LayoutParams newLayout = (LinearLayout.LayoutParams)card.LayoutParameters;
                newLayout.BottomMargin = position == items.Count - 1 ? 250 : 39;
                card.LayoutParameters = newLayout;
            }
        }

        /// <summary>
        /// Any view type other than the two bill types falls through to the header layout, so
        /// HEADER_VIEW needs no branch of its own.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == PAYABLE_BILLS_VIEW)
            {
                View view = inflater.Inflate(2131558549, parent, false);
                FinancesPayableBillsVh vh = new FinancesPayableBillsVh(view, OnPayableBillsCardClick);

                return vh;
            }
            else if (viewType == RECEIVABLE_BILLS_VIEW)
            {
                View view = inflater.Inflate(2131558554, parent, false);
                FinancesReceivableBillsVh vh = new FinancesReceivableBillsVh(view, OnReceivableBillsCardClick);

                return vh;
            }

            View header = inflater.Inflate(Resource.Layout.finances_header, parent, false);
            FinancesHeaderVh fvh = new FinancesHeaderVh(header, OnDepositBtnClick, OnWithdrawBtnClick, OnScheduledWithdrawBtnClick);

            return fvh;
        }

        /// <summary>
        /// For items ["header", "contas_a_pagar", "contas_a_receber"] this returns 1, 2 and 3; any
        /// other string yields HEADER_VIEW.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            string item = items[position];

            if (item == "contas_a_pagar")
            {
                return PAYABLE_BILLS_VIEW;
            }else if (item == "contas_a_receber")
            {
                return RECEIVABLE_BILLS_VIEW;
            }

            return HEADER_VIEW;
        }

        public override int ItemCount
        {
            get
            {
                return items.Count;
            }
        }
    }
}
