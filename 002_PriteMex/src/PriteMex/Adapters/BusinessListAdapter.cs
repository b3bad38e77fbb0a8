/*
 * Feeds a RecyclerView that lists company chains. Position 0 is always a header with back and add
 * buttons. The other positions show one card per RedeEmpresa, or a single empty-state view when
 * the list is empty. Each card shows the chain's active Empresa, chosen by empresa_ativa_idx.
 * Chains with more than one company also get a horizontal nested list, and picking a company there
 * rewrites that index and rebinds everything. The header shifts every row by one position, so
 * GetItemViewType, ItemCount and OnBindViewHolder must agree on that shift.
 */
using System;
using System.Collections.Generic;

using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Core.Content;
using PriteMex.Helpers;
using PriteMex.Models;
using Orientation = Microcharts.Orientation;
using SkiaSharp;

namespace PriteMex.Adapters
{
    class BusinessListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type codes for the header and the empty state. Data rows fall through to the base
        /// implementation, which returns 0, so neither code may be 0.
        /// </summary>
        private readonly int HEADER_VIEW = 1;
        private readonly int EMPTY_LIST_VIEW = 2;

        /// <summary>
        /// These callbacks are handed to view holders when the holders are created, so they must be
        /// assigned before the RecyclerView first lays out. A delegate assigned later does not
        /// reach holders that already exist.
        /// </summary>
        public Action OnBackBtnClick;
        public Action OnAddBtnClick;
        public Action<int> OnCardClick;

        protected LayoutInflater inflater;

        Context context;

        List<RedeEmpresa> items;

        public BusinessListAdapter(Context context, List<RedeEmpresa> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Only swaps the list reference. Nothing here asks the RecyclerView to redraw, so the
        /// caller has to notify the adapter afterwards.
        /// </summary>
        public void UpdateItems(List<RedeEmpresa> items)
        {
            this.items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is BusinessListRowVh)
            {
                BusinessListRowVh vh = holder as BusinessListRowVh;
                // Rows start at position 1 because position 0 is the header, so position 1 maps to
                // items[0]. The empty-state view never reaches this branch because it is not a row
                // holder.
                RedeEmpresa item = this.items[position - 1];
                // Shows the active member of the chain, so empresa_ativa_idx must be a valid index
                // into empresas.
                Empresa company = item.empresas[item.empresa_ativa_idx];

                // Only the first card shows the header background, which visually joins that card
                // to the header above it.
                vh.headerBg.Visibility = position == 1 ? ViewStates.Visible : ViewStates.Invisible;
                vh.card.Visibility = ViewStates.Visible;

                vh.nameText.Text = company.nome_fantasia;
                vh.segmentText.Text = company.dsegmento + " / " + company.dramo_atividade;
                if (company.avaliacao_geral.HasValue)
                {
                    // N1 keeps one decimal, so 4.25 is shown as 4.3, formatted with the current
                    // culture.
                    vh.ratingText.Text = ((float)company.avaliacao_geral.Value).ToString("N1");
                }
                else
                {
                    vh.ratingText.Text = "N/A";
                }
                // Pads to at least two digits: 7 becomes "07", while 12 or 150 stay unchanged.
                vh.employeeCountText.Text = company.qtde_funcionarios.ToString().PadLeft(2, '0');
                vh.buildAreaText.Text = company.area_util_construida.ToString() + " m²";
                vh.regionText.Text = company.dregiao;
                vh.valuationText.Text = MaskHelper.ToMoney(company.valuation, 100000, false, "$ ");
                vh.balanceText.Text = MaskHelper.ToMoney(company.dinheiro, 100000, false, "$ ");


                // Hidden first so that a recycled holder does not keep the status of the chain it
                // showed before.
                vh.statusLayout.Visibility = ViewStates.Gone;
                if (company.status_type != null)
                {
                    if (company.status_type == "warning")
                    {
                        vh.statusIcon.SetImageResource(Resource.Drawable.exclamation_triangle_fill);
                        vh.statusIcon.SetColorFilter(new Color(ContextCompat.GetColor(this.context, Resource.Color.primary_orange)));
                        vh.statusText.SetTextColor(new Color(ContextCompat.GetColor(this.context, Resource.Color.primary_orange)));
                    }
                    else if (company.status_type == "danger")
                    {
                        vh.statusIcon.SetImageResource(Resource.Drawable.exclamation_diamond_fill);
                        vh.statusIcon.SetColorFilter(new Color(ContextCompat.GetColor(this.context, Resource.Color.primary_red)));
                        vh.statusText.SetTextColor(new Color(ContextCompat.GetColor(this.context, Resource.Color.primary_red)));
                    }

                    vh.statusText.Text = company.status_msg;
                    vh.statusLayout.Visibility = ViewStates.Visible;
                }

                // A new nested adapter is created on every bind. Selecting a company in it stores
                // the index on the shared RedeEmpresa item and rebinds the whole list, so the card
                // switches to that company.
                if (item.empresas.Count > 1)
                {
                    BusinessChainListAdapter adapter = new BusinessChainListAdapter(this.context, item.empresas, item.empresa_ativa_idx);
                    adapter.OnItemClick += (pos) =>
                    {
                        item.empresa_ativa_idx = pos;
                        NotifyDataSetChanged();
                    };
                    adapter.OnManageChainClick += (pos) =>
                    {
                        // The context is cast to Activity here, so this adapter must be built with
                        // an Activity context. The chain is saved on the stored user before
                        // ManageChainActivity starts.
                        LoginHelper loginHelper = new LoginHelper((Activity)this.context);
                        Usuario usuario = loginHelper.GetUsuario();
                        usuario.rede = item;
                        loginHelper.SetUsuario(usuario, true);

                        Intent intent = new Intent(this.context, typeof(Activities.ManageChainActivity));
                        this.context.StartActivity(intent);
                    };
                    vh.chainList.SetLayoutManager(new LinearLayoutManager(this.context, LinearLayoutManager.Horizontal, false));
                    vh.chainList.SetAdapter(adapter);

                    vh.chainLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.chainLayout.Visibility = ViewStates.Gone;
                }

                FrameLayout.LayoutParams layoutParams = (FrameLayout.LayoutParams)vh.card.LayoutParameters;
                // Because of the header offset, the last row sits at position items.Count. With 3
                // items, positions 1 to 3 are rows, and position 3 gets the 300 bottom margin to
                // leave room at the end while the others get 39. The card's parent must be a
                // FrameLayout for this cast to work.
                layoutParams.BottomMargin = position == this.items.Count ? 300 : 39;
                vh.card.LayoutParameters = layoutParams;
            }
        }

        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == this.HEADER_VIEW)
            {
                // Passing false for attachToRoot lets the RecyclerView attach the view itself.
                View view = this.inflater.Inflate(Resource.Layout.businesslist_header, parent, false);
                BusinessListHeaderVh vh = new BusinessListHeaderVh(view, this.OnBackBtnClick, this.OnAddBtnClick);
                return vh;
            }
            else if (viewType == this.EMPTY_LIST_VIEW)
            {
                View view = this.inflater.Inflate(Resource.Layout.businesslist_empty, parent, false);
                BusinessListEmptyVh vh = new BusinessListEmptyVh(view);
                return vh;
            }
            else
            {

                View view = this.inflater.Inflate(Resource.Layout.businesslist_row, parent, false);
                BusinessListRowVh vh = new BusinessListRowVh(view, this.OnCardClick);
                return vh;
            }
        }

        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return this.HEADER_VIEW;
            }
            // ItemCount is 2 for an empty list (header plus empty view) and items.Count + 1
            // otherwise. So on an empty list, position 1 is the only position that reaches this
            // check.
            if (this.items.Count == 0)
            {
                return this.EMPTY_LIST_VIEW;
            }
            return base.GetItemViewType(position);
        }

        // Return the size of your dataset (invoked by the layout manager)
        public override int ItemCount => this.items.Count == 0 ? 2 : this.items.Count + 1;


    }

    /// <summary>
    /// Holder for the empty-state layout. It binds nothing and handles no clicks.
    /// </summary>
    class BusinessListEmptyVh : RecyclerView.ViewHolder
    {
        public BusinessListEmptyVh(View itemView) : base(itemView)
        {
        }

    }

    /// <summary>
    /// Header holder. Either button may be missing from the layout, in which case it gets no click
    /// handler. Where a button exists, its listener is invoked without a check, so that listener
    /// has to be non-null.
    /// </summary>
    class BusinessListHeaderVh : RecyclerView.ViewHolder
    {
        public ImageView backBtn { get; set; }
        public ImageView addBtn { get; set; }
        public ImageView chainBtn { get; set; }
        public BusinessListHeaderVh(View itemView, Action backBtnClickListener, Action addBtnClickListener) : base(itemView)
        {
            this.backBtn = itemView.FindViewById<ImageView>(Resource.Id.backBtn);
            this.addBtn = itemView.FindViewById<ImageView>(Resource.Id.addBtn);

            if (this.backBtn != null)
            {
                this.backBtn.Click += (e, i) => {
                    // Fades from full to 0.8 opacity as click feedback, then runs the callback.
                    this.backBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                    backBtnClickListener();
                };
            }
            if (this.addBtn != null)
            {
                this.addBtn.Click += (e, i) => {
                    this.addBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                    addBtnClickListener();
                };
            }
        }
    }
}
