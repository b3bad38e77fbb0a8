/*
 * Lists the products of one storage category as cards with quality, unit cost, stock and showcase
 * quantities and an optional photo. Taps go to OnCardClickListener by position. A constructor flag
 * switches on an extra sales-area quantity field, and UpdateItems replaces the backing list ahead
 * of a later refresh.
 */
using System;
using AndroidX.CardView.Widget;
using Android.Content;
using Android.Views;
using Android.Widget;
using PriteMex.Models;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    internal class StorageCategoryProductsAdapter : BaseAdapter<Produto>
    {
        public Action<int> OnCardClickListener;

        private Context context;
        private List<Produto> items;
        /// <summary>
        /// Fixed at construction. When true, each card also shows qtde_area_venda.
        /// </summary>
        private bool isAddingToShowcase;

        public StorageCategoryProductsAdapter(Context context, List<Produto> items, bool isAddingToShowcase)
        {
            this.context = context;
            this.items = items;
            this.isAddingToShowcase = isAddingToShowcase;
        }

        /// <summary>
        /// Replaces only the list reference. Count and GetView read the new list on the next
        /// refresh, which the caller must trigger.
        /// </summary>
        public void UpdateItems(List<Produto> items)
        {
            this.items = items;
        }

        public override Produto this[int position]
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
            Produto item = items[position];
            View view = convertView == null ? new View(context) : convertView;
            view = LayoutInflater.FromContext(context).Inflate(PriteMex.Resource.Layout.template_storage_category_products, parent, false);

            StorageCategoryProductsVh vh = new StorageCategoryProductsVh(view);

            vh.productNameText.Text = item.dproduto;
            vh.ratingText.Text = item.qualidade.ToString("N1");
            // C2 formats with two decimals in the current culture, e.g. 12.5 shows as $12.50 under
            // en-US.
            vh.costPriceText.Text = item.vr_un_custo.ToString("C2");
            vh.quantityStorage.Text = item.qtde_estoque.ToString();
            vh.quantityShowcase.Text = item.qtde_mostruario.ToString();

            // When there is no photo name, the image is collapsed. Otherwise Glide loads the file
            // from the products path asynchronously.
            if (item.nome_foto != null)
            {
                Bumptech.Glide.Glide.With(context)
                    .Load("https://media-uploads.example/products/" + item.nome_foto)
                    .Into(vh.photoImg);
                vh.photoImg.Visibility = ViewStates.Visible;
            }
            else
            {
                vh.photoImg.Visibility = ViewStates.Gone;
            }

            // Only the true case touches the quantity views. When false, they keep the layout's
            // default visibility, and because each call inflates a new row, no earlier setting
            // carries over.
            if (isAddingToShowcase)
            {
                vh.areaQuantityTitle.Visibility = ViewStates.Visible;
                vh.areaQuantity.Visibility = ViewStates.Visible;
                vh.areaQuantity.Text = item.qtde_area_venda.ToString();
            }

            vh.card.Click += (e, i) => {
                vh.card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1.0f, 0.8f));
                OnCardClickListener(position); 
            };

            return view;
        }
    }
}
