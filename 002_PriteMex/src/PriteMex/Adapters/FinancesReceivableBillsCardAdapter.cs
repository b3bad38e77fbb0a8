/*
 * Feeds the compact list inside the receivable-bills card of the finances screen, one row per
 * ContaAReceber summarising a due round with its total and bill count. A tap on any row calls
 * ItemClick, which FinancesAdapter turns into a click on the surrounding card. An empty list shows
 * no rows.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Views;
using AndroidX.CardView.Widget;
using PriteMex.Models;
using PriteMex.Helpers;

namespace PriteMex.Adapters
{
    class FinancesReceivableBillsCardAdapter : BaseAdapter<ContaAReceber>
    {
        Context context;
        List<ContaAReceber> items;

        public Action ItemClick;

        public FinancesReceivableBillsCardAdapter(Context context, List<ContaAReceber> items)
        {
            this.context = context;
            this.items = items;
        }

        public override ContaAReceber this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ContaAReceber item = items[position];

            if (convertView == null)
                new View(context);

            LayoutInflater inflater = LayoutInflater.FromContext(context);

            View view = inflater.Inflate(2131558555, parent, false);

            TextView rodada = view.FindViewById<TextView>(2131362612);
            TextView value = view.FindViewById<TextView>(2131362609);
            TextView billsCount= view.FindViewById<TextView>(2131362611);

            rodada.Text = "Round " + item.rodada_vencto.ToString();
            value.Text = MaskHelper.ToMoney(item.vr_contas, 1000, false, "$ ");
            // Uses the singular only for exactly one: a qtde_contas of 1 gives "1 bill", while 0
            // or 2 give "0 bills" or "2 bills".
            billsCount.Text = item.qtde_contas.ToString() + (item.qtde_contas == 1 ? " bill" : " bills");

            // A new handler goes on each freshly inflated row, so ItemClick must be assigned
            // before any row is tapped.
            view.Click += delegate
            {
                ItemClick();
            };

            return view;
        }
    }
}
