/*
 * Supplies a list widget with product offer cards. Count and the indexer read the current list,
 * and GetView inflates a card, fills it from one offer and routes taps to OnCardClickListener with
 * the item's position. UpdateItems swaps the backing list, and nothing here notifies the widget,
 * so the caller must refresh it. Item ids are plain positions, so they change when the list
 * changes.
 */
using System;
using AndroidX.CardView.Widget;
using Android.Content;
using Android.Views;
using Android.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    internal class PurchaseProductOffersAdapter : BaseAdapter<OfertaProduto>
    {
        /// <summary>
        /// Must be assigned before any card is tapped, because the click handler invokes it
        /// directly.
        /// </summary>
        public Action<int> OnCardClickListener;

        private Context context;
        private List<OfertaProduto> items;

        public PurchaseProductOffersAdapter(Context context, List<OfertaProduto> items)
        {
            this.context = context;
            this.items = items;
        }

        public void UpdateItems(List<OfertaProduto> items)
        {
            this.items = items;
        }

        public override OfertaProduto this[int position]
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
            OfertaProduto item = items[position];
            View view = convertView == null ? new View(context) : convertView;
            // A new row is inflated on every call, so the holder, click handler and margin below
            // are always set on a fresh view.
            view = LayoutInflater.FromContext(context).Inflate(PriteMex.Resource.Layout.template_supplier_product_offers, parent, false);

            PurchaseProductOffersVh vh = new PurchaseProductOffersVh(view);

            vh.productNameText.Text = item.dproduto;
            // N1 gives one decimal in the current culture, e.g. a quality of 3.76 shows as 3.8.
            vh.ratingText.Text = item.qualidade.ToString("N1");
            vh.costPriceText.Text = MaskHelper.ToMoney(item.valor);
            vh.quantityStorage.Text = item.qtde_estoque.ToString();
            vh.quantityShowcase.Text = item.qtde_mostruario.ToString();

            vh.card.Click += (e, i) => {
                vh.card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1.0f, 0.8f));
                OnCardClickListener(position); 
            };

            // When there is no photo name, the image view is collapsed so the card shrinks.
            // Otherwise Glide loads the file from the products path asynchronously.
            if (item.nome_foto != null)
            {
                Bumptech.Glide.Glide.With(context)
                    .Load("https://media-uploads.example/products/" + item.nome_foto)
                    .Into(vh.imageView);
                vh.imageView.Visibility = ViewStates.Visible;
            }
            else
            {
                vh.imageView.Visibility = ViewStates.Gone;
            }

            // The cast requires the card's parent in the template to be a LinearLayout; any other
            // parent type throws InvalidCastException.
            LinearLayout.LayoutParams marginLayoutParams = (LinearLayout.LayoutParams)vh.card.LayoutParameters;
            // The last card gets a 300-pixel bottom margin and every other card gets 39. These are
            // raw pixels, not dp.
            marginLayoutParams.BottomMargin = position == items.Count - 1 ? 300 : 39;
            vh.card.LayoutParameters = marginLayoutParams;

            return view;
        }
    }
}
