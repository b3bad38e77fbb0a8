/*
 * Shows one card per round summary from a list of ContratoEmprestimoRodada. OnBindViewHolder fills
 * each card with the round label, the contract count, requested credit and expected profit
 * formatted through MaskHelper.ToMoney, and the paid, pending and overdue percentages. Each view
 * holder wires its card's Click to a short fade and then calls a callback with the holder's
 * position. The adapter supplies that callback as a lambda that forwards to OnCardClick. The items
 * list drives both ItemCount and binding.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class BankLoansContractsByRoundAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Receives the clicked row's position, which indexes straight into items because the list
        /// has no header row. If it is left null, the null-conditional call in OnCreateViewHolder
        /// means a tap only plays the fade.
        /// </summary>
        public Action<int> OnCardClick;

        protected LayoutInflater inflater;

        private List<ContratoEmprestimoRodada> items;

        public BankLoansContractsByRoundAdapter(Context context, List<ContratoEmprestimoRodada> items)
        {
            this.items = items;
            inflater = LayoutInflater.From(context);
        }

        /// <summary>
        /// Only swaps the list reference and raises no change notification here. Rows show the new
        /// list once the RecyclerView is told to rebind.
        /// </summary>
        public void UpdateItems(List<ContratoEmprestimoRodada> items)
        {
            this.items = items;
        }

        #region "ADAPTER/VIEW HOLDER VIRTUAL METHODS"

        public override int ItemCount => items.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is BankLoansContractsByRoundVh)
            {
                var vh = holder as BankLoansContractsByRoundVh;

                var item = items[position];

                // Round label built from rodada, e.g. 3 gives "Round 3".
                vh.roundText.Text = "Round " + item.rodada.ToString();
                vh.contractsCountText.Text = item.qtde_contratos.ToString();

                vh.requestedCreditText.Text = MaskHelper.ToMoney(item.vr_credito_solicitado, 10000, false, "$ ");
                vh.expectedProfitText.Text = MaskHelper.ToMoney(item.vr_lucro_esperado, 10000, false, "$ ");

                // N2 formats with two decimals and the current culture's separators, e.g. 12.5
                // becomes "12.50%".
                vh.paidPercentText.Text = item.perc_pago.ToString("N2") + "%";
                vh.pendingPercentText.Text = item.perc_pendente.ToString("N2") + "%";
                vh.overduePercentText.Text = item.perc_inadimplente.ToString("N2") + "%";
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // O listener e lido no clique: a Activity o define depois do SetAdapter
            return new BankLoansContractsByRoundVh(inflater.Inflate(Resource.Layout.activity_bank_loans_contracts_by_rounds_row, parent, false), pos => OnCardClick?.Invoke(pos));
        }

        /// <summary>
        /// Every position reports the same view type, so OnCreateViewHolder ignores viewType and
        /// any holder can be recycled for any row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            // Usado para uma lista FLAT (uma única lista, sem header/footer)
            return 1;
        }

        #endregion
    }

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

        /// <summary>
        /// Caches the row's views once at creation so binding only assigns text. The click handler
        /// plays a fade from 1 to 0.8 alpha, then passes the holder's current position to the
        /// listener.
        /// </summary>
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
