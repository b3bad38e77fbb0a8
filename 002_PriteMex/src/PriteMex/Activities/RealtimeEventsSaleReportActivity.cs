/*
 * Android screen that fetches one sales report for a round and renders it as text fields, two pie
 * charts and a product list. OnCreate restores the Usuario from saved state if present, sends the
 * user to MainActivity when none is stored, binds the views and starts asyncGetRelatorioVenda with
 * the id_relatorio extra. That method calls GameApi on a thread-pool thread, parses the JSON reply
 * and posts every view change back through Application.SynchronizationContext. Depending on the
 * reply it fills the screen, clears the user and opens MainActivity for a relogin, or shows a
 * retry dialog. The chart methods run only from the posted success callback, after the views are
 * bound.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Formatter;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "RealtimeEventsSaleReportActivity")]
    public class RealtimeEventsSaleReportActivity : Activity
    {
        /// <summary>
        /// Set in OnCreate and shared with the background fetch, which passes it to GameApi and
        /// clears its user on an unauthorized reply.
        /// </summary>
        private LoginHelper loginHelper;
        /// <summary>
        /// Read from loginHelper once in OnCreate, then used by the API call and serialized again
        /// in OnSaveInstanceState.
        /// </summary>
        private Usuario usuario;

        private ProgressBar loader;
        private ScrollView scrollView;

        private TextView infoText;
        private TextView businessNameText;
        private TextView productsSelledText;
        private TextView buyersText;
        private TextView cashPaymentText;
        private TextView deferredPaymentText;
        private TextView totalPaymentText;
        private TextView visitorsText;
        private TextView visitorsConversionText;
        private TextView markupText;
        private TextView profitText;

        private TextView purchaseChannelsEmptyText;
        private TextView visitorsFeedbacksEmptyText;

        private PieChart purchaseChannelsChart;
        private PieChart visitorsFeedbacksChart;

        private LinearLayout purchaseChannelsEarlyAccessContent;
        private LinearLayout visitorsFeedbacksEarlyAccessContent;

        private AndroidX.CardView.Widget.CardView purchaseChannelsCard;
        private AndroidX.CardView.Widget.CardView visitorsFeedbacksCard;

        private ListView productsList;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.layout_realtime_events_sale_report);
            loginHelper = new LoginHelper(this);

            // Restores the user serialized under "savedUsuario" by OnSaveInstanceState, so a
            // recreated activity keeps its session even if loginHelper has none.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    var usuarioTemp = JsonConvert.DeserializeObject<Usuario>(savedUsuario);
                    loginHelper.SetUsuario(usuarioTemp, true);
                }
            }

            usuario = loginHelper.GetUsuario();
            // The early return comes before any FindViewById, so with no user the view fields stay
            // null and no fetch is started.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.CloseBtn);

            loader = FindViewById<ProgressBar>(Resource.Id.Loader);
            scrollView = FindViewById<ScrollView>(Resource.Id.ScrollView);
            infoText = FindViewById<TextView>(Resource.Id.InfoText);
            businessNameText = FindViewById<TextView>(Resource.Id.BusinessName);
            productsSelledText = FindViewById<TextView>(Resource.Id.ProductsSelled);
            buyersText = FindViewById<TextView>(Resource.Id.Buyers);
            cashPaymentText = FindViewById<TextView>(Resource.Id.CashPayment);
            deferredPaymentText = FindViewById<TextView>(Resource.Id.DeferredPayment);
            totalPaymentText = FindViewById<TextView>(Resource.Id.TotalPayment);
            visitorsText = FindViewById<TextView>(Resource.Id.Visitors);
            visitorsConversionText = FindViewById<TextView>(Resource.Id.VisitorsConversion);
            markupText = FindViewById<TextView>(Resource.Id.Markup);
            profitText = FindViewById<TextView>(Resource.Id.Profit);

            purchaseChannelsEmptyText = FindViewById<TextView>(Resource.Id.PurchaseChannelsEmptyText);
            purchaseChannelsChart = FindViewById<PieChart>(Resource.Id.PurchaseChannelsChart);
            purchaseChannelsEarlyAccessContent = FindViewById<LinearLayout>(Resource.Id.PurchaseChannelsEarlyAccessContent);
            purchaseChannelsCard = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.PurchaseChannelsCard);

            visitorsFeedbacksEmptyText = FindViewById<TextView>(Resource.Id.VisitorsFeedbacksEmptyText);
            visitorsFeedbacksChart = FindViewById<PieChart>(Resource.Id.VisitorsFeedbacksChart);
            visitorsFeedbacksEarlyAccessContent = FindViewById<LinearLayout>(Resource.Id.VisitorsFeedbacksEarlyAccessContent);
            visitorsFeedbacksCard = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.VisitorsFeedbacksCard);

            productsList = FindViewById<ListView>(Resource.Id.ProductsList);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                Finish();
            };

            // A missing extra yields 0, which is passed to the API unchanged.
            int id_relatorio = Intent.GetIntExtra("id_relatorio", 0);
            asyncGetRelatorioVenda(id_relatorio);
        }

        /// <summary>
        /// async void, so callers (OnCreate and the dialog's Try Again) fire and forget. The API
        /// task is awaited with .Result inside Task.Run, so the blocking wait happens off the UI
        /// thread.
        /// </summary>
        public async void asyncGetRelatorioVenda(int id_relatorio)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                var resultString = api.GetEmpresaRelatorioVenda(usuario, loginHelper, id_relatorio).Result;
                
                // Checked once, after the network call returns; if the activity is already
                // closing, the reply is neither parsed nor shown.
                if (!IsFinishing)
                {
                    try
                    { 
                        // Template for DeserializeAnonymousType: the reply is expected as an
                        // object with a retorno string and a relatorio object.
                        var defaultResponse = new { retorno = "", relatorio = new RelatorioVenda() };
                        var response = JsonConvert.DeserializeAnonymousType(resultString, defaultResponse);

                        if(response.retorno == "unauthorized")
                        {
                            // Views and activities may only be touched on the UI thread, so the
                            // work is posted through the application's synchronization context
                            // instead of run here.
                            Application.SynchronizationContext.Post(e => 
                            {
                                loginHelper.ClearUsuario();
                                // The request code RequestActivityResults.RESULT_RELOGIN tags the
                                // result that MainActivity returns after the user logs in again.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(e =>
                            {
                                loader.Visibility = ViewStates.Gone;
                                scrollView.Visibility = ViewStates.Visible;

                                // Conversion is buyers over visitors as a percentage, e.g. 12
                                // buyers of 48 visitors gives 25.00%. With zero visitors it stays
                                // 0 and the division is skipped.
                                float conversion = 0;
                                if (response.relatorio.qtde_visitantes > 0)
                                    conversion = (float)response.relatorio.qtde_compradores / (float)response.relatorio.qtde_visitantes * 100;

                                double markup = 0;
                                double profit = 0;
                                // Profit is sales minus cost, and markup is profit over cost, e.g.
                                // sales 150 and cost 100 give profit 50 and markup 50.00%. Both
                                // stay 0 when sales are not positive.
                                if (response.relatorio.vr_total_venda > 0)
                                {
                                    profit = response.relatorio.vr_total_venda - response.relatorio.vr_total_custo;
                                    markup = profit / response.relatorio.vr_total_custo * 100;
                                }

                                // The start and end times are parsed from strings, shifted by
                                // AdjustTimeZone and written back into the report as HH:mm:ss.
                                // infoText then keeps only the first five characters, e.g.
                                // "14:05:30" shows as "14:05".
                                response.relatorio.horario_inicial = DateTimeHelper.AdjustTimeZone(DateTimeHelper.ConvertStrDate(response.relatorio.horario_inicial)).ToString("HH:mm:ss");
                                response.relatorio.horario_final = DateTimeHelper.AdjustTimeZone(DateTimeHelper.ConvertStrDate(response.relatorio.horario_final)).ToString("HH:mm:ss");
                                response.relatorio.datareg = DateTimeHelper.AdjustTimeZone(response.relatorio.datareg);

                                infoText.Text = "Round " + response.relatorio.rodada + " from " + response.relatorio.horario_inicial.Substring(0, 5) + " to " + response.relatorio.horario_final.Substring(0, 5) + " hrs";
                                businessNameText.Text = response.relatorio.nome_fantasia;
                                productsSelledText.Text = response.relatorio.qtde_produtos_vendidos.ToString();
                                buyersText.Text = response.relatorio.qtde_compradores.ToString();
                                // All money fields go through MaskHelper.ToMoney with the same
                                // arguments and a "$ " prefix.
                                cashPaymentText.Text = MaskHelper.ToMoney(response.relatorio.vr_total_a_vista, 999999, false, "$ ");
                                deferredPaymentText.Text = MaskHelper.ToMoney(response.relatorio.vr_total_a_prazo, 999999, false, "$ ");
                                // The total is computed here as the sum of the two payment amounts
                                // rather than read from the report.
                                totalPaymentText.Text = MaskHelper.ToMoney(response.relatorio.vr_total_a_prazo + response.relatorio.vr_total_a_vista, 999999, false, "$ ");
                                visitorsText.Text = response.relatorio.qtde_visitantes.ToString();
                                visitorsConversionText.Text = conversion.ToString("N2") + "%";
                                markupText.Text = markup.ToString("N2") + "%";
                                profitText.Text = MaskHelper.ToMoney(profit, 999999, false, "$ ");

                                // When acesso_antecipado is positive, both chart cards are shown.
                                // Otherwise only the early-access content blocks are made visible,
                                // and the cards keep their layout visibility.
                                if(response.relatorio.acesso_antecipado > 0)
                                {
                                    // Sorting by quantidade, descending, puts the largest slices
                                    // first in the pie and the legend. With a null or empty list
                                    // no chart is built and the empty text is left as it is.
                                    if (response.relatorio.canais_vendas != null && response.relatorio.canais_vendas.Count > 0)
                                        UpdatePurchaseChannelsChart(response.relatorio.canais_vendas.OrderByDescending(x => x.quantidade).ToList());

                                    if (response.relatorio.feedbacks != null && response.relatorio.feedbacks.Count > 0)
                                        UpdateVisitorsFeedbacksChart(response.relatorio.feedbacks.OrderByDescending(x => x.quantidade).ToList());

                                    purchaseChannelsCard.Visibility = ViewStates.Visible;
                                    visitorsFeedbacksCard.Visibility = ViewStates.Visible;
                                }
                                else
                                {
                                    purchaseChannelsEarlyAccessContent.Visibility = ViewStates.Visible;
                                    visitorsFeedbacksEarlyAccessContent.Visibility = ViewStates.Visible;
                                }

                                // The product summary list goes straight to the adapter. The
                                // dynamic height is applied after the adapter is attached, because
                                // the list sits inside the ScrollView.
                                var adapter = new SalesReportsProductOverviewAdapter(this, response.relatorio.resumo_produtos);
                                productsList.Adapter = adapter;
                                ListHelper.SetDynamicHeight(productsList);
                            }, null);
                        }
                        else
                        {
                            // Any retorno other than "ok" or "unauthorized" is thrown so it lands
                            // in the same catch as parse failures and shows the retry dialog.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        Application.SynchronizationContext.Post(e =>
                        {
                            // The dialog is not cancelable, so the user must choose. Try Again
                            // reruns the whole fetch with the same id, and Cancel closes the
                            // activity.
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try Again", (sender, args) => {
                                asyncGetRelatorioVenda(id_relatorio);
                            });
                            builder.SetNegativeButton("Cancel", (sender, args) => {
                                Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Nested holder of a tipo and a valor. The constructor takes an int valor and stores it
        /// widened to float.
        /// </summary>
        public class ChannelItem
        {
            public string tipo { get; set; }
            public float valor { get; set; }

            public ChannelItem(string tipo, int valor)
            {
                this.tipo = tipo;
                this.valor = valor;
            }
        }

        /// <summary>
        /// Converts each channel's quantidade to a percentage of the sum in place, e.g. counts 3
        /// and 1 become 75 and 25. The list items are the same objects as in the report, so they
        /// are changed too. It then builds a pie with one randomly tinted slice per channel and
        /// swaps it in for the empty text.
        /// </summary>
        public void UpdatePurchaseChannelsChart(List<CanalVendaRelatorioVendaItem> channels)
        {
            float total = channels.Sum(x => x.quantidade);

            channels.ForEach(x => x.quantidade = (x.quantidade * 100) / total);

            this.purchaseChannelsChart.SetUsePercentValues(true);

            this.purchaseChannelsChart.Description.Enabled = false;
            this.purchaseChannelsChart.SetDrawEntryLabels(false);

            this.purchaseChannelsChart.Legend.Enabled = true;
            this.purchaseChannelsChart.Legend.TextSize = 14;

            // The extra bottom offset and the negative legend YOffset work together so the
            // vertical legend, drawn inside the chart, sits in the space reserved below the pie.
            this.purchaseChannelsChart.ExtraBottomOffset = 30;

            var l = this.purchaseChannelsChart.Legend;
            l.Orientation = Legend.LegendOrientation.Vertical;
            l.SetDrawInside(true);
            l.YOffset = -20f;
            l.WordWrapEnabled = false;

            IList<PieEntry> dataList = new List<PieEntry>();
            IList<int> colors = new List<int>();

            Random random = new Random();
            Color baseColor = Color.FromArgb(184, 0, 255);

            // Each color channel is drawn between the base color and 255. R ranges from 184 to
            // 254, G from 0 to 254, and B stays 255 because 255 − 255 is 0.
            foreach (var c in channels)
            {
                int r = (int)(baseColor.R + random.NextDouble() * (255 - baseColor.R));
                int g = (int)(baseColor.G + random.NextDouble() * (255 - baseColor.G));
                int b = (int)(baseColor.B + random.NextDouble() * (255 - baseColor.B));

                // The legend label repeats the percentage with one decimal, e.g. a channel at 75
                // is labelled with "(75.0%)".
                dataList.Add(new PieEntry(c.quantidade, c.descricao + " (" + c.quantidade.ToString("N1") + "%)"));
                colors.Add(Color.FromArgb(r, g, b).ToArgb());
            }

            var pieDataSet = new PieDataSet(dataList, "")
            {
                SliceSpace = 3,
                SelectionShift = 5
            };

            pieDataSet.ValueTextSize = 12f;
            // Paired with SetUsePercentValues(true), the slice values are drawn as percentages.
            pieDataSet.ValueFormatter = new MikePhil.Charting.Formatter.PercentFormatter();
            pieDataSet.SetColors(colors.ToArray());

            var data = new PieData(pieDataSet);
            data.SetDrawValues(true);

            this.purchaseChannelsChart.Data = data;
            // Passing null clears any slice highlighted from earlier data before Invalidate
            // redraws the chart.
            this.purchaseChannelsChart.HighlightValues(null);

            this.purchaseChannelsChart.Invalidate();

            this.purchaseChannelsEmptyText.Visibility = ViewStates.Gone;
            this.purchaseChannelsChart.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Does the same percentage rewrite, pie setup and visibility switch as the channel chart
        /// for the feedback items. It reserves more bottom space (50 instead of 30) and moves the
        /// legend further up (−40).
        /// </summary>
        public void UpdateVisitorsFeedbacksChart(List<FeedbackRelatorioVendaItem> feedbacks)
        {
            float total = feedbacks.Sum(x => x.quantidade);

            feedbacks.ForEach(x => x.quantidade = (x.quantidade * 100) / total);

            this.visitorsFeedbacksChart.SetUsePercentValues(true);

            this.visitorsFeedbacksChart.Description.Enabled = false;
            this.visitorsFeedbacksChart.SetDrawEntryLabels(false);

            this.visitorsFeedbacksChart.Legend.Enabled = true;
            this.visitorsFeedbacksChart.Legend.TextSize = 14;

            this.visitorsFeedbacksChart.ExtraBottomOffset = 50;

            var l = this.visitorsFeedbacksChart.Legend;
            l.Orientation = Legend.LegendOrientation.Vertical;
            l.SetDrawInside(true);
            l.YOffset = -40f;
            l.WordWrapEnabled = false;

            IList<PieEntry> dataList = new List<PieEntry>();
            IList<int> colors = new List<int>();

            Random random = new Random();
            Color baseColor = Color.FromArgb(184, 0, 255);

            foreach (var f in feedbacks)
            {
                // GetDoubleRand(0.25, 0.75) keeps the tints in a middle band. R lands from 201 to
                // 237 and G from 63 to 191, while B stays 255 because the base already has it at
                // full.
                int r = (int)(baseColor.R + GetDoubleRand(0.25, 0.75) * (255 - baseColor.R));
                int g = (int)(baseColor.G + GetDoubleRand(0.25, 0.75) * (255 - baseColor.G));
                int b = (int)(baseColor.B + GetDoubleRand(0.25, 0.75) * (255 - baseColor.B));

                dataList.Add(new PieEntry(f.quantidade, f.descricao + " (" + f.quantidade.ToString("N1") + "%)"));
                colors.Add(Color.FromArgb(r, g, b).ToArgb());
            }

            var pieDataSet = new PieDataSet(dataList, "")
            {
                SliceSpace = 3,
                SelectionShift = 5
            };

            pieDataSet.ValueTextSize = 12f;
            pieDataSet.ValueFormatter = new MikePhil.Charting.Formatter.PercentFormatter();
            pieDataSet.SetColors(colors.ToArray());

            var data = new PieData(pieDataSet);
            data.SetDrawValues(true);

            this.visitorsFeedbacksChart.Data = data;
            this.visitorsFeedbacksChart.HighlightValues(null);

            this.visitorsFeedbacksChart.Invalidate();

            this.visitorsFeedbacksEmptyText.Visibility = ViewStates.Gone;
            this.visitorsFeedbacksChart.Visibility = ViewStates.Visible;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Only a non-null user is written, under the same "savedUsuario" key that OnCreate
            // reads back.
            if (usuario != null)
            {
                var savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        /// <summary>
        /// Returns a value scaled from NextDouble into [minimum, maximum), e.g. a draw of 0.5 with
        /// 0.25 and 0.75 gives 0.5. A new Random is created on each call.
        /// </summary>
        public double GetDoubleRand(double minimum, double maximum)
        {
            Random random = new Random();
            return random.NextDouble() * (maximum - minimum) + minimum;
        }
    }
}
