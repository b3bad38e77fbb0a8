/*
 * Shows a company profile as exactly two fixed rows: a valuation row filled from Empresa and a
 * metrics row filled from MetricasEmpresa. GetItemViewType maps position 0 to the valuation type
 * and every other position to the metrics type. OnCreateViewHolder inflates the matching layout
 * and holder, and OnBindViewHolder picks its branch from the holder's class. Both model objects
 * are held by reference and read on each bind, so any change to them shows when a row is next
 * bound.
 */
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.Card;
using Java.Net;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Data;
using MikePhil.Charting.Highlight;
using MikePhil.Charting.Util;

namespace PriteMex.Adapters
{
    #region View Holders
    // TYPE 1
    class BusinessProfileValuationVh : RecyclerView.ViewHolder
    { 
        public Android.Widget.TextView valuationText { get; set; }

        public BusinessProfileValuationVh(View itemView) : base(itemView)
        {
            valuationText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.valuationText);
        }
    }

    // TYPE 2
    class BusinessProfileMetricasVh : RecyclerView.ViewHolder
    {
        public Android.Widget.TextView revenueText { get; set; }
        public Android.Widget.TextView profitText { get; set; }
        public Android.Widget.TextView uptimeText { get; set; }
        public Android.Widget.TextView scoreText { get; set; }

        public BusinessProfileMetricasVh(View itemView) : base(itemView)
        {
            revenueText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.revenueText);
            profitText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.profitText);
            uptimeText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.uptimeText);
            scoreText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.scoreText);
        }
    }
    #endregion

    internal class BusinessProfileAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// These are the two view type ids that GetItemViewType returns and OnCreateViewHolder
        /// tests.
        /// </summary>
        static readonly int VALUATION_VIEW = 1;
        static readonly int METRICS_VIEW = 2;

        protected LayoutInflater inflater;
        Android.Content.Context context;

        private Empresa empresa;
        private MetricasEmpresa metricas;

        /// <summary>
        /// Neither model is checked here. Bind dereferences them, so each must be non-null before
        /// its row is bound.
        /// </summary>
        public BusinessProfileAdapter(Android.Content.Context context, Empresa empresa, MetricasEmpresa metricas)
        {
            this.context = context;
            this.empresa = empresa;
            this.metricas = metricas;

            inflater = Android.Views.LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Any holder that is not the valuation holder is treated as the metrics holder.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Valuation
            if (holder is BusinessProfileValuationVh)
            {
                (holder as BusinessProfileValuationVh).valuationText.Text = MaskHelper.ToMoney(empresa.valuation, 99999, false, "$ ");
            }
            else // Metricas
            {
                // With ItemCount fixed at 2 and position 0 mapped to valuation, this branch runs
                // only for position 1.
                BusinessProfileMetricasVh vh = (holder as BusinessProfileMetricasVh);
                vh.revenueText.Text = MaskHelper.ToMoney(metricas.receita_media, 99999, false, "$ ");
                vh.profitText.Text = MaskHelper.ToMoney(metricas.lucro_medio, 99999, false, "$ ");
                // Uses the singular label only when tempo_atividade is exactly 1, so 1 gives "1
                // round" and 4 gives "4 rounds".
                vh.uptimeText.Text = metricas.tempo_atividade.ToString() + (metricas.tempo_atividade == 1 ? " round" : " rounds");
                vh.scoreText.Text = metricas.score_credito.ToString();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Any viewType other than VALUATION_VIEW gets the metrics layout.
            if(viewType == VALUATION_VIEW)
            {
                View itemView = inflater.Inflate(Resource.Layout.Adapter_BusinessProfile_Valuation, parent, false);
                return new BusinessProfileValuationVh(itemView);
            }
            else
            {
                View itemView = inflater.Inflate(Resource.Layout.Adapter_BusinessProfile_Metricas, parent, false);
                return new BusinessProfileMetricasVh(itemView);
            }
        }

        /// <summary>
        /// The count is fixed and does not depend on the data.
        /// </summary>
        public override int ItemCount => 2;

        /// <summary>
        /// Position 0 is the valuation row; position 1, and any other position, is the metrics row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            switch (position)
            {
                case 0:
                    return VALUATION_VIEW;
                default:
                    return METRICS_VIEW;
            }
        }
    }
}
