/*
 * Lists a company's employees in a recycler with a header at position 0 and one row per employee
 * after it. The header holds a hire button and an empty-list message. Each row shows name, rating,
 * role, avatar and the employee's full monthly cost. Taps go out through OnHireBtnClick and
 * OnRowClick, and row positions are shifted back by one so callers get item indexes.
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
    class EmployeesListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Position 0 is always HEADER_VIEW and every other position is ROW_VIEW;
        /// OnCreateViewHolder sends every non-header type to a row holder.
        /// </summary>
        private static readonly int HEADER_VIEW = 1;
        private static readonly int ROW_VIEW = 2;

        /// <summary>
        /// Handed to holders in OnCreateViewHolder and invoked without a null check, so both must
        /// be set before the first layout.
        /// </summary>
        public Action OnHireBtnClick;
        public Action<int> OnRowClick;

        protected LayoutInflater inflater;

        Context context;
        List<Funcionario> items;

        public EmployeesListAdapter(Context context, List<Funcionario> items) : base()
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Swaps the list reference only; the caller has to notify the adapter for the rows and the
        /// empty message to refresh.
        /// </summary>
        public void UpdateItems(List<Funcionario> items)
        {
            this.items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is EmployeesHeaderVh)
            {
                var headerViewHolder = holder as EmployeesHeaderVh;
                // The message is visible only when there are no employees, which is the case where
                // the header is the only row.
                headerViewHolder.emptyListText.Visibility = items.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                var item = items[position - 1];
                var viewHolder = holder as EmployeesRowVh;

                // The monthly cost is salary plus the three charges. For example, 1000 + 200 + 80
                // + 120 gives 1400, which is then formatted with a "$ " prefix.
                double totalSalary = item.salario + item.vr_previdencia + item.vr_fgts + item.vr_beneficios;

                viewHolder.employeeNameText.Text = item.dfuncionario;
                // "N1" gives one decimal, so a rating of 4.25 displays as about 4.3, with
                // separators from the current culture.
                viewHolder.ratingText.Text = item.qualidade.ToString("N1");
                // cargo must be set on every employee, because its description is read directly.
                viewHolder.roleText.Text = item.cargo.dcargo;
                viewHolder.monthlyCostText.Text = MaskHelper.ToMoney(totalSalary, 99999d, false, "$ ");

                Glide.With(context)
                     .Load($"https://i0.wp.com/cdn.auth0.com/avatars/{item.dfuncionario.ToLower().Substring(0, 2)}.png?ssl=1")
                     .Transform(new RoundedCorners(12))
                     .Into(viewHolder.employeeImg);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == HEADER_VIEW)
            {
                var itemView = inflater.Inflate(Resource.Layout.employees_header, parent, false);
                return new EmployeesHeaderVh(itemView, OnHireBtnClick);
            }
            else
            {
                var itemView = inflater.Inflate(Resource.Layout.employees_row, parent, false);
                return new EmployeesRowVh(itemView, OnRowClick);
            }
        }

        public override int ItemCount
        {
            get
            {
                // One more than the employee count, to leave room for the header.
                return items.Count + 1;
            }
        }

        public override int GetItemViewType(int position)
        {
            if (position == 0)
                return HEADER_VIEW;
            else
                return ROW_VIEW;
        }
    }

    class EmployeesHeaderVh : RecyclerView.ViewHolder
    {
        // Campos da Célula
        public LinearLayout hireBtn { get; set; }
        public TextView emptyListText { get; set; }
        public EmployeesHeaderVh(View itemView, Action OnHireBtnClickListener) : base(itemView)
        {
            hireBtn = itemView.FindViewById<LinearLayout>(Resource.Id.employeesHeaderHireBtn);
            emptyListText = itemView.FindViewById<TextView>(Resource.Id.employeesHeaderEmptyContentText);

            hireBtn.Click += (sender, e) =>
            {
                var animation = new AlphaAnimation(1.0f, 0.8f);
                hireBtn.StartAnimation(animation);

                OnHireBtnClickListener.Invoke();
            };
        }
    }

    class EmployeesRowVh : RecyclerView.ViewHolder
    {
        // Campos da Célula
        public ImageView employeeImg { get; set; }
        public TextView employeeNameText { get; set; }
        public TextView ratingText { get; set; }
        public TextView roleText { get; set; }
        public TextView monthlyCostText { get; set; }

        public EmployeesRowVh(View itemView, Action<int> OnRowClickListener) : base(itemView)
        {
            employeeImg = itemView.FindViewById<ImageView>(Resource.Id.employeesRowImg);
            employeeNameText = itemView.FindViewById<TextView>(Resource.Id.employeesRowNameText);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.employeesRowGradeText);
            roleText = itemView.FindViewById<TextView>(Resource.Id.employeesRowRoleText);
            monthlyCostText = itemView.FindViewById<TextView>(Resource.Id.employeesRowSalaryText);

            itemView.Click += (sender, e) =>
            {
                var animation = new AlphaAnimation(1.0f, 0.8f);
                itemView.StartAnimation(animation);

                // Minus one turns the adapter position into the index in items.
                OnRowClickListener.Invoke(LayoutPosition - 1);
            };
        }
    }
}
