/*
 * Lists payable bills with a checkbox each, for choosing which bill types apply on one page. A box
 * starts checked when no selection list is given, or when the selection holds the pair
 * (pageSelected, the bill's id_tipo_conta). Toggling a box reports the new state and that id
 * through CheckboxChecked. An empty list still shows one placeholder row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;
using Android.Views;
using PriteMex.Models;
using PriteMex.Helpers;

namespace PriteMex.Adapters
{
    class FinancesPayableAssistantAdapter : BaseAdapter<ContaAPagar>
    {
        Context context;
        int pageSelected;
        List<ContaAPagar> items;
        /// <summary>
        /// Selected bills as (page, id_tipo_conta) pairs; when null, every box starts checked.
        /// </summary>
        List<KeyValuePair<int, int>> contasSelecionadas;

        public Action<bool, int> CheckboxChecked;

        public FinancesPayableAssistantAdapter(Context context, int pageSelected, List<ContaAPagar> items, List<KeyValuePair<int, int>> contasSelecionadas)
        {
            this.context = context;
            this.pageSelected = pageSelected;
            this.items = items;
            this.contasSelecionadas = contasSelecionadas;
        }

        public override ContaAPagar this[int position]
        {
            get { return items[position]; }
        }

        /// <summary>
        /// Never returns less than 1, so GetView can show the placeholder at position 0 when there
        /// are no bills.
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
            ContaAPagar item;
            View view;

            // The recycled view is never kept: every call replaces it with a freshly inflated
            // layout below.
            if (convertView == null)
                view = new View(context);
            else
                view = convertView;

            LayoutInflater inflater = LayoutInflater.FromContext(context);

            if (items.Count == 0 && position == 0)
            {
                view = inflater.Inflate(Resource.Layout.no_financial_data, parent, false);
            }
            else
            {
                item = items[position];
                view = inflater.Inflate(Resource.Layout.finances_payable_assistant, parent, false);

                LinearLayout rowLayout = view.FindViewById<LinearLayout>(2131362684);
                TextView description = view.FindViewById<TextView>(2131361939);
                TextView value = view.FindViewById<TextView>(2131361938);
                AndroidX.AppCompat.Widget.AppCompatCheckBox checkbox = view.FindViewById<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.financePayableAssistantCheckbox);

                description.Text = item.descricao;
                value.Text = MaskHelper.ToMoney(item.valor, 1000, false, "$ ");

                checkbox.CheckedChange += (s, e) =>
                {
                };

                // Checked is set before the reporting handler is attached, so restoring the saved
                // state does not fire CheckboxChecked. For example, with pageSelected 2, a bill
                // with id_tipo_conta 5 starts checked only if the selection contains the pair (2,
                // 5).
                checkbox.Checked = contasSelecionadas == null || contasSelecionadas.Any(x => new KeyValuePair<int, int>(pageSelected, item.id_tipo_conta).Equals(x));

                checkbox.CheckedChange += (s, e) =>
                {
                    CheckboxChecked.Invoke(e.IsChecked, item.id_tipo_conta);
                };
            }

            return view;
        }
    }
}
