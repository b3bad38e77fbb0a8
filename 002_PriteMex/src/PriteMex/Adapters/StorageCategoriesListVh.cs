/*
 * Caches the views of one storage category card: the text fields, the rating bar's container, one
 * LinearLayout segment per star level, and a percentage label for each level.
 * StorageCategoriesListAdapter measures graphContainerView and resizes, hides or labels the five
 * segments through these fields. All of these ids must exist in the inflated row, or the adapter
 * reaches null views.
 */
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;

namespace PriteMex.Adapters
{
    internal class StorageCategoriesListVh
    {
        public CardView card;
        public TextView categoryNameText;
        public TextView productCountText;
        public TextView ratingText;
        public TextView costPriceText;
        /// <summary>
        /// The adapter measures this container to get the width that every star percentage is
        /// scaled against.
        /// </summary>
        public LinearLayout graphContainerView;
        /// <summary>
        /// Typed as LinearLayout because the adapter sets WeightSum on these segments and reads
        /// their LayoutParameters as LinearLayout.LayoutParams.
        /// </summary>
        public LinearLayout fiveStarView;
        public LinearLayout fourStarView;
        public LinearLayout threeStarView;
        public LinearLayout twoStarView;
        public LinearLayout oneStarView;
        public TextView fiveStarText;
        public TextView fourStarText;
        public TextView threeStarText;
        public TextView twoStarText;
        public TextView oneStarText;

        public StorageCategoriesListVh(View ItemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            categoryNameText = ItemView.FindViewById<TextView>(Resource.Id.category_name_text);
            productCountText = ItemView.FindViewById<TextView>(Resource.Id.product_count_text);
            ratingText = ItemView.FindViewById<TextView>(Resource.Id.rating_text);
            costPriceText = ItemView.FindViewById<TextView>(Resource.Id.cost_text);
            graphContainerView = ItemView.FindViewById<LinearLayout>(Resource.Id.graph_container);
            fiveStarView = ItemView.FindViewById<LinearLayout>(Resource.Id.five_star_view);
            fourStarView = ItemView.FindViewById<LinearLayout>(Resource.Id.four_star_view);
            threeStarView = ItemView.FindViewById<LinearLayout>(Resource.Id.three_star_view);
            twoStarView = ItemView.FindViewById<LinearLayout>(Resource.Id.two_star_view);
            oneStarView = ItemView.FindViewById<LinearLayout>(Resource.Id.one_star_view);
            fiveStarText = ItemView.FindViewById<TextView>(Resource.Id.five_star_text);
            fourStarText = ItemView.FindViewById<TextView>(Resource.Id.four_star_text);
            threeStarText = ItemView.FindViewById<TextView>(Resource.Id.three_star_text);
            twoStarText = ItemView.FindViewById<TextView>(Resource.Id.two_star_text);
            oneStarText = ItemView.FindViewById<TextView>(Resource.Id.one_star_text);
        }
    }
}
