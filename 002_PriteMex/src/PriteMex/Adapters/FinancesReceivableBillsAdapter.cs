/*
 * Shows one round's receivable bills as read-only rows of description and amount, and serves as
 * the page list in FinancesReceivableBillsPageAdapter. An empty list yields one placeholder row,
 * built from the no_financial_data_odd layout rather than the empty-state layout the payable
 * adapters use.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Views;
using PriteMex.Models;
using PriteMex.Helpers;

namespace PriteMex.Adapters
{
    class FinancesReceivableBillsAdapter : BaseAdapter<ContaAReceber>
    {
        Context context;
        List<ContaAReceber> items;

        public Action BtnClick;

        public FinancesReceivableBillsAdapter(Context context, List<ContaAReceber> items)
        {
            this.context = context;
            this.items = items;
        }

        public override ContaAReceber this[int position]
        {
            get { return items[position]; }
        }

        /// <summary>
        /// Reports one row for an empty list so GetView can show the placeholder at position 0.
        /// </summary>
        public override int Count
        {
            get {
                if (items.Count != 0)
                {
                    return items.Count;
                }

                return 1;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;
            // Whatever view is picked here is replaced by a freshly inflated one below;
            // convertView is not reused.
            if (convertView == null)
                view = new View(context);
            else
                view = convertView;

            LayoutInflater inflater = LayoutInflater.FromContext(context);

            if (items.Count == 0 && position == 0)
            {
                view = inflater.Inflate(Resource.Layout.no_financial_data_odd, parent, false);
            }
            else
            {
                ContaAReceber item = items[position];
                view = inflater.Inflate(Resource.Layout.finances_receivable_bills, parent, false);

                LinearLayout rowLayout = view.FindViewById<LinearLayout>(2131362684);
                TextView description = view.FindViewById<TextView>(2131361939);
                TextView value = view.FindViewById<TextView>(2131361938);

                description.Text = item.descricao;
                // Amounts pass through MaskHelper.ToMoney with the same 1000 argument and "$ "
                // prefix as the payable rows, so both lists format money alike.
                value.Text = MaskHelper.ToMoney(item.valor, 1000, false, "$ ");
            }

            return view;
        }
    }
}
