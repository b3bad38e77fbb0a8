/*
 * Holds the views of one storage category product card so that StorageCategoryProductsAdapter can
 * fill name, rating, cost, stock counts and photo. Each view is looked up once by resource id. The
 * last two fields, the sales-area quantity title and value, are made visible only when the
 * adapter's adding-to-showcase flag is set.
 */
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;

namespace PriteMex.Adapters
{
    internal class StorageCategoryProductsVh
    {
        public CardView card;
        public ImageView photoImg;
        public TextView productNameText;
        public TextView ratingText;
        public TextView costPriceText;
        public TextView quantityStorage;
        public TextView quantityShowcase;
        /// <summary>
        /// Title and value are switched on together, so both ids must exist in the layout.
        /// </summary>
        public TextView areaQuantityTitle;
        public TextView areaQuantity;

        public StorageCategoryProductsVh(View itemView)
        {
            card = itemView.FindViewById<CardView>(Resource.Id.card);
            photoImg = itemView.FindViewById<ImageView>(Resource.Id.photo_image);
            productNameText = itemView.FindViewById<TextView>(Resource.Id.product_name_text);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.rating_text);
            costPriceText = itemView.FindViewById<TextView>(Resource.Id.cost_text);
            quantityStorage = itemView.FindViewById<TextView>(Resource.Id.quantity_storage_text);
            quantityShowcase = itemView.FindViewById<TextView>(Resource.Id.quantity_showcase_text);
            areaQuantityTitle = itemView.FindViewById<TextView>(Resource.Id.area_quantity_title);
            areaQuantity = itemView.FindViewById<TextView>(Resource.Id.area_quantity_text);
        }
    }
}
