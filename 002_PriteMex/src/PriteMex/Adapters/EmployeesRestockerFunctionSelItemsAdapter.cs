/*
 * Lists product offers with a checkbox on each, so the user can choose products for a restocker. A
 * row starts checked when selectedItems holds an offer with the same id_produto, and each later
 * toggle is reported through OnItemChecked with the position, the CheckBox and its new state. The
 * adapter only reads selectedItems; keeping that list in step with the toggles is left to the
 * subscriber. UpdateItems swaps the displayed list without notifying the view.
 */
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Bumptech.Glide;
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using PriteMex.Models;
using System.Linq;
using View = Android.Views.View;
using Android.OS;
using PriteMex.Helpers;

namespace PriteMex.Adapters
{
    internal class EmployeesRestockerFunctionSelItemsAdapter : BaseAdapter<OfertaProduto>
    {
        /// <summary>
        /// Arguments are the row position, the CheckBox that changed (as object) and its new
        /// checked state.
        /// </summary>
        public Action<int, object, bool> OnItemChecked;

        Context context;
        List<OfertaProduto> items;
        /// <summary>
        /// Matched by id_produto rather than by reference, so separately loaded copies of the same
        /// product still show as checked.
        /// </summary>
        List<OfertaProduto> selectedItems;

        public EmployeesRestockerFunctionSelItemsAdapter(Context context, List<OfertaProduto> items, List<OfertaProduto> selectedItems)
        {
            this.context = context;
            this.items = items;
            this.selectedItems = selectedItems;
        }

        /// <summary>
        /// The caller must call NotifyDataSetChanged afterwards for the list to redraw with the new
        /// items.
        /// </summary>
        public void UpdateItems(List<OfertaProduto> items)
        {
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

            // A new row is inflated on each call, so every CheckBox carries only the handler
            // attached below.
            var row = LayoutInflater.FromContext(context).Inflate(Resource.Layout.item_row_restocker_itemssel, parent, false);

            var vh = new EmployeesRestockerFunctionSelItemsVh(row);

            vh.productNameText.Text = item.dproduto;
            vh.costText.Text = MaskHelper.ToMoney(item.valor, 1000, showCents: false, "$ ");
            vh.ratingText.Text = item.qualidade.ToString("N1");

            // The saved state is applied before subscribing, so restoring it does not fire
            // OnItemChecked; e.g. a product already in selectedItems appears checked without a
            // callback.
            vh.checkbox.Checked = selectedItems.Any(x => x.id_produto == item.id_produto);

            // Reads the OnItemChecked field at toggle time, so it must be non-null before the
            // first tap.
            vh.checkbox.CheckedChange += (s, e) => OnItemChecked(position, s, (e.IsChecked));

            if (item.nome_foto != null)
            {
                Glide.With(context).Load("https://game-uploads.example/products/" + item.nome_foto).Into(vh.productImage);
                vh.productImage.Visibility = ViewStates.Visible;
            }
            else
            {
                // Offers without a photo hide the image view so the text fills the row.
                vh.productImage.Visibility = ViewStates.Gone;
            }

            return row;
        }
    }

    /// <summary>
    /// Finds one inflated row's views, including the checkbox, once per GetView call.
    /// </summary>
    internal class EmployeesRestockerFunctionSelItemsVh
    {
        public LinearLayout rowRoot;
        public ImageView productImage;
        public TextView productNameText;
        public TextView costText;
        public TextView ratingText;
        public CheckBox checkbox;

        public EmployeesRestockerFunctionSelItemsVh(View itemView)
        {
            rowRoot = itemView.FindViewById<LinearLayout>(Resource.Id.root);
            productImage = itemView.FindViewById<ImageView>(Resource.Id.product_image);
            productNameText = itemView.FindViewById<TextView>(Resource.Id.product_name);
            costText = itemView.FindViewById<TextView>(Resource.Id.cost);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.rating);
            checkbox = itemView.FindViewById<CheckBox>(Resource.Id.checkbox);


        }
    }
}
