/*
 * Lists loan credit lines as cards, one for each LinhaCreditoEmprestimo in the list. Each card
 * shows the name, the rate per installment, the installment range, the credit range and whether a
 * receivables guarantee is required. UpdateItems can swap the list. A tap reports the card's
 * position, which is also the list index because no header rows come before the cards.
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

using PriteMex.Models;

namespace PriteMex.Adapters
{
    class BankLoansCreditLinesAdapter : RecyclerView.Adapter
    {
        public Action<int> OnCardClick;
        protected LayoutInflater inflater;
        Context context;
        List<LinhaCreditoEmprestimo> items;

        
        public BankLoansCreditLinesAdapter(Context context, List<LinhaCreditoEmprestimo> items)
        {
            this.context = context;
            this.items = items;

            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Replaces only the reference and does not tell the RecyclerView. The caller must raise a
        /// Notify call before the new rows appear, although ItemCount reads the new list at once.
        /// </summary>
        public void UpdateItems(List<LinhaCreditoEmprestimo> items)
        {
            this.items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is BankLoansCreditLinesVh)
            {
                var vh = holder as BankLoansCreditLinesVh;
                var item = this.items[position];

                vh.lineNameText.Text = item.dproduto;
                // "N2" gives two decimals with the current culture's separators, so 1.5 becomes
                // "1.50%".
                vh.feePercentText.Text = item.perc_taxa_parcela.ToString("N2") + "%";
                vh.termText.Text = item.min_qtde_parcelas.ToString() + " to " +  item.max_qtde_parcelas.ToString() + " rounds";
                vh.creditValueText.Text = Helpers.MaskHelper.ToMoney(item.min_vr_credito, 10000) + " to " +  Helpers.MaskHelper.ToMoney(item.max_vr_credito, 10000);
                // Only the value 1 means a guarantee is required. Any other value shows "No".
                vh.requireGuaranteeText.Text = item.garantia_recebiveis == 1 ? "Yes" : "No";
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = inflater.Inflate(Resource.Layout.bank_loans_credit_lines_card_view, parent, false);
            return new BankLoansCreditLinesVh(itemView, OnCardClick);
        }

        public override int GetItemViewType(int position)
        {
            // Every row uses the same layout, so one constant type is enough.
            return 1;
        }

        public override int ItemCount => items.Count;
    }

    class BankLoansCreditLinesVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView lineNameText,
            feePercentText,
            termText,
            creditValueText,
            requireGuaranteeText;

        public BankLoansCreditLinesVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = this.ItemView.FindViewById<CardView>(Resource.Id.card_view);
            lineNameText = this.ItemView.FindViewById<TextView>(Resource.Id.creditLine_name_textView);
            termText = this.ItemView.FindViewById<TextView>(Resource.Id.term_textView);
            feePercentText = this.ItemView.FindViewById<TextView>(Resource.Id.fee_perc_textView);
            creditValueText = this.ItemView.FindViewById<TextView>(Resource.Id.credit_value_textView);
            requireGuaranteeText = this.ItemView.FindViewById<TextView>(Resource.Id.requireGuarantee_textView);

            card.Click += (e, i) =>
            {
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, (float)0.8));
                // The position is read when the card is tapped. It indexes items directly, because
                // rows map one-to-one to the list.
                cardClickListener(this.Position);
            };
        }
    }
}
