/*
 * Lists regions as tappable cards, one per Regiao, showing population, income and age ranges,
 * region type, relief and GDP figures. RegionListAdapter inflates the same layout for every row
 * and gives each RegionListVh the OnCardClick delegate that is current when the holder is created.
 * The holder finds its views once and reports taps with its current adapter position.
 * OnBindViewHolder fills the views from the item at that position and colors the income range
 * according to its text.
 */
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.CardView.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.Card;
using Java.Net;
using System;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    #region View Holders
    // TYPE 1
    class RegionListVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public Android.Widget.TextView regionText, populationText, incomeRangeText, ageRangeText, regionTypeText, reliefText, gdpPerCapitaText, gdpPerRoundText, gdpPercentText;

        /// <summary>
        /// Looks up child views once per holder. On a tap the card plays a dimming alpha animation,
        /// and the listener gets Position as it is at tap time.
        /// </summary>
        public RegionListVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            regionText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.regionText);
            populationText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.populationText);
            incomeRangeText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.incomeRangeText);
            ageRangeText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.ageRangeText);
            regionTypeText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.regionTypeText);
            reliefText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.reliefText);
            gdpPerCapitaText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.gdpPerCapitaText);
            gdpPerRoundText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.gdpPerRoundText);
            gdpPercentText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.gdpPercentText);

            card.Click += (e, i) =>
            {
                this.card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1.0f, 0.8f));
                cardClickListener(Position);
            };
        }
    }
    #endregion

    internal class RegionListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Copied into each holder in OnCreateViewHolder, so it must be set before holders are
        /// created.
        /// </summary>
        public Action<int> OnCardClick;

        protected LayoutInflater inflater;
        Android.Content.Context context;

        private List<Regiao> items;

        /// <summary>
        /// The list is kept by reference and no method replaces it, so ItemCount follows changes
        /// made to this same list object.
        /// </summary>
        public RegionListAdapter(Android.Content.Context context, List<Regiao> items)
        {
            this.context = context;
            this.items = items;

            inflater = Android.Views.LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Guards against other holder types, though OnCreateViewHolder only creates
            // RegionListVh.
            if (holder is RegionListVh)
            {
                RegionListVh vh = (holder as RegionListVh);
                Regiao item = items[position];

                vh.regionText.Text = item.dregiao;
                // Population goes through the money formatter with an empty prefix and gets the "
                // hab." suffix in place of a currency sign.
                vh.populationText.Text = MaskHelper.ToMoney(item.populacao, 1000, false, "") + " hab.";
                vh.incomeRangeText.Text = item.dfaixa_renda;
                vh.ageRangeText.Text = item.dfaixa_etaria;
                vh.regionTypeText.Text = item.dtipo_regiao;

                vh.reliefText.Text = item.drelevo;
                vh.gdpPerCapitaText.Text = MaskHelper.ToMoney(item.pib_per_capita, 10000, false, "$ ");
                vh.gdpPerRoundText.Text = MaskHelper.ToMoney(item.pib_por_rodada, 10000, false, "$ ");
                // Formats with two decimals and a percent sign, so 3.456 shows as 3.46% under a
                // culture that uses a point as the decimal separator.
                vh.gdpPercentText.Text = item.perc_pib.ToString("N2")+"%";

                // Exact, case-sensitive matches on "High", "Average" and "Low" each pick a color
                // resource. For any other value no color is set, so the view keeps the color it
                // last had, which on a recycled holder may be an earlier item's.
                if (item.dfaixa_renda == "High") vh.incomeRangeText.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.medalha1)));
                if (item.dfaixa_renda == "Average") vh.incomeRangeText.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.medalha2)));
                if (item.dfaixa_renda == "Low") vh.incomeRangeText.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.medalha3)));
            }
        }

        /// <summary>
        /// Every row uses the same layout.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = inflater.Inflate(Resource.Layout.Adapter_RegionList, parent, false);

            return new RegionListVh(itemView, OnCardClick);
        }

        /// <summary>
        /// There is a single view type, matching the one holder class.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return 1;
        }

        public override int ItemCount => items.Count;
    }
}
