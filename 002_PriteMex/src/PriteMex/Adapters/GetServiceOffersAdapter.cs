/*
 * Renders the list of service offers, choosing a layout for each Servico. Non-special offers get a
 * full card with summary, pay per round, an optional deposit line and a term line. Special offers
 * get a directorship card when their id matches the DIRECTORSHIP contract, or a plain title-only
 * row otherwise. Clickable cards report their list position through OnCardClickListener. maxPrazo
 * is fixed at construction and supplies the term shown on the non-special offers.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Views;
using PriteMex.Helpers;
using PriteMex.Models;
using static Android.Graphics.Paint;

namespace PriteMex.Adapters
{
    class GetServiceOffersAdapter : BaseAdapter<Servico>
    {
        public Action<int> OnCardClickListener;

        Context context;
        List<Servico> items;
        /// <summary>
        /// Maximum term in rounds, shared by every offer; it is shown only when an offer's
        /// prazo_indefinido is 0.
        /// </summary>
        int maxPrazo;

        public GetServiceOffersAdapter(Context context, List<Servico> items, int maxPrazo)
        {
            this.context = context;
            this.items = items;
            this.maxPrazo = maxPrazo;
        }

        /// <summary>
        /// Only swaps the list reference; no change notification is raised here.
        /// </summary>
        public void UpdateItems(List<Servico> items)
        {
            this.items = items;
        }

        public override Servico this[int position]
        {
            get {
                return items[position];
            }
        }

        public override int Count
        {
            get {
                return items.Count;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Servico service = items[position];

            View v;
            if (convertView == null)
                v = new View(context);
            else
                v = convertView;

            LayoutInflater inflater = LayoutInflater.FromContext(context);

            // Only an is_especial of exactly 1 picks the special layouts; any other value falls
            // through to the standard card.
            if (service.is_especial == 1)
            {
                if (service.id_servico == (int)ContractEnum.Contract.DIRECTORSHIP)
                {
                    v = inflater.Inflate(Resource.Layout.get_service_offers_directorship, parent, false);
                    AndroidX.CardView.Widget.CardView card = v.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.card);
                    TextView nome = v.FindViewById<TextView>(Resource.Id.servicoTitulo);
                    TextView resumo = v.FindViewById<TextView>(Resource.Id.servicoResumo);

                    nome.Text = service.dservico + " (" + service.dtipo_servico + ")";
                    resumo.Text = service.resumo;

                    card.Click += delegate
                    {
                        card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                        OnCardClickListener(position);
                    };
                }
                else
                {
                    // This row gets no click handler, so tapping it does not call
                    // OnCardClickListener.
                    v = inflater.Inflate(Resource.Layout.item_table_unlocked_special_offer, parent, false);

                    TextView nome = v.FindViewById<TextView>(Resource.Id.servicoTitulo);

                    nome.Text = service.dservico + " (" + service.dtipo_servico + ")";
                }
            }
            else
            {
                v = inflater.Inflate(Resource.Layout.get_service_offers, parent, false);

                AndroidX.CardView.Widget.CardView card = v.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.card);
                TextView nome = v.FindViewById<TextView>(Resource.Id.servicoTitulo);
                TextView resumo = v.FindViewById<TextView>(Resource.Id.servicoResumo);
                LinearLayout lySinal = v.FindViewById<LinearLayout>(Resource.Id.lySinalContrato);
                TextView vrSinal = v.FindViewById<TextView>(Resource.Id.getSericeOffersSinal);
                TextView paga = v.FindViewById<TextView>(Resource.Id.getSericeOffersRound);
                TextView prazo = v.FindViewById<TextView>(Resource.Id.getSericeOffersTerm);

                // The handler captures position, so the listener receives the row's index into the
                // current items list.
                card.Click += delegate
                {
                    card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                    OnCardClickListener(position);
                };

                nome.Text = service.dservico + " (" + service.dtipo_servico + ")";
                resumo.Text = service.resumo;
                paga.Text = MaskHelper.ToMoney(service.vr_rodada, 10000, false, "$ ") + "/round";

                // vr_sinal is nullable; when it is missing, the whole deposit row is set to Gone
                // so it takes no space.
                if (service.vr_sinal != null)
                {
                    vrSinal.Text = MaskHelper.ToMoney((double)service.vr_sinal.Value, 10000, false, "$ ");
                    lySinal.Visibility = ViewStates.Visible;
                }
                else
                { 
                    lySinal.Visibility = ViewStates.Gone; 
                }

                if (service.prazo_indefinido == 0)
                {
                    // The layout's term text holds a {rounds} placeholder, which is still present
                    // because the view was just inflated. A maxPrazo of 1 replaces it with "Up to
                    // 1" and appends " round"; a maxPrazo of 6 gives "Up to 6" and " rounds". The
                    // suffix goes after the whole text, not at the placeholder's spot.
                    prazo.Text = prazo.Text.Replace("{rounds}", "Up to " + maxPrazo.ToString()) +
                        (maxPrazo == 1 ? " round" : " rounds");
                    prazo.Visibility = ViewStates.Visible;
                }
                else
                {
                    prazo.Visibility = ViewStates.Gone;
                }
            }

            return v;
        }
    }
}
