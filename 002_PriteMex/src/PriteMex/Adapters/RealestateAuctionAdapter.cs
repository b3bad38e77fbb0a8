/*
 * Lays out one auction as a RecyclerView: a header card with the asset's data, a "finished" card
 * when leilao.finalizado is 1, then one row per LanceLeilao bid. GetItemViewType and ItemCount
 * both derive that layout from finalizado, and OnBindViewHolder subtracts the same one or two
 * leading cards to map a position to an index in items, so the three must change together. The
 * auction and its bid list are replaced together through UpdateItems.
 */
using System;
using System.Collections.Generic;
using PriteMex.Models;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
using Android.Widget;
using PriteMex.Helpers;
using Android.Graphics;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;

namespace PriteMex.Adapters
{
    internal class RealestateAuctionAdapter : RecyclerView.Adapter
    {

        protected LayoutInflater inflater;
        Context context;

        AtivoImobiliarioLeilao leilao;
        List<LanceLeilao> items;

        /// <summary>
        /// View type codes returned by GetItemViewType and matched in OnCreateViewHolder; any other
        /// value falls through to the bid row layout.
        /// </summary>
        private readonly int VIEW_HEADER = 0;
        private readonly int VIEW_FINISHED = 1;
        private readonly int VIEW_ROW = 2;

        public RealestateAuctionAdapter(Context context, AtivoImobiliarioLeilao leilao, List<LanceLeilao> items)
        {
            this.context = context;
            this.leilao = leilao;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Swaps both references without notifying the RecyclerView; a Notify call is needed to
        /// show the change, and a new finalizado value also changes the row count.
        /// </summary>
        public void UpdateItems(AtivoImobiliarioLeilao leilao, List<LanceLeilao> items)
        {
            this.leilao = leilao;
            this.items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if(holder is RealestateAuctionHeaderVh)
            {
                RealestateAuctionHeaderVh vh = holder as RealestateAuctionHeaderVh;

                // tipo 'I' gives "Building #", any other value "Land #"; the id is padded to six
                // digits, e.g. 315 becomes "Building #000315".
                vh.buildingNameText.Text = $"{(leilao.tipo == 'I' ? "Building #" : "Land #")}{leilao.id_ativo.ToString().PadLeft(6, '0')}";
                vh.usefulAreaText.Text = $"{leilao.area_util_total} m²";
                // Amounts are formatted through MaskHelper.ToMoney with a "$ " prefix.
                vh.initialBidText.Text = MaskHelper.ToMoney(leilao.vr_lance_inicial, 100000, false, "$ ");
                vh.timeLeftText.Text = leilao.tempo_restante;
                // The layout text carries {vr_max_base} and {perc_excedente} placeholders that are
                // filled in place; once replaced they are gone, so a header holder bound again
                // keeps the values from its first bind.
                if (vh.maxValueInfoText.Text.Contains("{vr_max_base}"))
                {
                    vh.maxValueInfoText.Text = vh.maxValueInfoText.Text.Replace("{vr_max_base}", MaskHelper.ToMoney(leilao.vr_max_venda, 10000, false, "$ "));
                }
                if (vh.maxValueInfoText.Text.Contains("{perc_excedente}"))
                {
                    // N0 shows the percentage with no decimals.
                    vh.maxValueInfoText.Text = vh.maxValueInfoText.Text.Replace("{perc_excedente}", $"{leilao.perc_excedente.ToString("N0")}%");
                }

                // With no last bid the field shows a grey dash; otherwise it shows the amount in
                // green.
                if (!leilao.vr_ultimo_lance.HasValue)
                {
                    vh.lastBidText.Text = $"-";
                    vh.lastBidText.SetTextColor(Color.Rgb(204, 204, 204));
                }
                else
                {
                    vh.lastBidText.Text = MaskHelper.ToMoney(leilao.vr_ultimo_lance.Value, 100000, false, "$ ");
                    vh.lastBidText.SetTextColor(Color.ParseColor("#02C51C"));
                }
            }else if(holder is RealestateAuctionRowVh)
            {
                // Skips the header and, for a finished auction, the finished card: with finalizado
                // 1, position 2 maps to items[0]; otherwise position 1 does.
                int pos = (leilao.finalizado == 1 ? position - 2 : position - 1);
                RealestateAuctionRowVh vh = holder as RealestateAuctionRowVh;
                LanceLeilao item = items[pos];

                // Numbers bids counting down from the list size: with 3 bids, items[0] is "Bid 3"
                // and items[2] is "Bid 1".
                vh.bidNumberText.Text = $"Bid {items.Count - pos}";
                vh.bidDatetimeText.Text = item.dt_lance;
                vh.bidValueText.Text = MaskHelper.ToMoney(item.vr_lance, 1000000, false, "$ ");
                vh.realstateNameText.Text = item.empresa;

                // The cast needs the card's parent in the row layout to be a LinearLayout; the
                // last row gets a 250-pixel bottom margin and every other row 39.
                var pl = (LinearLayout.LayoutParams)vh.card.LayoutParameters;
                pl.BottomMargin = (position == ItemCount - 1 ? 250 : 39);
                vh.card.LayoutParameters = pl;
            }
        }

        /// <summary>
        /// Builds the holder that matches the view type code; VIEW_ROW and any unknown code use the
        /// bid row layout.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == VIEW_HEADER)
            {
                View itemView = inflater.Inflate(Resource.Layout.adaptor_realestate_auction_header, parent, false);
                RealestateAuctionHeaderVh vh = new RealestateAuctionHeaderVh(itemView);
                return vh;
            }else if(viewType == VIEW_FINISHED)
            {
                View itemView = inflater.Inflate(Resource.Layout.adaptor_realestate_auction_finished, parent, false);
                RealestateAuctionFinishedVh vh = new RealestateAuctionFinishedVh(itemView);
                return vh;
            }
            View itemView2 = inflater.Inflate(Resource.Layout.adaptor_realestate_auction_row, parent, false);
            RealestateAuctionRowVh vh2 = new RealestateAuctionRowVh(itemView2);
            return vh2;
        }

        /// <summary>
        /// Position 0 is always the header, position 1 is the finished card only for a finished
        /// auction, and every other position is a bid row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
                return VIEW_HEADER;
            else if (leilao.finalizado == 1 && position == 1)
                return VIEW_FINISHED;
            return VIEW_ROW;
        }

        public override int ItemCount
        {
            get
            {
                // Adds one slot for the header, or two when finalizado is 1, so an empty bid list
                // still shows the header and, if finished, the finished card.
                return (leilao.finalizado != 1) ? items.Count + 1 : items.Count + 2;
            }
        }
    }

    /// <summary>
    /// Holds the header card's views; the adapter fills them in OnBindViewHolder.
    /// </summary>
    internal class RealestateAuctionHeaderVh : RecyclerView.ViewHolder
    {

        public CardView card;
        public TextView buildingNameText;
        public TextView timeLeftText;
        public TextView usefulAreaText;
        public TextView initialBidText;
        public TextView lastBidText;
        public TextView maxValueInfoText;

        public RealestateAuctionHeaderVh(View itemView) : base(itemView)
        {
            this.card = base.ItemView.FindViewById<CardView>(Resource.Id.Card);
            this.buildingNameText = base.ItemView.FindViewById<TextView>(Resource.Id.buildingNameText);
            this.timeLeftText = base.ItemView.FindViewById<TextView>(Resource.Id.timeLeftText);
            this.usefulAreaText = base.ItemView.FindViewById<TextView>(Resource.Id.usefulAreaText);
            this.initialBidText = base.ItemView.FindViewById<TextView>(Resource.Id.initialBidText);
            this.lastBidText = base.ItemView.FindViewById<TextView>(Resource.Id.lastBidText);
            this.maxValueInfoText = base.ItemView.FindViewById<TextView>(Resource.Id.maxValueInfoText);
        }
    }

    /// <summary>
    /// The adapter binds nothing to this card; it shows only what its layout contains.
    /// </summary>
    internal class RealestateAuctionFinishedVh : RecyclerView.ViewHolder
    {

        public CardView card;

        public RealestateAuctionFinishedVh(View itemView) : base(itemView)
        {
            this.card = base.ItemView.FindViewById<CardView>(Resource.Id.Card);
        }
    }

    /// <summary>
    /// Holds the views of one bid row.
    /// </summary>
    internal class RealestateAuctionRowVh : RecyclerView.ViewHolder
    {

        public CardView card;
        public TextView bidNumberText;
        public TextView bidDatetimeText;
        public TextView bidValueText;
        public TextView realstateNameText;

        public RealestateAuctionRowVh(View itemView) : base(itemView)
        {
            this.card = base.ItemView.FindViewById<CardView>(Resource.Id.Card);
            this.bidNumberText = base.ItemView.FindViewById<TextView>(Resource.Id.bidNumberText);
            this.bidDatetimeText = base.ItemView.FindViewById<TextView>(Resource.Id.bidDatetimeText);
            this.bidValueText = base.ItemView.FindViewById<TextView>(Resource.Id.bidValueText);
            this.realstateNameText = base.ItemView.FindViewById<TextView>(Resource.Id.realstateNameText);
        }
    }
}
