/*
 * Lists loan-proposal totals per round. Each card shows the round label, the proposal count, and
 * requested credit and estimated profit formatted through MaskHelper.ToMoney. One row layout is
 * inflated for every position, and each view holder receives the OnCardClick delegate. On a tap,
 * the holder fades its card and calls that delegate with its position, which indexes items
 * directly.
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
    class BankLoansProposalsByRoundAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Must be assigned before rows are first created. OnCreateViewHolder passes its current
        /// value into each holder, and the holder calls it directly, so a later assignment does not
        /// reach holders already built.
        /// </summary>
        public Action<int> OnCardClick;

        protected LayoutInflater inflater;

        private Context context;
        private List<PropostaEmprestimoRodada> items;

        public BankLoansProposalsByRoundAdapter(Context context, List<PropostaEmprestimoRodada> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.From(context);
        }

        /// <summary>
        /// Replaces the list reference only. The RecyclerView shows the new data after it is told
        /// to rebind.
        /// </summary>
        public void UpdateItems(List<PropostaEmprestimoRodada> items)
        {
            this.items = items;
        }

        #region "ADAPTER/VIEW HOLDER VIRTUAL METHODS"

        public override int ItemCount => items.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is BankLoansProposalsByRoundVh)
            {
                var vh = holder as BankLoansProposalsByRoundVh;

                var item = items[position];

                // Round label from rodada, e.g. 2 gives "Round 2".
                vh.roundText.Text = "Round " + item.rodada.ToString();
                vh.proposalsCountText.Text = item.qtde_propostas.ToString();
                vh.requestedCreditText.Text = MaskHelper.ToMoney(item.vr_credito_solicitado, 10000, false, "$ ");

                vh.estimatedProfitText.Text = MaskHelper.ToMoney(item.vr_lucro_estimado, 10000, false, "$ ");
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new BankLoansProposalsByRoundVh(inflater.Inflate(Resource.Layout.view_bank_loans_proposals_by_round_row, parent, false), OnCardClick);
        }

        /// <summary>
        /// Returns one view type for every position, so the viewType passed to OnCreateViewHolder
        /// is always 1.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            // Usado para uma lista FLAT (uma única lista, sem header/footer)
            return 1;
        }

        #endregion
    }

    class BankLoansProposalsByRoundVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView roundText;
        public TextView proposalsCountText;
        public TextView requestedCreditText;
        public TextView estimatedProfitText;

        /// <summary>
        /// Looks up the card and the four text views once per holder. The Click handler fades the
        /// card from full to 0.8 alpha before reporting Position.
        /// </summary>
        public BankLoansProposalsByRoundVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);

            roundText = ItemView.FindViewById<TextView>(Resource.Id.roundText);
            proposalsCountText = ItemView.FindViewById<TextView>(Resource.Id.proposalsCountText);
            requestedCreditText = ItemView.FindViewById<TextView>(Resource.Id.requestedCreditText);
            estimatedProfitText = ItemView.FindViewById<TextView>(Resource.Id.estimatedProfitText);

            card.Click += (e, i) =>
            {
                // Animação de clique no botão
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                cardClickListener(Position);
            };
        }
    }
}
