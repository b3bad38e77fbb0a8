/*
 * Runs a business hub screen: a header showing round, turns and money, a grid of category cards,
 * and two charts (a cash flow bar chart and a patrimony line chart). OnCreate puts the content
 * layout into a scroll view, restores any user state from the instance bundle into LoginHelper,
 * and wires the card clicks. OnStart shows a loader, starts a background fetch of the character
 * data, and fills the header from the cached user in the meantime. The fetch posts its results
 * back to the main thread, where it updates the user, the header and the charts and then hides the
 * loader. An "unauthorized" reply sends the user to log in again, and OnActivityResult then either
 * retries the fetch or closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Utils;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    /// <summary>
    /// UiMode in ConfigurationChanges means a day/night switch is delivered to the running activity
    /// instead of recreating it, so OnCreate and the fetch in OnStart are not rerun for that
    /// change.
    /// </summary>
    [Activity(Label = "BusinessTypesActivity", ConfigurationChanges = Android.Content.PM.ConfigChanges.UiMode)]
    public class BusinessTypesActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        LoginHelper loginHelper;
        /// <summary>
        /// Cached user read by OnStart, replaced field by field after each fetch and serialized in
        /// OnSaveInstanceState; every access happens on the main thread.
        /// </summary>
        Usuario usuario;
        LinearLayout loaderLayout;
        TextView cashFlowEmptyText;
        TextView patrimonyEvolutionEmptyText;
        BarChart cashFlowChart;
        LineChart patrimonyEvolutionChart;
        TextView roundText;
        TextView turnsText;
        TextView balanceText;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_business_types);

            // The content is inflated with no parent and added to the NestedScrollView; the
            // FindViewById calls for cards and charts below only find those views because AddView
            // runs first.
            var wrapper = FindViewById<AndroidX.Core.Widget.NestedScrollView>(Resource.Id.content);
            View content = ((LayoutInflater)GetSystemService("layout_inflater")).
                Inflate(Resource.Layout.content_business_types, null);
            wrapper.AddView(content);

            loginHelper = new LoginHelper(this);
            // After recreation, the JSON written by OnSaveInstanceState under "savedUsuario" goes
            // back into LoginHelper before GetUsuario reads it, so the restored copy is the one
            // used.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }
            usuario = loginHelper.GetUsuario();

            var backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
            var companiesCard = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.card_companies);
            var chainsCard = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.card_chains);
            var propertiesCard = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.card_properties);
            var accountsCard = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.card_accounts);
            var partnershipsCard = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.card_partnerships);
            var investimentsCard = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.card_investments);

            cashFlowEmptyText = FindViewById<TextView>(Resource.Id.cashflow_empty_text);
            cashFlowChart = FindViewById<BarChart>(Resource.Id.cashflow_chart);

            patrimonyEvolutionEmptyText = FindViewById<TextView>(Resource.Id.patrimony_evolution_empty_text);
            patrimonyEvolutionChart = FindViewById<LineChart>(Resource.Id.patrimony_evolution_chart);

            // BUTTON CLICKS
            backBtn.Click += (object e, System.EventArgs i) =>
            {
                // Fades the view from full to 80% opacity as touch feedback before acting; each
                // card below does the same.
                backBtn.StartAnimation(new AlphaAnimation(1F, .8F));

                base.OnBackPressed();
            };

            companiesCard.Click += (object e, System.EventArgs i) =>
            {
                companiesCard.StartAnimation(new AlphaAnimation(1F, .8F));

                StartActivity(typeof(BusinessListActivity));
            };

            chainsCard.Click += (object e, System.EventArgs i) =>
            {
                chainsCard.StartAnimation(new AlphaAnimation(1F, .8F));

                StartActivity(typeof(ChainsListActivity));
            };

            propertiesCard.Click += (object e, System.EventArgs i) =>
            {
                propertiesCard.StartAnimation(new AlphaAnimation(1F, .8F));

                StartActivity(typeof(PropertiesListActivity));
            };

            // These three cards open nothing and only show a short toast.
            accountsCard.Click += (object e, System.EventArgs i) =>
            {
                accountsCard.StartAnimation(new AlphaAnimation(1F, .8F));

                Toast.MakeText(this, "Coming soon", ToastLength.Short).Show();
            };

            partnershipsCard.Click += (object e, System.EventArgs i) =>
            {
                partnershipsCard.StartAnimation(new AlphaAnimation(1F, .8F));

                Toast.MakeText(this, "Coming soon", ToastLength.Short).Show();
            };

            investimentsCard.Click += (object e, System.EventArgs i) =>
            {
                investimentsCard.StartAnimation(new AlphaAnimation(1F, .8F));
                
                Toast.MakeText(this, "Coming soon", ToastLength.Short).Show();
            };
        }

        protected override void OnStart()
        {
            base.OnStart();

            // The loader is made visible on every OnStart, so each return to this screen triggers
            // a fresh fetch. Only the success path of asyncGetDadosPersonagem hides it again.
            this.loaderLayout = FindViewById<LinearLayout>(Resource.Id.loader_layout);
            this.loaderLayout.Visibility = ViewStates.Visible;

            // The call is fire-and-forget (async void), so the header lines below run at once with
            // cached data. UpdateFloatingBar overwrites them once the response arrives.
            this.asyncGetDadosPersonagem();

            this.roundText = FindViewById<TextView>(Resource.Id.round_txt);
            this.turnsText = FindViewById<TextView>(Resource.Id.turns_txt);
            this.balanceText = FindViewById<TextView>(Resource.Id.balance_txt);

            this.roundText.Text = this.usuario.rodada.ToString();
            this.turnsText.Text = this.usuario.personagem.turnos.ToString();
            this.balanceText.Text = MaskHelper.ToMoney(this.usuario.personagem.dinheiro, 99999d, false, "$ ");
        }

        /// <summary>
        /// Repeats the header assignments from OnStart using the refreshed usuario. It touches
        /// views, so it must run on the main thread, as it does inside the posted callback.
        /// </summary>
        public void UpdateFloatingBar()
        {
            this.roundText.Text = this.usuario.rodada.ToString();
            this.turnsText.Text = this.usuario.personagem.turnos.ToString();
            this.balanceText.Text = MaskHelper.ToMoney(this.usuario.personagem.dinheiro, 99999d, false, "$ ");
        }

        /// <summary>
        /// The network call blocks on .Result inside Task.Run, so the wait happens on a pool thread
        /// and not on the UI. Every view or user change is posted back through
        /// Application.SynchronizationContext.
        /// </summary>
        public async void asyncGetDadosPersonagem()
        {
            await Task.Run(() =>
            {
                var api = new GameApi();
                string result = api.GetDadosPersonagem(usuario, loginHelper).Result;

                // If the activity is already finishing, the response is dropped and nothing is
                // posted: no header update and no error dialog.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // This object only serves as a shape for DeserializeAnonymousType. Its
                        // property names must match the JSON keys, and its initial values are
                        // never used as data.
                        var anonymousType = new
                        {
                            retorno = "",
                            rodada = 0,
                            acesso_antecipado = 0,
                            personagem = new Personagem(),
                            fluxo_caixa = new List<ExtratoItem>(),
                            evolucao_patrimonial = new List<HistPatrimonioItem>(),
                            qtde_empresas = 0
                        };
                        var response = JsonConvert.DeserializeAnonymousType(result, anonymousType);

                        // On "unauthorized" the stored user is cleared and login opens with
                        // RESULT_RELOGIN. The loader stays visible until OnActivityResult retries
                        // or closes the screen.
                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post((e) =>
                            {
                                loginHelper.ClearUsuario();

                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);

                            return;
                        }

                        // Any reply other than "ok" is thrown here and caught below, so it ends in
                        // the same retry dialog as malformed JSON.
                        if (response.retorno != "ok")
                        {
                            throw new Exception("Invalid return: " + response.retorno);
                        }

                        Application.SynchronizationContext.Post((e) =>
                        {
                            this.usuario.rodada = response.rodada;
                            this.usuario.acesso_antecipado = response.acesso_antecipado;
                            this.usuario.personagem = response.personagem;

                            // The refreshed round, access flag and character are saved back
                            // through LoginHelper, so other screens and a later recreation see the
                            // new values.
                            this.loginHelper.SetUsuario(this.usuario, true);

                            // UPDATE HEADER
                            this.UpdateFloatingBar();

                            // Charts are only drawn when the character owns at least one company;
                            // otherwise the chart views keep whatever state they already have.
                            if (response.qtde_empresas > 0)
                            {
                                // UPDATE CASH FLOW
                                this.UpdateCashFlowChart(response.fluxo_caixa);

                                // UPDATE PATRIMONY EVOLUTION
                                this.UpdatePatrimonyEvolutionChart(response.evolucao_patrimonial);
                            }

                            // HIDE LOADER
                            this.loaderLayout.Visibility = ViewStates.Gone;
                        }, null);
                    }
                    catch (Exception)
                    {
                        // DISPLAY ERROR
                        Application.SynchronizationContext.Post((e) =>
                        {
                            // The dialog is not cancelable, so the user must choose. "Try again"
                            // reruns the whole fetch with the loader still shown, and "Cancel"
                            // closes the activity.
                            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Could not get data. Please check your Internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try again", delegate (object sender, DialogClickEventArgs s) {
                                this.asyncGetDadosPersonagem();
                            });
                            builder.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs x) {
                                this.Finish();
                            });

                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Builds grouped bars by position. Revenues (tipo "C") sit at x = 0, 3, 6… and expenses
        /// (tipo "D") at x = 1, 4, 7…, leaving slots 2, 5… as gaps. For example, revenues 100 and
        /// 50 with one expense 80 give bars at x=0 (100), x=1 (80) and x=3 (50). Bars are paired by
        /// their order within each list, not by any shared key.
        /// </summary>
        public void UpdateCashFlowChart(List<ExtratoItem> fluxo_caixa)
        {
            var chartEntradaItems = new List<BarEntry>();
            var entradaItems = fluxo_caixa.Where(x => x.tipo == "C").ToList();
            int inicio = 0;
            foreach (var item in entradaItems)
            {
                chartEntradaItems.Add(new BarEntry(inicio, (float)item.valor));
                inicio += 3;
            }

            var chartSaidaItems = new List<BarEntry>();
            var saidaItems = fluxo_caixa.Where(x => x.tipo == "D").ToList();
            inicio = 1;
            foreach (var item in saidaItems)
            {
                chartSaidaItems.Add(new BarEntry(inicio, (float)item.valor));
                inicio += 3;
            }

            var chartDataEntrada = new BarDataSet(chartEntradaItems, "Revenues");
            chartDataEntrada.Color = ContextCompat.GetColor(this, Resource.Color.revenued_color);
            chartDataEntrada.SetDrawValues(false);

            var chartDataSaida = new BarDataSet(chartSaidaItems, "Expenses");
            chartDataSaida.Color = ContextCompat.GetColor(this, Resource.Color.expenses_color);
            chartDataSaida.SetDrawValues(false);

            var barData = new BarData();
            barData.AddDataSet(chartDataEntrada);
            barData.AddDataSet(chartDataSaida);

            cashFlowChart.AxisRight.Enabled = false;
            Legend l = cashFlowChart.Legend;
            l.TextSize = 16f;
            l.StackSpace = 24f;
            l.XEntrySpace = 24f;

            // Axis labels are keyed to the revenue x positions only, using the revenue
            // descriptions, and are handed to CashFlowValueFormmater for the x axis.
            var values = new List<KeyValuePair<int, string>>();
            inicio = 0;
            foreach (var item in entradaItems)
            {
                values.Add(new KeyValuePair<int, string>(inicio, item.descricao));
                inicio += 3;
            }

            var xAxisValues = cashFlowChart.XAxis;
            xAxisValues.SetDrawGridLines(false);
            xAxisValues.ValueFormatter = new CashFlowValueFormmater(values);
            cashFlowChart.Description = null;
            cashFlowChart.Data = barData;
            // Touch is off, so the chart cannot be dragged or zoomed.
            cashFlowChart.SetTouchEnabled(false);
            // NotifyDataSetChanged makes the chart recompute its ranges from the new BarData, and
            // Invalidate then redraws it; without the first call the old bounds would remain.
            cashFlowChart.NotifyDataSetChanged();
            cashFlowChart.Invalidate();

            // Swaps the empty-state text for the chart once data is set.
            cashFlowEmptyText.Visibility = ViewStates.Gone;
            cashFlowChart.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Points are spaced at x = 0, 3, 6… like the revenue bars, so the same formatter type can
        /// label them. For example, three history items become points at 0, 3 and 6, each labelled
        /// with its descricao.
        /// </summary>
        public void UpdatePatrimonyEvolutionChart(List<HistPatrimonioItem> evolucao_patrimonial)
        {
            var chartEntradaItems = new List<Entry>();
            int inicio = 0;
            foreach (var item in evolucao_patrimonial)
            {
                chartEntradaItems.Add(new Entry(inicio, (float)item.valor));
                inicio += 3;
            }

            var chartData = new LineDataSet(chartEntradaItems, "Patrimony");
            chartData.Color = ContextCompat.GetColor(this, Resource.Color.patrimony_color);
            chartData.SetCircleColor(ContextCompat.GetColor(this, Resource.Color.patrimony_color));
            chartData.SetDrawValues(false);

            var lineData = new LineData();
            lineData.AddDataSet(chartData);

            Legend l = patrimonyEvolutionChart.Legend;
            l.TextSize = 16f;
            l.StackSpace = 24f;
            l.XEntrySpace = 24f;

            var values = new List<KeyValuePair<int, string>>();
            inicio = 0;
            foreach (var item in evolucao_patrimonial)
            {
                values.Add(new KeyValuePair<int, string>(inicio, item.descricao));
                inicio += 3;
            }

            var xAxisValues = patrimonyEvolutionChart.XAxis;
            xAxisValues.SetDrawGridLines(false);
            xAxisValues.ValueFormatter = new CashFlowValueFormmater(values);
            patrimonyEvolutionChart.Description = null;
            patrimonyEvolutionChart.Data = lineData;
            patrimonyEvolutionChart.SetTouchEnabled(false);
            patrimonyEvolutionChart.NotifyDataSetChanged();
            patrimonyEvolutionChart.Invalidate();

            patrimonyEvolutionEmptyText.Visibility = ViewStates.Gone;
            patrimonyEvolutionChart.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Stores the user as JSON under "savedUsuario", the key OnCreate reads back; nothing is
        /// stored when usuario is null.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (this.usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        /// <summary>
        /// After a RESULT_RELOGIN round trip, Ok reloads the data with the new login. Any other
        /// result finishes the screen, because the stored user was cleared before login opened.
        /// Other request codes are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                this.asyncGetDadosPersonagem();
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                this.Finish();
            }

            return;
        }
    }
}
