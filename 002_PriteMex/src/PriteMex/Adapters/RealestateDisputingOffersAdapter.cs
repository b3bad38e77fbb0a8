/*
 * Shows the auctions in dispute as cards, one per AtivoImobiliarioLeilao with no header, so a
 * position is also the index into items. OnCreateViewHolder inflates one layout and hands the
 * current OnCardClick to each RealestateDisputingOfferVh, which reports the tapped position back.
 * OnBindViewHolder formats the asset name, region, areas, bids and remaining time. The list
 * reference is replaced through UpdateItems.
 */
using System;
using System.Collections.Generic;
using PriteMex.Models;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
using PriteMex.Helpers;
using Android.Graphics;

namespace PriteMex.Adapters
{
    internal class RealestateDisputingOffersAdapter : RecyclerView.Adapter
    {

        // Event handler for item clicks:
        public Action<int> OnCardClick;

        List<AtivoImobiliarioLeilao> items;
        protected LayoutInflater inflater;
        Context context;

        public RealestateDisputingOffersAdapter(Context context, List<AtivoImobiliarioLeilao> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Only swaps the reference; the RecyclerView needs a Notify call to show the new list, and
        /// OnCardClick must already be set before holders are created, since each holder keeps the
        /// delegate it was given.
        /// </summary>
        public void UpdateItems(List<AtivoImobiliarioLeilao> items)
        {
            this.items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // OnCreateViewHolder builds no other holder type, so this check only guards the cast.
            if (holder is RealestateDisputingOfferVh)
            {
                RealestateDisputingOfferVh vh = holder as RealestateDisputingOfferVh;
                AtivoImobiliarioLeilao item = items[position];

                // tipo 'I' reads "Property #" and any other value "Lot #"; e.g. id 42 becomes
                // "Property #00042".
                vh.buildingNameText.Text = $"{(item.tipo == 'I' ? "Property #" : "Lot #")}{item.id_ativo.ToString().PadLeft(5, '0')}";
                // Shortens "Zone" to "Zn" anywhere in the region name.
                vh.regionText.Text = item.dregiao.Replace("Zone", "Zn");
                vh.avalaibleAreaText.Text = $"{item.area_util_total} m²";
                vh.buildAreaText.Text = $"{item.area_util_construida} m²";
                vh.firstBidText.Text = MaskHelper.ToMoney(item.vr_lance_inicial, 100000, false, "$ ");
                vh.timeLeftText.Text = item.tempo_restante;

                // With no last bid the field shows a grey dash; with one, it shows the amount in
                // green.
                if (!item.vr_ultimo_lance.HasValue)
                {
                    vh.lastBidText.Text = $"-";
                    vh.lastBidText.SetTextColor(Color.Rgb(204, 204, 204));
                }
                else
                {
                    vh.lastBidText.Text = MaskHelper.ToMoney(item.vr_ultimo_lance.Value, 100000, false, "$ ");
                    vh.lastBidText.SetTextColor(Color.ParseColor("#02C51C"));
                }

                // vr_seu_lance follows the same rule in its own field.
                if (!item.vr_seu_lance.HasValue)
                {
                    vh.yourBidText.Text = $"-";
                    vh.yourBidText.SetTextColor(Color.Rgb(204, 204, 204));
                }
                else
                {
                    vh.yourBidText.Text = MaskHelper.ToMoney(item.vr_seu_lance.Value, 100000, false, "$ ");
                    vh.yourBidText.SetTextColor(Color.ParseColor("#02C51C"));
                }

                // The last card, at index items.Count - 1, gets a 300-pixel bottom margin and the
                // rest 39; the cast needs the card's parent to be a LinearLayout.
                var pl = (LinearLayout.LayoutParams)vh.card.LayoutParameters;
                pl.BottomMargin = (position == (items.Count - 1) ? 300 : 39);
                vh.card.LayoutParameters = pl;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = inflater.Inflate(Resource.Layout.adaptor_realestate_offer2, parent, false);
            RealestateDisputingOfferVh vh = new RealestateDisputingOfferVh(itemView, OnCardClick);
            return vh;
        }

        /// <summary>
        /// A single layout, so the view type is constant.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return 1;
        }

        public override int ItemCount
        {
            get { return items.Count; }
        }
    }

    /// <summary>
    /// Holds the views of one disputed-offer card and reports taps by position.
    /// </summary>
    internal class RealestateDisputingOfferVh : RecyclerView.ViewHolder
    {

        public CardView card;
        public TextView buildingNameText;
        public TextView regionText;
        public TextView avalaibleAreaText;
        public TextView buildAreaText;
        public TextView firstBidText;
        public TextView lastBidText;
        public TextView yourBidText;
        public TextView timeLeftText;

        public RealestateDisputingOfferVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            this.card = base.ItemView.FindViewById<CardView>(Resource.Id.Card);
            this.buildingNameText = base.ItemView.FindViewById<TextView>(Resource.Id.buildingNameText);
            this.regionText = base.ItemView.FindViewById<TextView>(Resource.Id.regionText);
            this.avalaibleAreaText = base.ItemView.FindViewById<TextView>(Resource.Id.avalaibleAreaText);
            this.buildAreaText = base.ItemView.FindViewById<TextView>(Resource.Id.buildAreaText);
            this.firstBidText = base.ItemView.FindViewById<TextView>(Resource.Id.firstBidText);
            this.lastBidText = base.ItemView.FindViewById<TextView>(Resource.Id.lastBidText);
            this.yourBidText = base.ItemView.FindViewById<TextView>(Resource.Id.yourBidText);
            this.timeLeftText = base.ItemView.FindViewById<TextView>(Resource.Id.timeLeftText);

            // Each tap starts an alpha animation from 1 to 0.8 and passes base.Position, the
            // holder's current position and so its index into items, to the listener captured at
            // creation.
            this.card.Click += (e, i) =>
            {
                this.card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                cardClickListener(base.Position);
            };
        }
    }
}
