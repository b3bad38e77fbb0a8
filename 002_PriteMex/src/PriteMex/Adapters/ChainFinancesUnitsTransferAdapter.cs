/*
 * Backs a list view of units and their balances. Each row shows a unit's network abbreviation, a
 * colour strip, an amount and a checkbox. Checking or unchecking a box calls CheckboxChecked with
 * the new state and the row's ordem_rede. So the owner learns which network changed, not which
 * row.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using PriteMex.Models;
using static Android.Widget.AbsListView;
using static Android.Widget.CompoundButton;

namespace PriteMex.Adapters
{
    class ChainFinancesUnitsTransferAdapter : BaseAdapter<SaldoUnidade>
    {
        Context context;
        List<SaldoUnidade> items;
        public Action<bool, int> CheckboxChecked;

        /// <summary>
        /// The array is indexed by ordem_rede, so that value must be between 0 and 3.
        /// </summary>
        string[] chainColors = { "#e040fb", "#7c4dff", "#69f0ae", "#ffd740"};

        public ChainFinancesUnitsTransferAdapter(Context context, List<SaldoUnidade> items)
        {
            this.context = context;
            this.items = items;
        }

        public override SaldoUnidade this[int position] => items[position];

        public override int Count => items.Count;

        public override long GetItemId(int position)
        {
            // The position doubles as the id.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
                convertView = new View(context);
            LayoutInflater inflater = LayoutInflater.FromContext(context);

            var item = items[position];
            // Inflates a new row layout on every call, and that new view is the one returned.
            var view = inflater.Inflate(Resource.Layout.chain_finances_units_row, parent, false);       
            
            LinearLayout linearLayout12 = view.FindViewById<LinearLayout>(Resource.Id.chain_finances_linearLayout12);
            LinearLayout line_linearLayout = view.FindViewById<LinearLayout>(Resource.Id.chain_color_linearLayout);
            TextView chainText = view.FindViewById<TextView>(Resource.Id.chain_sigle_textView);
            TextView valueText = view.FindViewById<TextView>(Resource.Id.value_textView);
            AndroidX.AppCompat.Widget.AppCompatCheckBox chainCheckbox = view.FindViewById<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.chain_checkBox);

            chainText.Text = item.sigla_rede;
            line_linearLayout.SetBackgroundColor(Android.Graphics.Color.ParseColor(chainColors[item.ordem_rede]));
            // The amount is formatted by MaskHelper.ToMoney with 100000 as its second argument.
            valueText.Text = Helpers.MaskHelper.ToMoney(item.dinheiro, 100000);

            // CheckboxChecked must be set before any box changes state, or invoking it throws.
            chainCheckbox.CheckedChange += (s, e) => { CheckboxChecked(e.IsChecked, item.ordem_rede); };

            return view;
        }
    }
}
