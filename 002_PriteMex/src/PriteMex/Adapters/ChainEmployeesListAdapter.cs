/*
 * Lists the roles of a business chain, one row per role. Each row shows either the employee
 * holding the role or a hire button. The three click actions are public fields that
 * OnCreateViewHolder hands to each new holder, and each holder keeps the delegate value it
 * received. They must therefore be assigned before the RecyclerView creates holders. Every
 * callback receives the row's layout position, which indexes the same items list the row was bound
 * from.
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
using PriteMex.Helpers;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class ChainEmployeesListAdapter : RecyclerView.Adapter
    {
        public Action<int> OnHireBtnClick;
        public Action<int> OnManageEmployeeBtnClick;
        public Action<int> OnEmployeeFunctionBtnClick;
        
        protected LayoutInflater inflater;

        Context context;
        List<CargoRede> items;

        public ChainEmployeesListAdapter(Context context, List<CargoRede> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var rowData = items[position];
            var vh = holder as ChainEmployeesRowVh;

            vh.roleTitleText.Text = rowData.dcargo;
            vh.roleFunctionText.Text = rowData.descricao;

            if (rowData.funcionario != null)
            {
                // Monthly cost is the sum of four employee amounts. For example, 2000 + 400 + 160
                // + 300 gives 2860, which MaskHelper.ToMoney then formats.
                double total_salario = rowData.funcionario.salario + rowData.funcionario.vr_previdencia + rowData.funcionario.vr_fgts + rowData.funcionario.vr_beneficios;

                vh.employeeNameText.Text = rowData.funcionario.dfuncionario;
                vh.ratingText.Text = rowData.funcionario.qualidade.ToString("N1"); //formata pra apenas uma casa decimal
                vh.roleText.Text = rowData.dcargo;
                vh.monthlyCostText.Text = MaskHelper.ToMoney(total_salario);
                // The avatar image address is built from the first two lowercased letters of the
                // employee name, so "Maria" gives "ma". Substring(0, 2) needs a name of at least
                // two characters. The image is drawn with corners rounded at a 12-pixel radius.
                Glide.With(context).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + rowData.funcionario.dfuncionario.ToLower().Substring(0, 2) + ".png?ssl=1")
                    .Transform(new RoundedCorners(12))
                    .Into(vh.employeeImg);
                // Both the card and the hire button are set on every bind, because holders are
                // recycled between filled and vacant roles. A role with no employee shows only the
                // hire button.
                vh.card.Visibility = ViewStates.Visible;
                vh.hireBtn.Visibility = ViewStates.Gone;
            }
            else
            {
                vh.card.Visibility = ViewStates.Gone;
                vh.hireBtn.Visibility = ViewStates.Visible;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Every row uses the same layout, and the current values of the three action fields
            // are captured here.
            return new ChainEmployeesRowVh(inflater.Inflate(Resource.Layout.business_chain_employee_row, parent, false), OnHireBtnClick, OnManageEmployeeBtnClick, OnEmployeeFunctionBtnClick);
        }

        public override int ItemCount { get { return items.Count; } }

    }

    class ChainEmployeesRowVh : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Three listeners are passed in at construction rather than read later from the adapter.
        /// </summary>
        public ChainEmployeesRowVh(View itemView, Action<int> OnHireBtnClickListener, Action<int> OnManageEmployeeClickListener, Action<int> OnEmployeeFunctionClickListener) : base(itemView)
        {
            roleTitleText = itemView.FindViewById<TextView>(Resource.Id.role_title_text);
            roleFunctionText = itemView.FindViewById<TextView>(Resource.Id.role_function_text);
            hireBtn = itemView.FindViewById<LinearLayout>(Resource.Id.hire_btn);

            card = itemView.FindViewById<CardView>(Resource.Id.card);
            employeeImg = itemView.FindViewById<ImageView>(Resource.Id.employee_img);
            employeeNameText = itemView.FindViewById<TextView>(Resource.Id.employee_name_text);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.rating_text);
            roleText = itemView.FindViewById<TextView>(Resource.Id.role_text);
            monthlyCostText = itemView.FindViewById<TextView>(Resource.Id.monthly_cost_text);
            manageEmployeeBtn = itemView.FindViewById<TextView>(Resource.Id.manage_employee_btn);
            employeeFunctionBtn = itemView.FindViewById<TextView>(Resource.Id.employee_fn_btn);

            // Each tap plays an alpha animation from 1 to 0.8, then reports LayoutPosition, the
            // holder's current place in the layout.
            hireBtn.Click += (e, i) => {
                hireBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));
                OnHireBtnClickListener(LayoutPosition);
            };

            manageEmployeeBtn.Click += (e, i) => {
                manageEmployeeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));
                OnManageEmployeeClickListener(LayoutPosition);
            };

            employeeFunctionBtn.Click += (e, i) => {
                employeeFunctionBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));
                OnEmployeeFunctionClickListener(LayoutPosition);
            };
        }

        public TextView roleTitleText { get; set; }
        public TextView roleFunctionText { get; set; }
        public LinearLayout hireBtn { get; set; }

        public CardView card { get; set; }
        public ImageView employeeImg { get; set; }
        public TextView employeeNameText { get; set; }
        public TextView ratingText { get; set; }
        public TextView roleText { get; set; }
        public TextView monthlyCostText { get; set; }
        public TextView manageEmployeeBtn { get; set; }
        public TextView employeeFunctionBtn { get; set; }
    }

}
