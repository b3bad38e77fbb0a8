/*
 * Feeds the compact list inside the payable-bills card of the finances screen, one row per
 * ContaAPagar showing its due round, total amount and bill count. A tap on any row calls
 * ItemClick, which FinancesAdapter wires to a click on the enclosing card. Unlike the full bills
 * adapter it has no placeholder row, so an empty list shows nothing.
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
    class FinancesPayableBillsCardAdapter : BaseAdapter<ContaAPagar>
    {
        Context context;
        List<ContaAPagar> items;

        public Action ItemClick;

        public FinancesPayableBillsCardAdapter(Context context, List<ContaAPagar> items)
        {
            this.context = context;
            this.items = items;
        }

        public override ContaAPagar this[int position]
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
            ContaAPagar item = items[position];

            if (convertView == null)
                new View(context);

            LayoutInflater inflater = LayoutInflater.FromContext(context);

            View view = inflater.Inflate(2131558550, parent, false);

            TextView rodada = view.FindViewById<TextView>(2131362525);
            TextView value = view.FindViewById<TextView>(2131362522);
            TextView billsCount= view.FindViewById<TextView>(2131362524);

            // Reads the grouped fields rodada_vencto, vr_contas and qtde_contas rather than a
            // single bill's value. A qtde_contas of 1 shows "1 bill" and 3 shows "3 bills".
            rodada.Text = "Round " + item.rodada_vencto.ToString();
            value.Text = MaskHelper.ToMoney(item.vr_contas, 1000, false, "$ ");
            billsCount.Text = item.qtde_contas.ToString() + (item.qtde_contas == 1 ? " bill" : " bills");

            view.Click += delegate
            {
                ItemClick();
            };

            return view;
        }
    }
}
