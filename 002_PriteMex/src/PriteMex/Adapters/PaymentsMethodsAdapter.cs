/*
 * Lists payment method options in a RecyclerView with three kinds of row. The first row is always
 * a fixed cash card. Rows whose TipoPagto has no forma_pagto show only the product type. All other
 * rows show bank, instalment, interest and fee details. Clicks on the empty and detailed cards
 * report (view type, adapter position) through OnCardClick, so the caller can tell which kind of
 * card was tapped. The cash card has no click handler.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class PaymentsMethodsAdapter : RecyclerView.Adapter
    {
        public static readonly int CASH_PAYMENT_ROW = 1;
        public static readonly int PAYMENT_ROW = 2;
        public static readonly int EMPTY_PAYMENT_ROW = 3;

        /// <summary>
        /// This is read when a holder is created, so it must be set before the list builds its
        /// rows.
        /// </summary>
        public Action<int, int> OnCardClick;

        protected LayoutInflater inflater;
        private Context context;
        private List<TipoPagto> items;

        public PaymentsMethodsAdapter(
            Context context,
            List<TipoPagto> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The cash row's holder matches neither case, so position 0 binds nothing from items.
            switch (holder)
            {
                case PaymentsMethodsVh vh:
                    var item = items[position];
                    vh.methodText.Text = item.dtipo_produto;
                    vh.bankNameText.Text = item.forma_pagto.dbanco;
                    // For example, qtde_parcelas_atual 6 gives "In installments up to 6 rounds",
                    // and 1 or less gives "Cash payment".
                    vh.installmentsText.Text = item.forma_pagto.qtde_parcelas_atual > 1 ? $"In installments up to {item.forma_pagto.qtde_parcelas_atual.ToString()} rounds" : "Cash payment";
                    // Rates print with two decimals, for example 1.5 gives "1.50% per round". Zero
                    // or less shows "Interest-free", and the fee line below follows the same rule
                    // with "No fee".
                    vh.interestText.Text = item.forma_pagto.perc_juros_parcela > 0 ? $"{item.forma_pagto.perc_juros_parcela.ToString("N2")}% per round" : "Interest-free";
                    vh.bankFeeText.Text = item.forma_pagto.perc_taxa_parcela > 0 ? $"{item.forma_pagto.perc_taxa_parcela.ToString("N2")}% per round" : "No fee";
                    break;
                case PaymentsMethodsEmptyVh vh:
                    var emptyItem = items[position];
                    vh.methodText.Text = emptyItem.dtipo_produto;
                    break;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == CASH_PAYMENT_ROW)
            {
                // The viewType is passed down so that clickable holders report their kind along
                // with the position.
                return new PaymentsMethodsCashVh(inflater.Inflate(Resource.Layout.cell_payments_methods_cash, parent, false), viewType);
            } else if (viewType == EMPTY_PAYMENT_ROW)
            {
                return new PaymentsMethodsEmptyVh(inflater.Inflate(Resource.Layout.cell_payments_methods_empty, parent, false), viewType, OnCardClick);
            } else
            {
                // Any type other than cash or empty uses the detailed layout and holder.
                return new PaymentsMethodsVh(inflater.Inflate(Resource.Layout.cell_payments_methods_item, parent, false), viewType, OnCardClick);
            }
        }

        public override int GetItemViewType(int position)
        {
            // Position 0 is treated as cash whatever its item holds, so items[0] is never checked
            // for forma_pagto. Every later row is classified by whether forma_pagto is null.
            if (position == 0)
            {
                return CASH_PAYMENT_ROW;
            } else if(items[position].forma_pagto == null)
            {
                return EMPTY_PAYMENT_ROW;
            }
            return PAYMENT_ROW;
        }

        public override int ItemCount
        {
            get
            {
                return items.Count;
            }
        }
    }

    /// <summary>
    /// This holder keeps only the card and attaches no click handler.
    /// </summary>
    class PaymentsMethodsCashVh : RecyclerView.ViewHolder
    {
        public CardView card;

        public PaymentsMethodsCashVh(View itemView, int viewType) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
        }
    }

    /// <summary>
    /// This holder is for methods without forma_pagto and shows only the method name.
    /// </summary>
    class PaymentsMethodsEmptyVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView methodText;

        public PaymentsMethodsEmptyVh(View itemView, int viewType, Action<int, int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            methodText = ItemView.FindViewById<TextView>(Resource.Id.methodText);

            card.Click += (s, e) =>
            {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                // Position is the holder's adapter position at click time. Together with viewType,
                // an empty card in the third row reports (3, 2).
                cardClickListener(viewType, Position);
            };
        }
    }

    class PaymentsMethodsVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView methodText;
        public TextView bankNameText;   
        public TextView installmentsText;   
        public TextView interestText;   
        public TextView bankFeeText;   

        public PaymentsMethodsVh(View itemView, int viewType, Action<int, int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            methodText = ItemView.FindViewById<TextView>(Resource.Id.methodText);
            bankNameText = ItemView.FindViewById<TextView>(Resource.Id.bankNameText);
            installmentsText = ItemView.FindViewById<TextView>(Resource.Id.installmentsText);
            interestText = ItemView.FindViewById<TextView>(Resource.Id.interestText);
            bankFeeText = ItemView.FindViewById<TextView>(Resource.Id.bankFeeText);

            card.Click += (s, e) =>
            {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(viewType, Position);
            };
        }
    }
}
