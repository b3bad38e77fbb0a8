/*
 * Shows employee offers as a flat recycler list with no header, so adapter positions equal item
 * indexes. Each row shows the same figures as an employee row: name, one-decimal rating, role,
 * avatar and the summed monthly cost. A tap anywhere on the row sends its position through
 * OnCardClick.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class EmployeesOffersAdapter : RecyclerView.Adapter
    {
        protected LayoutInflater inflater;

        Context context;
        List<OfertaFuncionario> items;

        public Action OnBackBtnClick;
        public Action<int> OnCardClick;

        public EmployeesOffersAdapter(Context context, List<OfertaFuncionario> items) : base()
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Replaces the list reference without notifying, so the caller must refresh the adapter
        /// afterwards.
        /// </summary>
        public void UpdateItems(List<OfertaFuncionario> items)
        {
            this.items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as EmployeesOffersRowVh;
            var item = items[position];
            // Same total as the employee list: salary plus the three charges, so 1000 + 200 + 80 +
            // 120 shows as 1400.
            double totalSalary = item.salario + item.vr_previdencia + item.vr_fgts + item.vr_beneficios;

            viewHolder.employeeNameText.Text = item.dfuncionario;
            viewHolder.ratingText.Text = item.qualidade.ToString("N1");
            viewHolder.roleText.Text = item.cargo.dcargo;
            viewHolder.monthlyCostText.Text = MaskHelper.ToMoney(totalSalary, 99999d, false, "$ ");

            Glide.With(context)
                 .Load($"https://i0.wp.com/cdn.auth0.com/avatars/{item.dfuncionario.ToLower().Substring(0, 2)}.png?ssl=1")
                 .Transform(new RoundedCorners(12))
                 .Into(viewHolder.employeeImg);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = inflater.Inflate(Resource.Layout.employees_offers_row, parent, false);
            // OnCardClick is captured here and invoked without a null check, so it must be
            // assigned before rows are created.
            return new EmployeesOffersRowVh(itemView, OnCardClick);
        }

        public override int GetItemViewType(int position)
        {
            // Every position gets the base type, so all rows share one holder kind.
            return base.GetItemViewType(position);
        }

        public override int ItemCount
        {
            get
            {
                return items.Count;
            }
        }
    }

    class EmployeesOffersRowVh : RecyclerView.ViewHolder
    {
        // Campos da Célula
        public AndroidX.CardView.Widget.CardView card { get; set; }
        public ImageView employeeImg { get; set; }
        public TextView employeeNameText { get; set; }
        public TextView ratingText { get; set; }
        public TextView roleText { get; set; }
        public TextView monthlyCostText { get; set; }
        public EmployeesOffersRowVh(View itemView, Action<int> OnRowClickListener) : base(itemView)
        {
            // ItemView is the base holder's view, the same object as itemView, so the card lookup
            // uses the same row.
            card = ItemView.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.employeesOffersRowCard);
            employeeImg = itemView.FindViewById<ImageView>(Resource.Id.employeesOffersRowImg);
            employeeNameText = itemView.FindViewById<TextView>(Resource.Id.employeesOffersRowNameText);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.employeesOffersRowGradeText);
            roleText = itemView.FindViewById<TextView>(Resource.Id.employeesOffersRowRoleText);
            monthlyCostText = itemView.FindViewById<TextView>(Resource.Id.employeesOffersRowSalaryText);

            itemView.Click += (sender, e) =>
            {
                var animation = new AlphaAnimation(1.0f, 0.8f);
                itemView.StartAnimation(animation);

                // There is no header, so LayoutPosition is passed unchanged as the offer index.
                OnRowClickListener.Invoke(LayoutPosition);
            };
        }
    }
}
