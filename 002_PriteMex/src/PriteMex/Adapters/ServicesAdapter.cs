/*
 * Builds the rows of a services list, optionally preceded by a marketing-assistant card at
 * position 0 when assistenteMarketing is true. GetView picks a layout per row and fills it from
 * the service. Special services (is_especial == 1) get a loan proposal, loan contract or plain
 * row; all others get a standard service row. Card taps call OnCardClickListener with the index
 * into items, or CardAssitantClick for the assistant card; plain special rows take no taps.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.CardView.Widget;
using Bumptech.Glide;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    internal class ServicesAdapter : BaseAdapter<Servico>
    {
        /// <summary>
        /// Receives the index into items, already corrected for the assistant card, not the list
        /// position.
        /// </summary>
        public Action<int> OnCardClickListener;

        Context context;
        List<Servico> items;
        /// <summary>
        /// Whether the first row is the marketing-assistant card; UpdateItems does not change it.
        /// </summary>
        bool assistenteMarketing;

        public Action CardAssitantClick;

        public ServicesAdapter(Context context, List<Servico> items, bool assistenteMarketing)
        {
            this.context = context;
            this.items = items;
            this.assistenteMarketing = assistenteMarketing;
        }

        public void UpdateItems(List<Servico> items)
        {
            this.items = items;
        }

        public override Servico this[int position] => items[position];

        /// <summary>
        /// The assistant card adds one row, so 4 services with the card give a Count of 5.
        /// </summary>
        public override int Count => items.Count + (assistenteMarketing ? 1 : 0);

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Each branch below replaces this with a freshly inflated layout, so a recycled
            // convertView is not reused.
            View view = convertView ?? new View(context);

            var inflater = LayoutInflater.FromContext(context);
            if (assistenteMarketing && position == 0)
            {
                view = inflater.Inflate(Resource.Layout.service_marketing_assistent_row, parent, false);

                var card = view.FindViewById<CardView>(Resource.Id.card);
                // CardAssitantClick is called without a null check, so it must be set whenever
                // assistenteMarketing is true.
                card.Click += (s, e) =>
                {
                    card.StartAnimation(new AlphaAnimation(1f, .8f));
                    CardAssitantClick();
                };
            }
            else
            {
                // Shifts past the assistant card, and the click handlers below capture this
                // adjusted value. With the card shown, list position 3 maps to items[2] and the
                // listener gets 2.
                position = assistenteMarketing ? position - 1 : position;

                var item = items[position];

                // Special services choose their layout by which loan object is present, checking
                // the proposal before the contract. With neither, a plain title-only row without a
                // click handler is used.
                if (item.is_especial == 1)
                {
                    if (item.proposta_emprestimo != null)
                    {
                        view = inflater.Inflate(Resource.Layout.service_loan_proposal_row, parent, false);

                        var card = view.FindViewById<CardView>(Resource.Id.card);
                        var rowTitle = view.FindViewById<TextView>(Resource.Id.rowTitle);
                        var bankText = view.FindViewById<TextView>(Resource.Id.bankText);
                        var rentValueText = view.FindViewById<TextView>(Resource.Id.rentValueText);
                        var proposalStatusText = view.FindViewById<TextView>(Resource.Id.proposalStatusText);

                        card.Click += (e, i) =>
                        {
                            card.StartAnimation(new AlphaAnimation(1f, .8f));
                            OnCardClickListener(position);
                        };

                        // Pads the proposal id to five digits, e.g. 42 becomes "Proposal #00042".
                        rowTitle.Text = "Proposal #" + item.proposta_emprestimo.id_proposta.ToString().PadLeft(5, '0');
                        bankText.Text = "Bank: " + item.proposta_emprestimo.dbanco;
                        rentValueText.Text = MaskHelper.ToMoney(item.proposta_emprestimo.vr_credito, 10000);
                        // Status "R" means rejected, shown in red; every other status counts as
                        // pending, shown in blue.
                        proposalStatusText.Text = item.proposta_emprestimo.status == "R" ? "Rejected proposal" : "Pending proposal";
                        proposalStatusText.SetTextColor(item.proposta_emprestimo.status == "R" ? Color.Red : Color.Blue);
                    }
                    else if (item.contrato_emprestimo != null) // contrato emprestimo
                    {
                        view = inflater.Inflate(Resource.Layout.service_loan_row, parent, false);

                        var card = view.FindViewById<CardView>(Resource.Id.card);
                        var rowTitle = view.FindViewById<TextView>(Resource.Id.rowTitle);
                        var bankText = view.FindViewById<TextView>(Resource.Id.bankText);
                        var rentValueText = view.FindViewById<TextView>(Resource.Id.rentValueText);
                        var roundsText = view.FindViewById<TextView>(Resource.Id.roundsText);

                        card.Click += (e, i) =>
                        {
                            card.StartAnimation(new AlphaAnimation(1f, .8f));
                            OnCardClickListener(position);
                        };

                        rowTitle.Text = "Loan #" + item.contrato_emprestimo.id_contrato.ToString().PadLeft(5, '0');
                        bankText.Text = "Bank: " + item.contrato_emprestimo.dbanco;
                        // Loan rows show the service's value per round, unlike proposal rows,
                        // which show the proposal's vr_credito.
                        rentValueText.Text = MaskHelper.ToMoney(item.vr_rodada, 10000) + "/round";
                        // Fills the {roundsLeft} placeholder in the layout's own text for
                        // roundsText.
                        roundsText.Text = roundsText.Text.Replace("{roundsLeft}", item.rodadas_restantes.ToString());
                        roundsText.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        view = inflater.Inflate(Resource.Layout.service_simple_row, parent, false);

                        var rowTitle = view.FindViewById<TextView>(Resource.Id.rowTitle);
                        rowTitle.Text = item.dservico + " (" + item.dtipo_servico + ")";
                    }
                }
                else
                {
                    view = inflater.Inflate(Resource.Layout.service_row, parent, false);

                    var card = view.FindViewById<CardView>(Resource.Id.card);
                    var rowTitle = view.FindViewById<TextView>(Resource.Id.rowTitle);
                    var descriptionText = view.FindViewById<TextView>(Resource.Id.descriptionText);
                    var rentValueText = view.FindViewById<TextView>(Resource.Id.rentValueText);
                    var roundsText = view.FindViewById<TextView>(Resource.Id.roundsText);

                    card.Click += (e, i) =>
                    {
                        card.StartAnimation(new AlphaAnimation(1f, .8f));
                        OnCardClickListener(position);
                    };

                    rowTitle.Text = item.dservico + " (" + item.dtipo_servico + ")";
                    descriptionText.Text = item.resumo;
                    rentValueText.Text = MaskHelper.ToMoney(item.vr_rodada, 10000) + "/round";
                    
                    // Services with no remaining-rounds value hide the rounds line. Otherwise the
                    // filled text gets a suffix: " round" for exactly one and " rounds" for any
                    // other count.
                    if(item.rodadas_restantes != null)
                    {
                        roundsText.Text = roundsText.Text.Replace("{roundsLeft}", item.rodadas_restantes.ToString()) + (item.rodadas_restantes == 1 ? " round" : " rounds");
                        roundsText.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        roundsText.Visibility = ViewStates.Gone;
                    }
                }
            }

            return view;
        }
    }
}
