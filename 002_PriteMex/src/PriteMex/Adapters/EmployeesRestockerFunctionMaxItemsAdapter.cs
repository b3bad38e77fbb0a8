/*
 * Lists product offers for setting a restocker's maximum display quantity. The editable field
 * starts from max_mostruario, and each row also shows the product's name, cost, quality and, when
 * nome_foto is set, its photo. GetView inflates a new item_row_restocker_maxitens row on every
 * call, binds it through EmployeesRestockerFunctionMaxItemsVh and reports every edit through
 * OnItemChanged as the row position and the raw text. The subscriber decides how that text is
 * parsed and stored.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using PriteMex.Helpers;
using PriteMex.Models;
using System;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    internal class EmployeesRestockerFunctionMaxItemsAdapter : BaseAdapter<OfertaProduto>
    {
        /// <summary>
        /// Called with (position, text) on every text change and invoked directly, so it must be
        /// assigned before the list is shown.
        /// </summary>
        public Action<int, string> OnItemChanged;

        Context context;
        List<OfertaProduto> items;

        public EmployeesRestockerFunctionMaxItemsAdapter(Context context, List<OfertaProduto> items)
        {
            this.context = context;
            this.items = items;
        }

        public override OfertaProduto this[int position] => items[position];

        public override int Count => items.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];
            View view = convertView;
            if (view == null)
                view = new View(context);

            // A new row is inflated every time and convertView is not reused, so no earlier
            // TextChanged handler carries over onto the field.
            var row = LayoutInflater.FromContext(context).Inflate(Resource.Layout.item_row_restocker_maxitens, parent, false);

            var vh = new EmployeesRestockerFunctionMaxItemsVh(row);

            vh.productNameText.Text = item.dproduto;
            vh.costText.Text = MaskHelper.ToMoney(item.valor, 1000, showCents: false, "$ ");
            // N1 gives one decimal place, e.g. 3 shows as "3.0" with the current culture's
            // separator.
            vh.ratingText.Text = item.qualidade.ToString("N1");

            // Setting the starting value before the handler is attached keeps this assignment from
            // reaching OnItemChanged.
            vh.maxQtyEdt.Text = item.max_mostruario.ToString();

            vh.maxQtyEdt.TextChanged += (s, e) => OnItemChanged(position, e.Text.ToString());



            if (item.nome_foto != null)
            {
                Glide.With(context).Load("https://game-uploads.example/products/" + item.nome_foto).Into(vh.productImage);
                vh.productImage.Visibility = ViewStates.Visible;
            }
            else
            {
                // Rows with no photo hide the image view entirely instead of leaving a blank
                // space.
                vh.productImage.Visibility = ViewStates.Gone;
            }

            return row;
        }

    }

    /// <summary>
    /// Holds one row's looked-up views; a new instance is made for each inflated row.
    /// </summary>
    internal class EmployeesRestockerFunctionMaxItemsVh
    {
        public LinearLayout rowRoot;
        public ImageView productImage;
        public TextView productNameText;
        public TextView costText;
        public TextView ratingText;
        public EditText maxQtyEdt;

        public EmployeesRestockerFunctionMaxItemsVh(View itemView)
        {
            rowRoot = itemView.FindViewById<LinearLayout>(Resource.Id.root);
            productImage = itemView.FindViewById<ImageView>(Resource.Id.product_image);
            productNameText = itemView.FindViewById<TextView>(Resource.Id.product_name);
            costText = itemView.FindViewById<TextView>(Resource.Id.cost);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.rating);
            maxQtyEdt = itemView.FindViewById<EditText>(Resource.Id.max_qty_edt);
        }
    }
}
