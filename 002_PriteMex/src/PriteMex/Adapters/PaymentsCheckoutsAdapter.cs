/*
 * Lists a store's checkouts in a RecyclerView, one card per Caixa. Every position uses the same
 * row type, and binding writes the checkout number, operator, status and hourly capacity. The
 * items list is kept by reference and read on each bind, so changes must be followed by a notify
 * call. OnCardClick is declared, but no holder receives it.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Core.Content;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class PaymentsCheckoutsAdapter : RecyclerView.Adapter
    {
        protected LayoutInflater inflater;
        /// <summary>
        /// GetItemViewType always returns this value, so OnCreateViewHolder never branches.
        /// </summary>
        public static readonly int CHECKOUT_ROW = 1;

        Context context;
        List<Caixa> items;

        public PaymentsCheckoutsAdapter(Context context, List<Caixa> items)
        {
            this.context = context;
            this.items = items;

            inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Guards the cast even though only PaymentsCheckoutVh holders are ever created here.
            if (holder is PaymentsCheckoutVh)
            {
                var vh = holder as PaymentsCheckoutVh;
                Caixa rowData = items[position];

                // A checkout numbered 3 shows as "Checkout #3".
                vh.checkoutNameText.Text = "Checkout #" + rowData.num_caixa.ToString();
                // A null operator name shows "None"; an empty string is shown as it is.
                vh.cashierText.Text = rowData.doperador == null ? "None" : rowData.doperador;
                vh.statusText.Text = rowData.dstatus;
                // The color is set on every bind, so recycled rows don't keep the previous
                // checkout's color.
                vh.statusText.SetTextColor(rowData.is_operating ? Color.Blue : Color.Red);
                vh.capacityText.Text = rowData.capacidade.ToString() + " payments/hour";
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new PaymentsCheckoutVh(inflater.Inflate(Resource.Layout.checkout_list_row, parent, false));
        }

        public override int GetItemViewType(int position)
        {
            return CHECKOUT_ROW;
        }

        public override int ItemCount { get { return items.Count; } }
        public Action<int, int> OnCardClick;

    }

    /// <summary>
    /// Finds the row's views once at construction.
    /// </summary>
    class PaymentsCheckoutVh : RecyclerView.ViewHolder
    {
        public PaymentsCheckoutVh(View itemView) : base(itemView)
        {
            card = base.ItemView.FindViewById<CardView>(Resource.Id.card);
            checkoutNameText = base.ItemView.FindViewById<TextView>(Resource.Id.checkout_name_text);
            cashierText = base.ItemView.FindViewById<TextView>(Resource.Id.cashier_text);
            statusText = base.ItemView.FindViewById<TextView>(Resource.Id.status_text);
            capacityText = base.ItemView.FindViewById<TextView>(Resource.Id.capacity_text);
        }

        public CardView card;
        public TextView checkoutNameText;
        public TextView cashierText;
        public TextView statusText;
        public TextView capacityText;
    }
}
