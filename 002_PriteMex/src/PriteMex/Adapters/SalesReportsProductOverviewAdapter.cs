/*
 * Supplies product totals to a list-style view. Each position becomes a day_box cell with the
 * product name in its "day" text and the quantity in its "txt_value" text. Item ids are simply the
 * positions.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PriteMex.Models;
using System.Collections.Generic;
using Java.Lang;

namespace PriteMex.Adapters
{
    class SalesReportsProductOverviewAdapter : BaseAdapter<ResumoProduto>
    {
        Context context;
        List<ResumoProduto> items;

        public SalesReportsProductOverviewAdapter(Context context, List<ResumoProduto> items)
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// The indexer and Count read directly from the list given to the constructor.
        /// </summary>
        public override ResumoProduto this[int position] { get { return items[position]; } }

        public override int Count { get { return items.Count; } }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
                view = new View(context);

            var inflater = LayoutInflater.FromContext(context);
            ResumoProduto resumoProduto = items[position];

            // A fresh day_box cell is inflated from the parent's context on every call, and that
            // cell is what GetView returns.
            var view1 = inflater.Inflate(Resource.Layout.day_box, parent, false);
            var layout1 = view1.FindViewById<LinearLayout>(Resource.Id.layout_green);
            var productNameText = view1.FindViewById<TextView>(Resource.Id.day);
            var quantityText = view1.FindViewById<TextView>(Resource.Id.txt_value);

            productNameText.Text = resumoProduto.dproduto;
            quantityText.Text = resumoProduto.quantidade.ToString();

            return view1;
        }
    }
}
