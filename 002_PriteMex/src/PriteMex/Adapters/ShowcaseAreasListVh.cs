/*
 * Holds the views of one showcase area card, each resolved once by resource id from the inflated
 * row. ShowcaseAreasListAdapter writes the area name, product count, rating, cost and sale totals,
 * margin and expected profit into these fields. A field stays null if its id is absent from the
 * layout.
 */
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;

namespace PriteMex.Adapters
{
    internal class ShowcaseAreasListVh
    {
        public CardView card;
        public TextView areaNameText;
        public TextView productCountText;
        public TextView ratingText;
        public TextView costPriceText;
        public TextView sellPriceText;
        public TextView markupText;
        public TextView expectedProfitText;

        public ShowcaseAreasListVh(View itemView)
        {
            card = itemView.FindViewById<CardView>(Resource.Id.card);
            areaNameText = itemView.FindViewById<TextView>(Resource.Id.area_name_text);
            productCountText = itemView.FindViewById<TextView>(Resource.Id.product_count_text);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.rating_text);
            costPriceText = itemView.FindViewById<TextView>(Resource.Id.cost_text);
            sellPriceText = itemView.FindViewById<TextView>(Resource.Id.sell_price_text);
            markupText = itemView.FindViewById<TextView>(Resource.Id.markup_text);
            expectedProfitText = itemView.FindViewById<TextView>(Resource.Id.expected_profit_text);
        }
    }
}
