/*
 * Lists job roles in a recycler, one row per role showing its name and the description of its
 * first function. Rows whose role id is in a fixed set show a right arrow. A tap sends the row
 * position, which equals the item index, through OnRowClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using PriteMex.Models;
using Android.Content;
using Android.Views.Animations;

namespace PriteMex.Adapters
{
    class EmployeesRolesAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Role ids that show the arrow; any id outside this set hides it.
        /// </summary>
        static readonly int[] configurableRoles = { 1, 2, 7 };
        protected LayoutInflater inflater;

        Context context;
        List<Cargo> items;

        public Action<int> OnRowClick;

        public EmployeesRolesAdapter(Context context, List<Cargo> items) : base()
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = items[position];
            var viewHolder = holder as EmployeesRoleRowVh;

            viewHolder.descriptionText.Text = item.dcargo;
            // Only the first function is shown, so each role's funcoes must hold at least one
            // entry or indexing throws.
            viewHolder.roleFunctionText.Text = item.funcoes[0].descricao;

            // Visibility is set on both branches, so a recycled holder never keeps the arrow from
            // an earlier role.
            if (configurableRoles.Contains(item.id_cargo))
                viewHolder.arrowRightImg.Visibility = ViewStates.Visible;
            else
                viewHolder.arrowRightImg.Visibility = ViewStates.Gone;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = inflater.Inflate(Resource.Layout.employees_roles_row, parent, false);
            // OnRowClick is captured at holder creation and invoked without a null check, so it
            // has to be set before the list is laid out.
            return new EmployeesRoleRowVh(itemView, OnRowClick);
        }

        public override int ItemCount
        {
            get
            {
                return items.Count;
            }
        }
    }

    class EmployeesRoleRowVh : RecyclerView.ViewHolder
    {
        // Campos da Célula
        public TextView descriptionText { get; set; }
        public TextView roleFunctionText { get; set; }
        public ImageView arrowRightImg { get; set; }

        public EmployeesRoleRowVh(View itemView, Action<int> OnRowClickListener) : base(itemView)
        {
            descriptionText = itemView.FindViewById<TextView>(Resource.Id.employeesRoleRowDescriptionText);
            roleFunctionText = itemView.FindViewById<TextView>(Resource.Id.employeesRoleRowFunctionText);
            arrowRightImg = itemView.FindViewById<ImageView>(Resource.Id.employeesRoleRowArrowRightImg);

            itemView.Click += (sender, e) =>
            {
                var animation = new AlphaAnimation(1.0f, 0.8f);
                itemView.StartAnimation(animation);

                // No header exists, so LayoutPosition is used directly as the role index.
                OnRowClickListener.Invoke(LayoutPosition);
            };
        }
    }
}
