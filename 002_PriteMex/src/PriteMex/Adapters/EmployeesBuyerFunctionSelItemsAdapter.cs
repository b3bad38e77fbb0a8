/*
 * Fills a checkable list of offered products, showing each product's photo, name, cost and rating,
 * and ticks those whose id_produto appears in selectedItems. Checkbox changes are reported through
 * OnItemChecked with the row position. The adapter never changes selectedItems itself, so the
 * caller keeps that list current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    internal class EmployeesBuyerFunctionSelItemsAdapter : BaseAdapter<OfertaProduto>
    {
        /// <summary>
        /// Called with the row position, the checkbox that changed and its new checked state; it is
        /// invoked directly, so it must be set before rows are shown.
        /// </summary>
        public Action<int, object, bool> OnItemChecked;

        Context context;
        List<OfertaProduto> items;

        List<OfertaProduto> selectedItems;

        public EmployeesBuyerFunctionSelItemsAdapter(Context context, List<OfertaProduto> items, List<OfertaProduto> selectedItems)
        {
            this.context = context;
            this.items = items;
            this.selectedItems = selectedItems;
        }

        /// <summary>
        /// Swaps the list reference only; nothing is redrawn until the adapter is notified of the
        /// change.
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

            var view = convertView ?? new View(context);
            // A fresh row is inflated on every call, so each checkbox handler below attaches to a
            // new view.
            view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.employees_main_function_sel_row, parent, false);

            var vh = new EmployeesBuyerFunctionSelItemsVh(view);
            vh.productNameText.Text = item.dproduto;
            vh.costText.Text = MaskHelper.ToMoney(item.valor, 1000);
            // N1 gives one decimal place, e.g. a rating of 4 shows as 4.0.
            vh.ratingText.Text = item.qualidade.ToString("N1");
            // Checked is set before the handler is attached, so restoring the saved state does not
            // report a change.
            vh.checkbox.Checked = selectedItems.Any(x => x.id_produto == item.id_produto);
            vh.checkbox.CheckedChange += (s, e) =>
            {
                this.OnItemChecked(position, s, e.IsChecked);
            };

            // Rows without a photo name hide the image entirely (Gone) instead of leaving an empty
            // slot.
            if (item.nome_foto != null)
            {
                Glide.With(context).Load("https://uploads.example/products/" + item.nome_foto).Into(vh.productImage);
                vh.productImage.Visibility = ViewStates.Visible;
            }
            else
            {
                vh.productImage.Visibility = ViewStates.Gone;
            }

            return view;
        }
    }

    internal class EmployeesBuyerFunctionSelItemsVh
    {
        public LinearLayout rowRoot;
        public ImageView productImage;
        public TextView productNameText;
        public TextView costText;
        public TextView ratingText;
        public CheckBox checkbox;

        public EmployeesBuyerFunctionSelItemsVh(View itemView)
        {
            this.rowRoot = itemView.FindViewById<LinearLayout>(Resource.Id.rowRoot);
            this.productImage = itemView.FindViewById<ImageView>(Resource.Id.productImage);
            this.productNameText = itemView.FindViewById<TextView>(Resource.Id.productNameText);
            this.costText = itemView.FindViewById<TextView>(Resource.Id.costText);
            this.ratingText = itemView.FindViewById<TextView>(Resource.Id.ratingText);
            this.checkbox = itemView.FindViewById<CheckBox>(Resource.Id.checkbox);
        }
    }
}
