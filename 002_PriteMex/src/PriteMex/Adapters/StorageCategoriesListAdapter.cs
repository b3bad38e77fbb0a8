/*
 * Lists storage categories as cards with product count, average quality, total cost and a
 * horizontal bar that splits ratings into one- to five-star shares. GetView measures the bar
 * container, sizes each star segment to its percentage of that width, and hides segments at zero.
 * A segment also loses its right margin when every lower-star share is zero. Card taps go to
 * OnCardClickListener with the position.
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
    internal class StorageCategoriesListAdapter : BaseAdapter<Estoque>
    {
        public Action<int> OnCardClickListener;

        private Context context;
        private List<Estoque> items;

        public StorageCategoriesListAdapter(Context context, List<Estoque> items)
        {
            this.context = context;
            this.items = items;
        }

        public override Estoque this[int position]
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
            Estoque item = items[position];
            View view = convertView == null ? new View(context) : convertView;
            view = LayoutInflater.FromContext(context).Inflate(PriteMex.Resource.Layout.template_storage_categories_list, parent, false);

            StorageCategoriesListVh vh = new StorageCategoriesListVh(view);

            vh.categoryNameText.Text = item.dtipo_produto;
            vh.productCountText.Text = item.qtde_produtos.ToString();

            // qualidade_media is nullable. When it has no value, N/A is shown instead of a rating.
            if (item.qualidade_media != null)
            {
                vh.ratingText.Text = ((float)item.qualidade_media).ToString("N1");
            }
            else
            {
                vh.ratingText.Text = "N/A";
            }

            vh.costPriceText.Text = MaskHelper.ToMoney(item.vr_total_custo, 9999, false);

            // Measure(0, 0) passes UNSPECIFIED specs, so MeasuredWidth is the width the container
            // asks for from its content. It is not necessarily the width the container gets in the
            // list.
            vh.graphContainerView.Measure(0, 0); 
            double containerWidth = vh.graphContainerView.MeasuredWidth;

            // Every star block repeats the same steps: width = container width × percent / 100.
            // For example, 600 px and 25 give 150, and the int cast truncates any fraction.
            if (item.perc_one_star > 0)
            { 
                double oneStarWidth = containerWidth * (item.perc_one_star / 100);
                LinearLayout.LayoutParams oneStarLayoutParams = vh.oneStarView.LayoutParameters as LinearLayout.LayoutParams;
                oneStarLayoutParams.Width = (int)oneStarWidth;
                oneStarLayoutParams.Weight = 1;
                vh.oneStarView.LayoutParameters = oneStarLayoutParams;
                // N0 rounds to a whole percent, e.g. 33.4 shows as 33%.
                vh.oneStarText.Text = item.perc_one_star.ToString("N0") + "%";
                vh.oneStarView.Visibility = ViewStates.Visible;

                // WeightSum on the segment itself governs how the segment distributes space among
                // its own children.
                vh.oneStarView.WeightSum = 1;
            }
            else
            {
                // Gone removes the segment from layout entirely, so it takes no space.
                vh.oneStarView.Visibility = ViewStates.Gone;
            }

            if (item.perc_two_star > 0)
            {
                double twoStarWidth = containerWidth * (item.perc_two_star / 100);
                LinearLayout.LayoutParams twoStarLayoutParams = vh.twoStarView.LayoutParameters as LinearLayout.LayoutParams;
                twoStarLayoutParams.Width = (int)twoStarWidth;
                twoStarLayoutParams.Weight = 1;
                // Here the right margin is cleared only when the one-star share is zero. Each
                // later block applies the same rule by checking all lower star shares, e.g.
                // four-star checks one, two and three.
                if (item.perc_one_star == 0)
                {
                    twoStarLayoutParams.RightMargin = 0;
                }
                vh.twoStarView.LayoutParameters = twoStarLayoutParams;
                vh.twoStarText.Text = item.perc_two_star.ToString("N0") + "%";
                vh.twoStarView.Visibility = ViewStates.Visible;

                vh.twoStarView.WeightSum = 1;
            }
            else
            {
                vh.twoStarView.Visibility = ViewStates.Gone;
            }

            if (item.perc_three_star > 0)
            {
                double threeStarWidth = containerWidth * (item.perc_three_star / 100);
                LinearLayout.LayoutParams threeStarLayoutParams = vh.threeStarView.LayoutParameters as LinearLayout.LayoutParams;
                threeStarLayoutParams.Width = (int)threeStarWidth;
                threeStarLayoutParams.Weight = 1;
                if (item.perc_two_star == 0 && item.perc_one_star == 0)
                {
                    threeStarLayoutParams.RightMargin = 0;
                }
                vh.threeStarView.LayoutParameters = threeStarLayoutParams;
                vh.threeStarText.Text = item.perc_three_star.ToString("N0") + "%";
                vh.threeStarView.Visibility = ViewStates.Visible;

                vh.threeStarView.WeightSum = 1;
            }
            else
            {
                vh.threeStarView.Visibility = ViewStates.Gone;
            }

            if (item.perc_four_star > 0)
            {
                double fourStarWidth = containerWidth * (item.perc_four_star / 100);
                LinearLayout.LayoutParams fourStarLayoutParams = vh.fourStarView.LayoutParameters as LinearLayout.LayoutParams;
                fourStarLayoutParams.Width = (int)fourStarWidth;
                fourStarLayoutParams.Weight = 1;
                if (item.perc_two_star == 0 && item.perc_three_star == 0 && item.perc_one_star == 0)
                {
                    fourStarLayoutParams.RightMargin = 0;
                }
                vh.fourStarView.LayoutParameters = fourStarLayoutParams;
                vh.fourStarText.Text = item.perc_four_star.ToString("N0") + "%";
                vh.fourStarView.Visibility = ViewStates.Visible;

                vh.fourStarView.WeightSum = 1;
            }
            else
            {
                vh.fourStarView.Visibility = ViewStates.Gone;
            }

            if (item.perc_five_star > 0)
            {
                double fiveStarWidth = containerWidth * (item.perc_five_star / 100);
                LinearLayout.LayoutParams fiveStarLayoutParams = vh.fiveStarView.LayoutParameters as LinearLayout.LayoutParams;
                fiveStarLayoutParams.Width = (int)fiveStarWidth;
                fiveStarLayoutParams.Weight = 1;
                if (item.perc_two_star == 0 && item.perc_three_star == 0 && item.perc_four_star == 0 && item.perc_one_star == 0)
                {
                    fiveStarLayoutParams.RightMargin = 0;
                }
                vh.fiveStarView.LayoutParameters = fiveStarLayoutParams;
                vh.fiveStarText.Text = item.perc_five_star.ToString("N0") + "%";
                vh.fiveStarView.Visibility = ViewStates.Visible;
            }
            else
            {
                vh.fiveStarView.Visibility = ViewStates.Gone;
            }
            
            // A handler is attached to the freshly inflated card on each call and passes this
            // call's position. OnCardClickListener must be set before a tap.
            vh.card.Click += (e, i) => {
                vh.card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1.0f, 0.8f));
                OnCardClickListener(position); 
            };

            return view;
        }
    }
}
