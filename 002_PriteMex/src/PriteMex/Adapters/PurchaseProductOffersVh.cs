/*
 * Bundles the views of one product offer card so that PurchaseProductOffersAdapter can fill them
 * by field after inflating its offer template. The constructor finds each view once by resource
 * id. An id absent from the given row leaves its field null.
 */
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;

namespace PriteMex.Adapters
{
    internal class PurchaseProductOffersVh
    {
        public CardView card;
        public ImageView imageView;
        public TextView productNameText;
        public TextView ratingText;
        public TextView costPriceText;
        public TextView quantityStorage;
        public TextView quantityShowcase;

        public PurchaseProductOffersVh(View itemView)
        {
            card = itemView.FindViewById<CardView>(Resource.Id.card);
            imageView = itemView.FindViewById<ImageView>(Resource.Id.image);
            productNameText = itemView.FindViewById<TextView>(Resource.Id.product_name_text);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.rating_text);
            costPriceText = itemView.FindViewById<TextView>(Resource.Id.cost_text);
            quantityStorage = itemView.FindViewById<TextView>(Resource.Id.quantity_storage_text);
            quantityShowcase = itemView.FindViewById<TextView>(Resource.Id.quantity_showcase_text);
        }
    }
}
