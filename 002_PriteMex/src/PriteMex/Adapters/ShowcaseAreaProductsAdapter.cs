/*
 * Shows the products placed in one showcase area as cards with prices, markup, stock counts and an
 * optional photo. Card taps are forwarded as positions to OnCardClickListener. GetView derives the
 * markup percentage from the unit cost and sale price, and loads the photo with Glide only when a
 * file name is present.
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
    internal class ShowcaseAreaProductsAdapter : BaseAdapter<Produto>
    {
        public Action<int> OnCardClickListener;

        private Context context;
        private List<Produto> items;

        public ShowcaseAreaProductsAdapter(Context context, List<Produto> items)
        {
            this.context = context;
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
            view = LayoutInflater.FromContext(context).Inflate(PriteMex.Resource.Layout.template_showcase_area_products, parent, false);

            ShowcaseAreaProductsVh vh = new ShowcaseAreaProductsVh(view);

            // Markup is profit over cost as a percentage: cost 8 and price 10 give (10-8)/8*100 =
            // 25. A cost of zero or less yields 0 instead of dividing by it.
            double markup = item.vr_un_custo > 0 ? ((item.vr_un_venda - item.vr_un_custo) / item.vr_un_custo) * 100 : 0;

            vh.productNameText.Text = item.dproduto;
            vh.ratingText.Text = item.qualidade.ToString("N1");
            vh.costPriceText.Text = MaskHelper.ToMoney(item.vr_un_custo);
            vh.sellPriceText.Text = MaskHelper.ToMoney(item.vr_un_venda);
            // N2 keeps two decimals, so 25 shows as 25.00%.
            vh.markupText.Text = markup.ToString("N2") + "%";
            vh.quantityStorage.Text = item.qtde_estoque.ToString();
            vh.quantityArea.Text = item.qtde_mostruario.ToString();

            // When there is no photo name, the image view is collapsed so the card shrinks.
            // Otherwise Glide fetches the file from the products path asynchronously.
            if (item.nome_foto != null)
            {
                Bumptech.Glide.Glide.With(context)
                    .Load("https://media-uploads.example/products/" + item.nome_foto)
                    .Into(vh.photoImage);
                vh.photoImage.Visibility = ViewStates.Visible;
            }
            else
            {
                vh.photoImage.Visibility = ViewStates.Gone;
            }

            // The lambda captures this call's position. OnCardClickListener must be set, or a tap
            // throws NullReferenceException.
            vh.card.Click += (e, i) => {
                vh.card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1.0f, 0.8f));
                OnCardClickListener(position); 
            };

            return view;
        }
    }
}
