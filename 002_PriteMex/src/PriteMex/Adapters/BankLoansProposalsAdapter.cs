/*
 * Shows loan proposals as cards. Each card binds a PropostaEmprestimo's number, requester,
 * installment count, rate, and its credit, fee, contract and installment amounts, plus its
 * guarantee flag. Rows map one-to-one to the list, which UpdateItems replaces. A tap reports the
 * row's position through OnCardClick. OnCardClick is captured in OnCreateViewHolder, so it must be
 * set before holders are created.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using AndroidX.CardView.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Android.App;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;

using PriteMex.Models;

namespace PriteMex.Adapters
{
    class BankLoansProposalsAdapter : RecyclerView.Adapter
    {
        public Action<int> OnCardClick;
        protected LayoutInflater inflater;
        Context context;
        List<PropostaEmprestimo> items;

        
        public BankLoansProposalsAdapter(Context context, List<PropostaEmprestimo> items)
        {
            this.context = context;
            this.items = items;

            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Swaps the backing list without telling the RecyclerView, so the caller has to trigger
        /// the refresh.
        /// </summary>
        public void UpdateItems(List<PropostaEmprestimo> items)
        {
            this.items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is BankLoansProposalVh)
            {
                var vh = holder as BankLoansProposalVh;
                var item = this.items[position];
                
                // Pads the id with leading zeros to five digits, so 42 becomes "Proposal #00042".
                // Ids with five or more digits are shown as they are.
                vh.proposalNameText.Text = "Proposal #" + item.id_proposta.ToString().PadLeft(5, '0');
                
                vh.requesterNameText.Text = item.solicitante.nome_fantasia;
                // "round" is used only for exactly one installment. Every other count, 0 included,
                // gets "rounds".
                vh.termText.Text = item.qtde_parcelas.ToString() + (item.qtde_parcelas == 1 ? " round" : " rounds");
                vh.feePercentText.Text = item.perc_taxa_parcela.ToString("N2") + "%";
                vh.creditValueText.Text = Helpers.MaskHelper.ToMoney(item.vr_credito, 10000);
                vh.feeValueText.Text = Helpers.MaskHelper.ToMoney(item.vr_total_taxa, 10000);
                vh.contractValueText.Text = Helpers.MaskHelper.ToMoney(item.vr_total_contrato, 10000);
                vh.installmentText.Text = Helpers.MaskHelper.ToMoney(item.vr_parcela, 10000);
                vh.receivablesGuaranteeText.Text = item.garantia_recebiveis == 1 ? "Yes" : "No";

                // The colour follows the same test as the text: blue for 1, which shows "Yes", and
                // red for anything else.
                vh.receivablesGuaranteeText.SetTextColor(item.garantia_recebiveis == 1 ? Color.Blue : Color.Red);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = inflater.Inflate(Resource.Layout.bank_loans_proposals_row_opponent, parent, false);
            return new BankLoansProposalVh(itemView, OnCardClick);
        }

        public override int GetItemViewType(int position)
        {
            // All rows share one layout, so the type is a constant.
            return 1;
        }

        public override int ItemCount => items.Count;
    }

    /// <summary>
    /// Keeps the lookup for every bound field, so binding a recycled row does not search the view
    /// tree again.
    /// </summary>
    class BankLoansProposalVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView proposalNameText,
            requesterNameText,
            termText,
            feePercentText,
            creditValueText,
            feeValueText,
            contractValueText,
            installmentText,
            receivablesGuaranteeText;

        public BankLoansProposalVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = this.ItemView.FindViewById<CardView>(Resource.Id.card_view);
            proposalNameText = this.ItemView.FindViewById<TextView>(Resource.Id.proposal_title_textView);
            requesterNameText = this.ItemView.FindViewById<TextView>(Resource.Id.requester_name_textView);
            termText = this.ItemView.FindViewById<TextView>(Resource.Id.term_textView);
            feePercentText = this.ItemView.FindViewById<TextView>(Resource.Id.fee_perc_textView);
            creditValueText = this.ItemView.FindViewById<TextView>(Resource.Id.credit_value_textView);
            feeValueText = this.ItemView.FindViewById<TextView>(Resource.Id.fee_value_textView);
            contractValueText = this.ItemView.FindViewById<TextView>(Resource.Id.contract_value_textView);
            installmentText = this.ItemView.FindViewById<TextView>(Resource.Id.installment_value_textView);
            receivablesGuaranteeText = this.ItemView.FindViewById<TextView>(Resource.Id.receivable_guarantee_textView);

            card.Click += (e, i) =>
            {
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, (float)0.8));
                // The position is read at tap time. It indexes items directly, because no header
                // comes before the rows.
                cardClickListener(this.Position);
            };
        }
    }
}
