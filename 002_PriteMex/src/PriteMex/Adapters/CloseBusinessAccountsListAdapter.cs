/*
 * Feeds a list view with closing-account lines, one inflated row per entry, pairing each
 * description with a money-formatted value. The value is colored green or red from its type code
 * and sign, and entries typed "T" get larger bold text in both columns.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class CloseBusinessAccountsListAdapter : BaseAdapter<ContaParaFechar>
    {
        Context context;
        System.Collections.Generic.List<ContaParaFechar> items;

        public CloseBusinessAccountsListAdapter(Context context, System.Collections.Generic.List<ContaParaFechar> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        public override ContaParaFechar this[int position]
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
            if (convertView == null)
                convertView = new View(context);

            var inflater = LayoutInflater.FromContext(context);
            var item = items[position];
            // Each call inflates a new row and returns it, so the styling below always starts from
            // the layout's defaults.
            var view = inflater.Inflate(Resource.Layout.close_accounts_row, parent, false);
            var desc = view.FindViewById<TextView>(Resource.Id.closeAccountsCashFlowTitleRow);
            var value = view.FindViewById<TextView>(Resource.Id.closeAccountsCashFlowValueRow);

            desc.Text = item.descricao;
            // The amount is formatted by MaskHelper.ToMoney with a "$ " prefix.
            value.Text = MaskHelper.ToMoney(item.valor, 1000d, false, "$ ");

            // Type "C" is green whatever its sign; any other type is green only when strictly
            // positive. For example, type "D" with valor 0 is red.
            if (item.tipo == "C" || item.valor > 0)
                value.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.green)));
            else
                value.SetTextColor(Color.Red);

            // Both branches set size and typeface on both views, so every row ends with one
            // explicit style: 20dip bold for "T", 17dip normal otherwise.
            if (item.tipo == "T")
            {
                desc.SetTextSize(ComplexUnitType.Dip, 20);
                desc.SetTypeface(null, TypefaceStyle.Bold);
                value.SetTextSize(ComplexUnitType.Dip, 20);
                value.SetTypeface(null, TypefaceStyle.Bold);
            }
            else
            {
                desc.SetTextSize(ComplexUnitType.Dip, 17);
                desc.SetTypeface(null, TypefaceStyle.Normal);
                value.SetTextSize(ComplexUnitType.Dip, 17);
                value.SetTypeface(null, TypefaceStyle.Normal);
            }

            return view;
        }
    }
}
