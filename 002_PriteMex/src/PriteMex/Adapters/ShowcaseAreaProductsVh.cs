/*
 * Caches the views of one showcase-area product card so that ShowcaseAreaProductsAdapter can set
 * name, rating, prices, markup, stock counts and photo through fields. Each view is looked up once
 * by resource id. The row passed in must be the inflated showcase-area product template, or the
 * fields come back null.
 */
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;

namespace PriteMex.Adapters
{
    internal class ShowcaseAreaProductsVh
    {
        public CardView card;
        public ImageView photoImage;
        public TextView productNameText;
        public TextView ratingText;
        public TextView costPriceText;
        public TextView sellPriceText;
        public TextView markupText;
        public TextView quantityStorage;
        public TextView quantityArea;

        /// <summary>
        /// itemView must already be inflated, because this only searches it and creates nothing.
        /// </summary>
        public ShowcaseAreaProductsVh(View itemView)
        {
            card = itemView.FindViewById<CardView>(Resource.Id.card);
            photoImage = itemView.FindViewById<ImageView>(Resource.Id.photo_image);
            productNameText = itemView.FindViewById<TextView>(Resource.Id.product_name_text);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.rating_text);
            costPriceText = itemView.FindViewById<TextView>(Resource.Id.cost_text);
            sellPriceText = itemView.FindViewById<TextView>(Resource.Id.sell_price_text);
            markupText = itemView.FindViewById<TextView>(Resource.Id.markup_text);
            quantityStorage = itemView.FindViewById<TextView>(Resource.Id.quantity_storage_text);
            quantityArea = itemView.FindViewById<TextView>(Resource.Id.quantity_area_text);
        }
    }
}
