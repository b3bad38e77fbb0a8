/*
 * Shows employee offers for a business chain, one card per OfertaFuncionario. Binding fills the
 * name, the one-decimal rating, the offered role, the total monthly cost and a rounded avatar.
 * OnCardClick is passed to each holder when it is created, so it must be set before the list first
 * lays out. A tap on the whole row reports that row's layout position, which indexes items
 * directly because there is no header or placeholder.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class ChainEmployeesOffersAdapter : RecyclerView.Adapter
    {
        protected LayoutInflater inflater;
        Context context;
        List<OfertaFuncionario> items;

        public ChainEmployeesOffersAdapter(Context context, List<OfertaFuncionario> items)
        {
            this.context = context;
            this.items = items;
            this.inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as ChainEmployeesOffersRowVh;

            OfertaFuncionario offer = items[position];

            // Same cost rule as the chain employee list: salary plus the three extra amounts. For
            // example, 1500 + 300 + 120 + 200 gives 2120.
            double total_salario = offer.salario + offer.vr_previdencia + offer.vr_fgts + offer.vr_beneficios;

            vh.employeeNameText.Text = offer.dfuncionario;
            vh.ratingText.Text = offer.qualidade.ToString("N1"); //formata pra apenas uma casa decimal
            // Requires each offer to carry a non-null cargo, since its dcargo is read directly.
            vh.roleText.Text = offer.cargo.dcargo;
            vh.monthlyCostText.Text = MaskHelper.ToMoney(total_salario);
            // Avatar letters are the first two characters of the lowercased name, so names shorter
            // than two characters cannot be used here.
            Glide.With(context).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + offer.dfuncionario.ToLower().Substring(0, 2) + ".png?ssl=1")
                .Transform(new RoundedCorners(12))
                .Into(vh.employeeImg);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ChainEmployeesOffersRowVh(inflater.Inflate(Resource.Layout.chain_employee_offer_row, parent, false), OnCardClick);
        }

        /// <summary>
        /// Defers to the base implementation, which returns 0 for every position, so all rows share
        /// one view type.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return base.GetItemViewType(position);
        }

        public override int ItemCount { get { return items.Count; } }
        public Action OnBackBtnClick;
        public Action<int> OnCardClick;

    }

    class ChainEmployeesOffersRowVh : RecyclerView.ViewHolder
    {
        public ChainEmployeesOffersRowVh(View itemView, Action<int> OnRowClickListener) : base(itemView)
        {
            card = itemView.FindViewById<CardView>(Resource.Id.card);
            employeeImg = itemView.FindViewById<ImageView>(Resource.Id.employee_img);
            employeeNameText = itemView.FindViewById<TextView>(Resource.Id.employee_name_text);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.rating_text);
            roleText = itemView.FindViewById<TextView>(Resource.Id.role_text);
            monthlyCostText = itemView.FindViewById<TextView>(Resource.Id.monthly_cost_text);

            // The click is attached to the whole row view rather than an inner control, then
            // reports LayoutPosition after the alpha animation.
            itemView.Click += (e, i) => {
                itemView.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));
                OnRowClickListener(LayoutPosition);
            };
        }

        public CardView card { get; set; }
        public ImageView employeeImg { get; set; }
        public TextView employeeNameText { get; set; }
        public TextView ratingText { get; set; }
        public TextView roleText { get; set; }
        public TextView monthlyCostText { get; set; }
    }
}
