/*
 * Renders the showcase areas as cards showing fill level, average quality, cost and sale totals,
 * margin and expected profit. Taps are reported by position through OnCardClickListener. The
 * values arrive precomputed on each Mostruario, and the adapter only formats them.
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
    internal class ShowcaseAreasListAdapter : BaseAdapter<Mostruario>
    {
        public Action<int> OnCardClickListener;

        private Context context;
        private List<Mostruario> items;

        public ShowcaseAreasListAdapter(Context context, List<Mostruario> items)
        {
            this.context = context;
            this.items = items;
        }

        public override Mostruario this[int position]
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
            Mostruario item = items[position];
            View view = convertView == null ? new View(context) : convertView;
            view = LayoutInflater.FromContext(context).Inflate(PriteMex.Resource.Layout.template_showcase_areas_list, parent, false);

            ShowcaseAreasListVh vh = new ShowcaseAreasListVh(view);

            vh.areaNameText.Text = item.dtipo_area_venda;
            // Shows the fill level as count over capacity, e.g. 12 and 20 give "12/20".
            vh.productCountText.Text = item.qtde_produtos + "/" + item.max_produtos;

            // qualidade_media is nullable. When it has no value, the rating shows N/A instead of a
            // number.
            if (item.qualidade_media != null)
            {
                vh.ratingText.Text = ((float)item.qualidade_media).ToString("N1");
            }
            else
            {
                vh.ratingText.Text = "N/A";
            }

            vh.costPriceText.Text = MaskHelper.ToMoney(item.vr_total_custo);
            vh.sellPriceText.Text = MaskHelper.ToMoney(item.vr_total_venda);
            // margem_lucro is shown as given with two decimals and is not recomputed from the
            // totals above.
            vh.markupText.Text = item.margem_lucro.ToString("N2") + "%";
            // C0 drops decimals, so an expected profit of 1234.6 displays as $1,235 under en-US.
            vh.expectedProfitText.Text = item.lucro_esperado.ToString("C0");

            vh.card.Click += (e, i) => {
                vh.card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1.0f, 0.8f));
                OnCardClickListener(position); 
            };

            return view;
        }
    }
}
