/*
 * Lists credit-line offers below a credit score card. Position 0 is always the score card, and
 * every later position p shows items[p - 1]. This is why ItemCount adds one and the offer holder
 * subtracts one before reporting a tap through OnCardClick. Each offer row binds the line's terms
 * and bank name, and Glide loads a rounded bank icon whose address is built from the bank name.
 * UpdateItems swaps both the list and the score without telling the RecyclerView.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using AndroidX.CardView.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Android.App;

using PriteMex.Models;
using AndroidX.Fragment.App;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;

namespace PriteMex.Adapters
{
    class ServicesLoansOffersAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The score card type. It only ever appears at position 0.
        /// </summary>
        public static readonly int SCORE_VIEW = 0;
        public static readonly int OFFER_VIEW = 1;
        /// <summary>
        /// Captured when offer holders are created, so it must be set before the list is first laid
        /// out.
        /// </summary>
        public Action<int> OnCardClick;
        protected LayoutInflater inflater;
        Context context;
        List<LinhaCreditoEmprestimo> items;
        int score_credito;


        public ServicesLoansOffersAdapter(Context context, List<LinhaCreditoEmprestimo> items, int score_credito)
        {
            this.context = context;
            this.items = items;
            this.score_credito = score_credito;

            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Nothing on screen changes until the caller notifies the RecyclerView. After that the
        /// score card and the rows are bound again from the new values.
        /// </summary>
        public void UpdateItems(List<LinhaCreditoEmprestimo> items, int score_credito)
        {
            this.items = items;
            this.score_credito = score_credito;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is ServicesLoansScoreVh)
            {
                var vh = holder as ServicesLoansScoreVh;
                vh.scoreText.Text = score_credito.ToString();

                // Three colour bands: 349 or less is red, 700 or more is blue, and 350 to 699 is
                // yellow-green. For example, a score of 500 is yellow-green.
                if (score_credito <= 349)
                {
                    vh.scoreText.SetTextColor(Color.Red);
                }
                else if (score_credito >= 700)
                {
                    vh.scoreText.SetTextColor(Color.Blue);
                }
                else
                {
                    vh.scoreText.SetTextColor(Color.YellowGreen);
                }
            }
            else
            {
                var vh = holder as ServicesLoansOffersVh;
                // The score card takes position 0, so position 1 shows items[0].
                var item = this.items[position - 1];

                vh.lineNameText.Text = item.dproduto;
                vh.feePercentText.Text = item.perc_taxa_parcela.ToString("N2") + "%";
                // Both ends of the installment range are shown, such as "6 to 24 rounds", even
                // when they are equal.
                vh.termText.Text = item.min_qtde_parcelas.ToString() + " to " + item.max_qtde_parcelas.ToString() + " rounds";
                vh.creditValueText.Text = Helpers.MaskHelper.ToMoney(item.min_vr_credito, 10000) + " to " + Helpers.MaskHelper.ToMoney(item.max_vr_credito, 10000);
                vh.requireGuaranteeText.Text = item.garantia_recebiveis == 1 ? "Yes" : "No";
                vh.bankNameText.Text = item.dbanco;

                // The icon key is the first two letters of dbanco in lowercase, so dbanco must
                // have at least two characters or Substring throws. Glide rounds the image corners
                // with a radius of 12 pixels.
                Glide.With(context).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + item.dbanco.ToLower().Substring(0, 2) + ".png?ssl=1").Transform(new RoundedCorners(12)).Into(vh.bankIconImg);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Any type other than SCORE_VIEW gets the offer card layout.
            if (viewType == SCORE_VIEW)
            {
                var itemView = inflater.Inflate(Resource.Layout.credit_lines_score_view, parent, false);
                return new ServicesLoansScoreVh(itemView);
            }
            else
            {
                var itemView = inflater.Inflate(Resource.Layout.credit_lines_card_view, parent, false);
                return new ServicesLoansOffersVh(itemView, OnCardClick);
            }
        }

        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return SCORE_VIEW;
            }
            return OFFER_VIEW;
        }

        /// <summary>
        /// With four offers the count is 5: the score card at 0 and the offers at 1 to 4.
        /// </summary>
        public override int ItemCount => items.Count + 1; // to increment credit score view
    }

    class ServicesLoansScoreVh : RecyclerView.ViewHolder
    {
        public TextView scoreText;

        public ServicesLoansScoreVh(View itemView) : base(itemView)
        {
            scoreText = this.ItemView.FindViewById<TextView>(Resource.Id.creditScore_textView);
        }
    }

    class ServicesLoansOffersVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView lineNameText,
            feePercentText,
            termText,
            creditValueText,
            requireGuaranteeText;
        public ImageView bankIconImg;
        public TextView bankNameText;

        public ServicesLoansOffersVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = this.ItemView.FindViewById<CardView>(Resource.Id.card_view);
            lineNameText = this.ItemView.FindViewById<TextView>(Resource.Id.creditLine_name_textView);
            termText = this.ItemView.FindViewById<TextView>(Resource.Id.term_textView);
            feePercentText = this.ItemView.FindViewById<TextView>(Resource.Id.fee_perc_textView);
            creditValueText = this.ItemView.FindViewById<TextView>(Resource.Id.credit_value_textView);
            requireGuaranteeText = this.ItemView.FindViewById<TextView>(Resource.Id.requireGuarantee_textView);
            bankIconImg = this.ItemView.FindViewById<ImageView>(Resource.Id.bank_icon_img);
            bankNameText = this.ItemView.FindViewById<TextView>(Resource.Id.bank_name_textView);

            card.Click += (e, i) =>
            {
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, (float)0.8));
                // Subtracts one for the score card, so the callback receives the index into items.
                cardClickListener(this.Position - 1);
            };
        }
    }
}
