/*
 * Feeds a RecyclerView with a realtime activity feed laid out as one header row, then one row per
 * event, then a footer. The header at position 0 shows the round number and a horizontal boost
 * list whose taps open a coloured dialog. Positions 1..N map to items[position-1], and position
 * N+1 is the footer, which exists only when there are events. GetItemViewType and ItemCount encode
 * this layout, OnCreateViewHolder inflates the matching holder, and OnBindViewHolder fills it.
 * Each event row picks its text from the first of the event's detail objects that is set.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using PriteMex.Models;
using PriteMex.Helpers;
using Android.Text;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Runtime;
using AndroidX.Core.Content;
using Android.Views.Animations;
using Bumptech.Glide;

namespace PriteMex.Adapters
{
    class RealtimeEventsListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View-type codes returned by GetItemViewType and matched in OnCreateViewHolder;
        /// EVENT_VIEW is the fallback in both.
        /// </summary>
        public static readonly int SECTION_VIEW = 1;
        public static readonly int EVENT_VIEW = 2;
        public static readonly int FOOTER_VIEW = 3;

        /// <summary>
        /// Row-click callback handed to each event holder as it is created; it receives the adapter
        /// position, which is one more than the item index.
        /// </summary>
        public Action<int> OnEventClick;

        protected LayoutInflater inflater;
        Context context;
        List<AtividadeEmpresa> items;
        List<Boost> boosts;
        int round;

        public RealtimeEventsListAdapter(Context context, List<AtividadeEmpresa> items, List<Boost> boosts, int round)
        {
            this.context = context;
            this.items = items;
            this.boosts = boosts;
            this.round = round;

            inflater = LayoutInflater.FromContext(this.context);
        }

        /// <summary>
        /// Swaps the backing lists and round number but raises no change notification, so the rows
        /// change only once the RecyclerView is told to rebind.
        /// </summary>
        public void UpdateItems(List<AtividadeEmpresa> items, List<Boost> boosts, int round)
        {
            this.items = items;
            this.boosts = boosts;
            this.round = round;
        }

        #region STANDARD METHODS

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is RealtimeEventsSectionVh)
            {
                var vh = holder as RealtimeEventsSectionVh;

                // A fresh boost adapter is built on every bind of the header row, so the nested
                // list reflects the boosts list held at that moment.
                var adapter = new BoostListAdapter(context, boosts);
                adapter.ItemClick += (s, pos) => {
                    var b = boosts[pos];

                    var dialog = new Dialog(context);
                    dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                    dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    dialog.SetContentView(Resource.Layout.custom_dialog_boost);
                    dialog.SetCancelable(true);
                    dialog.Show();

                    // The content views exist only after SetContentView, so these lookups must
                    // come after it.
                    var rootLayout = dialog.FindViewById<LinearLayout>(Resource.Id.root_layout);
                    var imgIcon = dialog.FindViewById<ImageView>(Resource.Id.dialog_icon);
                    var txtMsg = dialog.FindViewById<TextView>(Resource.Id.dialog_msg);
                    var txtTitle = dialog.FindViewById<TextView>(Resource.Id.dialog_title);

                    // The title is dboost followed directly by the word Boost or Drop, with no
                    // separator added; is_boost also picks the green boost or red drop visuals
                    // below.
                    txtTitle.Text = b.dboost + (b.is_boost ? "Boost" : "Drop");
                    txtMsg.Text = b.texto;

                    if (b.is_boost)
                    {
                        imgIcon.SetImageDrawable(ContextCompat.GetDrawable(context, Resource.Drawable.ic_boost_icon));
                        rootLayout.Background = ContextCompat.GetDrawable(context, Resource.Drawable.round_green_dialog);
                    }
                    else
                    {
                        imgIcon.SetImageDrawable(ContextCompat.GetDrawable(context, Resource.Drawable.ic_drop_icon));
                        rootLayout.Background = ContextCompat.GetDrawable(context, Resource.Drawable.round_red_dialog);
                    }
                };

                vh.boostsRv.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                vh.boostsRv.SetAdapter(adapter);

                vh.roundText.Text = "Round " + round.ToString();
            }
            else if (holder is RealtimeEventsFooterVh)
            {
                var vh = holder as RealtimeEventsFooterVh;
                // The footer's history button is hidden on every bind.
                vh.eventsHistoryBtn.Visibility = ViewStates.Gone;
            }
            else
            {
                // Position 0 is the header, so event rows are shifted by one: position 1 shows
                // items[0].
                var newPos = position - 1;
                var e = items[newPos];

                var vh = holder as RealtimeEventsRowVh;
                // Holders are recycled, so the optional image and employee header are reset to
                // Gone first; only the branches that have that data make them visible again.
                vh.imageView.Visibility = ViewStates.Gone;
                vh.employeeHeaderLayout.Visibility = ViewStates.Gone;

                // Only the first non-null detail object is shown, checked in the order visit,
                // sale, brokerage, loan; anything else falls back to the plain activity text.
                if (e.visita != null)
                {
                    // A count of 1 reads "1 new visitor"; any other count, such as 3, reads "3
                    // visitors".
                    var visitas = e.visita.qtde_visitantes == 1 ? "1 new visitor" : e.visita.qtde_visitantes.ToString() + " visitors";
                    vh.descriptionText.Text = visitas + " in your business.";
                }
                else if (e.venda != null)
                {
                    // The unit price is appended only for quantities above 1; C2 formats it with
                    // the current culture's currency.
                    var qtd = e.venda.quantidade > 1 ? " (" + e.venda.vr_unitario.ToString("C2") + " each)" : "";
                    // Any installment count other than 1, including 0, adds the installment
                    // phrase; for example, 3 parcels give "in 3 installments on" followed by the
                    // payment-form text.
                    var parcelado = e.venda.parcelas.Count == 1 ? "" : " in " + e.venda.parcelas.Count + " installments on " + e.venda.dforma_pagto;
                    var str = "Sale of " + e.venda.quantidade + "x <strong>" + e.venda.dproduto + "</strong> by " + e.venda.vr_total.ToString("C2") + qtd + parcelado;

                    // API 24 added the flags overload of Html.FromHtml, and older devices use the
                    // single-argument one; both render the strong tags as bold.
                    if ((int)Build.VERSION.SdkInt >= 24)
                    {
                        vh.descriptionText.TextFormatted = Html.FromHtml(str, FromHtmlOptions.ModeLegacy);
                    }
                    else
                    {
                        vh.descriptionText.TextFormatted = Html.FromHtml(str);
                    }

                    // The image is shown only when a photo name is present; Glide loads it
                    // asynchronously into the row's ImageView.
                    if (e.venda.nome_foto != null)
                    {
                        Glide.With(context)
                             .Load("https://uploads.example/products/" + e.venda.nome_foto)
                             .Into(vh.imageView);
                        vh.imageView.Visibility = ViewStates.Visible;
                    }
                }
                else if (e.corretagem != null)
                {
                    // Both amounts go through MaskHelper.ToMoney with the same arguments as the
                    // loan branch; the percentage uses N2, so 5 becomes 5.00.
                    var str = "Brokerage of the <strong>" + e.corretagem.dresidencia + "</strong> sold for " + MaskHelper.ToMoney(e.corretagem.vr_venda, 10000d, false, "$ ") + " with a " + e.corretagem.perc_comissao.ToString("N2") + "% comission and amount of <strong>" + MaskHelper.ToMoney(e.corretagem.vr_comissao, 10000d, false, "$ ") + "</strong>";

                    if ((int)Build.VERSION.SdkInt >= 24)
                    {
                        vh.descriptionText.TextFormatted = Html.FromHtml(str, FromHtmlOptions.ModeLegacy);
                    }
                    else
                    {
                        vh.descriptionText.TextFormatted = Html.FromHtml(str);
                    }

                    if (e.corretagem.nome_foto != null)
                    {
                        Glide.With(context)
                             .Load("https://uploads.example/products/" + e.corretagem.nome_foto)
                             .Into(vh.imageView);
                        vh.imageView.Visibility = ViewStates.Visible;
                    }
                }
                else if (e.emprestimo != null)
                {
                    // The proposal id is padded to five digits, so 42 becomes 00042; longer ids
                    // are left as they are.
                    var propNum = e.emprestimo.id_proposta.ToString().PadLeft(5, '0');
                    var str = "Loan Proposal <strong>#" + propNum + "</strong> approved for a value of " + MaskHelper.ToMoney(e.emprestimo.vr_credito, 10000d, false, "$ ") + " payable in " + e.emprestimo.qtde_parcelas + " installments with a " + e.emprestimo.perc_taxa_parcela.ToString("N2") + "% interest rate per installment and expected profit of <strong>" + MaskHelper.ToMoney(e.emprestimo.vr_total_taxa, 10000d, false, "$ ") + "</strong>";

                    if ((int)Build.VERSION.SdkInt >= 24)
                    {
                        vh.descriptionText.TextFormatted = Html.FromHtml(str, FromHtmlOptions.ModeLegacy);
                    }
                    else
                    {
                        vh.descriptionText.TextFormatted = Html.FromHtml(str);
                    }

                    if (e.emprestimo.nome_foto != null)
                    {
                        Glide.With(context)
                             .Load("https://uploads.example/products/" + e.emprestimo.nome_foto)
                             .Into(vh.imageView);
                        vh.imageView.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    // For a generic activity, the employee header appears only when an employee is
                    // attached, and cargo is read without a check, so it must be set as well.
                    if (e.funcionario != null)
                    {
                        vh.employeeNameText.Text = e.funcionario.dfuncionario;
                        vh.employeeRoleText.Text = e.funcionario.cargo.dcargo;
                        vh.employeeRatingText.Text = e.funcionario.qualidade.ToString("N1");
                        vh.employeeHeaderLayout.Visibility = ViewStates.Visible;
                    }
                    vh.descriptionText.Text = e.datividade;
                }

                vh.timeText.Text = e.datareg.ToString("HH:mm");

                // Elapsed time since the event: within 24 hours a relative suffix is added, so 40
                // minutes shows "40 min ago" and 100 minutes gives TotalHours 1.67, rounded by N0
                // to "2 hrs ago". Older events show only the clock time.
                var s = DateTime.Now.Subtract(e.datareg);
                if (s.TotalHours < 24)
                {
                    if (s.TotalHours < 1)
                    {
                        vh.timeText.Text += " - " + s.TotalMinutes.ToString("N0") + " min ago";
                    }
                    else
                    {
                        vh.timeText.Text += " - " + s.TotalHours.ToString("N0") + " hrs ago";
                    }
                }

                // Unread events, those with lido equal to 0, get the new badge.
                vh.newText.Visibility = e.lido == 0 ? ViewStates.Visible : ViewStates.Gone;

                // The arrow appears only for sale and visit events.
                vh.arrowRightImg.Visibility = (e.venda != null || e.visita != null) ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == SECTION_VIEW)
            {
                var v = inflater.Inflate(Resource.Layout.realtime_event_section_row, parent, false);
                return new RealtimeEventsSectionVh(v);
            }
            else if (viewType == FOOTER_VIEW)
            {
                var v = inflater.Inflate(Resource.Layout.realtime_event_footer_row, parent, false);
                return new RealtimeEventsFooterVh(v);
            }
            else
            {
                var v = inflater.Inflate(Resource.Layout.realtime_event_row, parent, false);
                // OnEventClick's current value is captured when the holder is created, so it must
                // be assigned before rows are created; later assignments do not reach existing
                // holders.
                return new RealtimeEventsRowVh(v, OnEventClick);
            }
        }

        /// <summary>
        /// The footer appears only when items exist: with 3 items, position 0 is the header, 1 to 3
        /// are events and 4 is the footer.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if(position == 0)
            {
                return SECTION_VIEW;
            }else if(position == items.Count + 1 && items.Count > 0){
                return FOOTER_VIEW;
            }else{
                return EVENT_VIEW;
            }
        }

        /// <summary>
        /// Header plus items plus footer, so 3 items give 5 rows; an empty list gives only the
        /// header row.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (items.Count > 0)
                {
                    return items.Count + 2;
                }
                else
                {
                    return 1;
                }
            }
        }

        #endregion
    }
}
