/*
 * Shows credit-line payment options as cards in a RecyclerView, one card per
 * LinhaCreditoFormaPagto. OnCreateViewHolder inflates a single layout and hands the current
 * OnCardClick delegate to each PaymentMethodsOffersVh, which reports taps by position.
 * OnBindViewHolder fills the card's texts and loads a bank icon through Glide. The list is held by
 * reference and swapped through UpdateItems.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Models;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using Android.Widget;

namespace PriteMex.Adapters
{
    internal class PaymentsMethodsOffersAdapter : RecyclerView.Adapter
    {

        // Event handler for item clicks:
        public Action<int> OnCardClick;

        List<LinhaCreditoFormaPagto> items;
        protected LayoutInflater inflater;
        Context context;

        public PaymentsMethodsOffersAdapter(Context context, List<LinhaCreditoFormaPagto> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Only swaps the reference; nothing here notifies the RecyclerView, so a Notify call is
        /// needed for the new list to show.
        /// </summary>
        public void UpdateItems(List<LinhaCreditoFormaPagto> items)
        {
            this.items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            PaymentMethodsOffersVh vh = holder as PaymentMethodsOffersVh;
            var item = items[position];

            // Zero-pads the product id to five digits, e.g. 42 becomes "Line #00042".
            vh.lineNameText.Text = $"Line #{item.id_produto_financeiro.ToString().PadLeft(5, '0')}";
            // N2 gives two decimals in the current culture, e.g. 1.5 shows as "1.50%".
            vh.bankFeeText.Text = item.perc_taxa_parcela.ToString("N2") + "%";
            // A maximum of 1 installment reads as a cash payment; any other count, e.g. 12, reads
            // as "Up to 12 rounds".
            vh.installmentsText.Text = (item.max_qtde_parcelas == 1 ? $"In cash" : $"Up to {item.max_qtde_parcelas} rounds");

            vh.bankNameText.Text = item.dbanco;
            // The icon URL is built from the first two lowercase letters of dbanco, so the name
            // needs at least two characters; Glide rounds the corners by 12 pixels and loads the
            // image into the view asynchronously.
            Glide.With(context).Load($"https://i0.wp.com/cdn.auth0.com/avatars/{item.dbanco.ToLower().Substring(0,2)}.png?ssl=1")
                                .Transform(new RoundedCorners(12))
                                .Into(vh.bankIconImg);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = inflater.Inflate(Resource.Layout.adaptor_formaspagtos, parent, false);
            PaymentMethodsOffersVh vh = new PaymentMethodsOffersVh(itemView, OnCardClick);
            return vh;
        }

        /// <summary>
        /// One layout only, so the view type is constant.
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
    /// Holds the views of one payment card and wires its tap to the listener passed in.
    /// </summary>
    internal class PaymentMethodsOffersVh : RecyclerView.ViewHolder
    {

        public CardView card;
        public TextView lineNameText;
        public TextView installmentsText;
        public TextView bankFeeText;
        public ImageView bankIconImg;
        public TextView bankNameText;

        public PaymentMethodsOffersVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            this.card = base.ItemView.FindViewById<CardView>(Resource.Id.Card);
            this.lineNameText = base.ItemView.FindViewById<TextView>(Resource.Id.lineNameText);
            this.installmentsText = base.ItemView.FindViewById<TextView>(Resource.Id.installmentsText);
            this.bankFeeText = base.ItemView.FindViewById<TextView>(Resource.Id.bankFeeText);
            this.bankIconImg = base.ItemView.FindViewById<ImageView>(Resource.Id.bankIconImg);
            this.bankNameText = base.ItemView.FindViewById<TextView>(Resource.Id.bankNameText);

            this.card.Click += (e, i) =>
            {
                this.card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                // base.Position is the holder's current position, which equals the index into
                // items because this list has no header row.
                cardClickListener(base.Position);
            };
        }
    }
}
