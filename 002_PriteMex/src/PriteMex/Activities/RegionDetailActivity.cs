using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views.Animations;
using Android.Views;
using Android.Graphics;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.DataProvider;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Components;
using PriteMex.Helpers;
using PriteMex.Api;
using PriteMex.Models;
using Newtonsoft.Json;
using Javax.Net.Ssl;
using AndroidX.Core.Content;

namespace PriteMex.Activities
{
    /// <summary>
    /// Shows one region's details, fetched again from the server by id. When opened with the
    /// "selectRegion" extra it can also hand that region back to the caller.
    /// </summary>
    [Activity(Label = "RegionDetailActivity")]
    public class RegionDetailActivity : Activity
    {
        // started from CreateBusinessSelRegionActivity.cs

        LoginHelper loginHelper;
        Usuario usuario;
        FrameLayout loaderLayout;
        Regiao regiao;
        TextView populationText;
        TextView incomeRangeText;
        TextView ageRangeText;
        TextView regionTypeText;
        TextView reliefText;
        TextView gdpPerCapitaText;
        TextView gdpPerRoundText;
        TextView gdpPercentText;
        TextView cardRegionTypeText;
        TextView cardRegionTypeDescriptionText;
        TextView cardReliefText;
        TextView cardReliefDescriptionText;
        HorizontalBarChart incomeRangeChart;
        BarChart ageRangeChart; 
        Button confirmBtn;

        /// <summary>
        /// Order matters here. The user is restored from the bundle before GetUsuario reads it, and
        /// the no-user check returns before any view lookup or fetch runs.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_region_detail);

            loginHelper = new LoginHelper(this);

            // recurar usuario caso necessario
            if (savedInstanceState != null)
            {
                // Reads the key written in OnSaveInstanceState, so both places must use
                // "savedUsuario".
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            usuario = loginHelper.GetUsuario(); // recupera o usuario atual

            // caso nao exista um usuario atual, levar para reinicio e base
            if (usuario == null)
            {
                // Without this return, the fetch below would run with a null usuario.
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.regionDetailCloseBtn);
            TextView title = FindViewById<TextView>(Resource.Id.regionDetailTitle);
            loaderLayout = FindViewById<FrameLayout>(Resource.Id.regionDetailLoadingLayout);
            populationText = FindViewById<TextView>(Resource.Id.regionDetailPopulationText);
            incomeRangeText = FindViewById<TextView>(Resource.Id.regionDetailIncomeRangeText);
            ageRangeText = FindViewById<TextView>(Resource.Id.regionDetailAgeRangeText);
            regionTypeText = FindViewById<TextView>(Resource.Id.regionDetailTypeText);
            reliefText = FindViewById<TextView>(Resource.Id.regionDetailReliefText);
            gdpPerCapitaText = FindViewById<TextView>(Resource.Id.regionDetailGdpPerCapitaText);
            gdpPerRoundText = FindViewById<TextView>(Resource.Id.regionDetailGdpPerRoundText);
            gdpPercentText = FindViewById<TextView>(Resource.Id.regionDetailGdpPercentText);
            cardRegionTypeText = FindViewById<TextView>(Resource.Id.regionTypeCardTypeText);
            cardRegionTypeDescriptionText = FindViewById<TextView>(Resource.Id.regionTypeCardDescriptionText);
            cardReliefText = FindViewById<TextView>(Resource.Id.regionTypeCardReliefText);
            cardReliefDescriptionText = FindViewById<TextView>(Resource.Id.regionTypeCardReliefDescriptionText);
            incomeRangeChart = FindViewById<HorizontalBarChart>(Resource.Id.regionDetailIncomeRangeBarChart);
            ageRangeChart = FindViewById<BarChart>(Resource.Id.regionDetailAgeRangeBarChart);
            confirmBtn = FindViewById<Button>(Resource.Id.regionDetailConfirmBtn);

            // close by touch
            closeBtn.Click += (e, i) => {
                AlphaAnimation alphaAnimation = new AlphaAnimation(1, 0.8f);
                closeBtn.StartAnimation(alphaAnimation);
                this.Finish();
            };

            // The "json" extra must hold a serialized Regiao. Until the fetch finishes, only
            // dregiao and id_regiao from it are used.
            regiao = JsonConvert.DeserializeObject<Regiao>(Intent.GetStringExtra("json"));
            title.Text = regiao.dregiao;

            // ativar botao de confirmar caso veio da tela de criar negocio
            if(Intent.GetBooleanExtra("selectRegion", false))
            {
                confirmBtn.Visibility = ViewStates.Visible;
                confirmBtn.Click += (e, i) => {
                    // retornar resultado para CreateBusinessSelRegionActivity
                    Intent resultadoRegiao = new Intent();
                    // If the fetch has finished, regiao is the server's copy (replaced in the
                    // success callback). If Confirm is pressed before that, the caller gets the
                    // partial Regiao that came in through the intent.
                    resultadoRegiao.PutExtra("regionJson", JsonConvert.SerializeObject(regiao)); // enviando regiao com todos os dados preenchidos para proxima tela
                    SetResult(Result.Ok, resultadoRegiao);
                    this.Finish();
                };
            }

            // iniciar consulta
            asyncGetRegiao();
        }

        /// <summary>
        /// async void with the work on a thread-pool thread. The network call blocks that worker on
        /// .Result, so the UI thread stays free. Every view change is posted back through
        /// Application.SynchronizationContext, because views may only be touched on the main
        /// thread.
        /// </summary>
        public async void asyncGetRegiao()
        {
            await Task.Run(()=>{
                GameApi api = new GameApi();
                String regiaoJson = api.GetRegiao(usuario, loginHelper, regiao.id_regiao).Result;
                // Checked once, before parsing. The callbacks posted below do not check it again.
                if (!this.IsFinishing) // as vezes o usuario fecha a activity antes da operacao terminar
                {
                    try
                    {
                        // Template for DeserializeAnonymousType. The property names must match the
                        // JSON keys exactly or those fields stay at these defaults.
                        var response = new { retorno = "", regiao = new Regiao(), faixas_renda = new List<FaixaRendaItem>(), faixas_etarias = new List<FaixaEtariaItem>() };
                        response = JsonConvert.DeserializeAnonymousType(regiaoJson, response);

                        // Clears the stored user and asks for a new login. OnActivityResult then
                        // repeats this fetch on success or closes the screen on failure.
                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ => {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ => {
                                loaderLayout.Visibility = ViewStates.Gone;

                                // Replaces the intent's Region with the full server copy, which
                                // the confirm button later returns.
                                regiao = response.regiao;
                                populationText.Text = MaskHelper.ToMoney(regiao.populacao, 1000, false, "") + " hab.";
                                incomeRangeText.Text = regiao.dfaixa_renda;
                                ageRangeText.Text = regiao.dfaixa_etaria;
                                regionTypeText.Text = regiao.dtipo_regiao;
                                reliefText.Text = regiao.drelevo;
                                gdpPerCapitaText.Text = MaskHelper.ToMoney(regiao.pib_per_capita, 10000, false, "$ ");
                                gdpPerRoundText.Text = MaskHelper.ToMoney(regiao.pib_por_rodada, 10000, false, "$ ");
                                gdpPercentText.Text = regiao.perc_pib.ToString("N2") + "%";
                                cardRegionTypeText.Text = regiao.dtipo_regiao;
                                cardRegionTypeDescriptionText.Text = regiao.info_tipo_regiao;
                                cardReliefText.Text = regiao.drelevo;
                                cardReliefDescriptionText.Text = regiao.info_relevo;

                                // cor dinamica por faixa de renda
                                if (regiao.dfaixa_renda == "High")
                                    incomeRangeText.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.faixaRendaAlta)));
                                else if (regiao.dfaixa_renda == "Average")
                                    incomeRangeText.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.faixaRendaMedia)));
                                else if (regiao.dfaixa_renda == "Low")
                                    incomeRangeText.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.faixaRendaBaixa)));

                                setIncomeRangeChart(response.faixas_renda);
                                setAgeRangeChart(response.faixas_etarias);
                            }, null);
                        }
                        else
                            throw new System.Exception("Invalid return: " + response.retorno);
                    }
                    catch (Exception)
                    {
                        // no caso de algum erro nos dados ou retorno inalido da api
                        Application.SynchronizationContext.Post(_ => {
                            // Not cancelable, so the user must choose. Retry runs the whole fetch
                            // again; Cancel closes the screen.
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, s) => {
                                asyncGetRegiao();
                            });
                            alert.SetNegativeButton("Cancel", (sender, x) => {
                                this.Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Bars go at x = 0, 3, 6, … with width 1.5, which leaves a 1.5-unit gap. For example, 4
        /// ranges give x = 0, 3, 6, 9. An empty list gives a chart with no bars.
        /// </summary>
        public void setIncomeRangeChart(List<FaixaRendaItem> faixas_renda)
        {
            List<BarEntry> entries = new List<BarEntry>();
            int count = 0;
            foreach(FaixaRendaItem faixa in faixas_renda)
            {
                entries.Add(new BarEntry(count, (float)faixa.perc_populacao));
                count += 3; // gap entre barras
            }

            BarDataSet dataset = new BarDataSet(entries, "% Population");
            dataset.Color = ContextCompat.GetColor(this, Resource.Color.brandPrimary);
            dataset.SetDrawValues(false); // desativar valores em cima das barras

            BarData data = new BarData();
            data.AddDataSet(dataset);
            data.BarWidth = 1.5f; // largura das barras

            // desativar eixo (right) Y
            incomeRangeChart.AxisRight.Enabled = false;
            // setar formatado de decimais no eixo Y (LEFT)
            incomeRangeChart.AxisLeft.ValueFormatter = new PercentFormatter();

            Legend l = incomeRangeChart.Legend;
            l.TextSize = 16; // tamanbho da fonte em SP de acordo com a legenda de cor em cima do grafico
            l.YEntrySpace = 15; // espaco entre a primeira e segunda linha

            // criar labels dos eixos de acordo com o proprio eixo
            List<KeyValuePair<int, string>> labels = new List<KeyValuePair<int, string>>();
            // eixo X
            count = 0;
            foreach (FaixaRendaItem faixa in faixas_renda)
            {
                string label;
                // valor_min 0 is checked first, so that range always reads "Until …" even if its
                // valor_max is 99999.
                if (faixa.valor_min == 0)
                    label = "Until " + MaskHelper.ToMoney(faixa.valor_max, 1000, false, "");
                else if (faixa.valor_max == 99999)
                    label = "More than " + MaskHelper.ToMoney(faixa.valor_min, 1000, false, "");
                else
                    label = MaskHelper.ToMoney(faixa.valor_min, 1000, false, "") + " to " + MaskHelper.ToMoney(faixa.valor_max, 1000, false, "");
                // Labels are keyed by the same x values as the bars (step 3), so
                // DefaultValueFormmater can match each bar. Both loops must keep the same start
                // and step.
                labels.Add(new KeyValuePair<int, string>(count, label));
                count += 3;
            }
            XAxis xAxis = incomeRangeChart.XAxis;
            xAxis.SetDrawGridLines(false); // desativar tracos da vertical
            // With more than 6 ranges, not every bar gets a label.
            xAxis.LabelCount = 6; // 6 labels no maximo no eixo X
            xAxis.ValueFormatter = new DefaultValueFormmater(labels);
            xAxis.Position = XAxis.XAxisPosition.Bottom; // definir labels em baixo

            incomeRangeChart.Description = null; // remover descrição
            incomeRangeChart.Data = data;
            incomeRangeChart.SetDrawValueAboveBar(true); // ativar valores acima de cada barra individualmente
            incomeRangeChart.SetTouchEnabled(false); // desativar interacao do usuario de clique e zoom
            // Tells the chart its data changed. Invalidate then forces the redraw.
            incomeRangeChart.NotifyDataSetChanged(); // atualizar grafico
            incomeRangeChart.Invalidate();
        }

        /// <summary>
        /// Same layout as the income chart: bars at x = 0, 3, 6, … with labels keyed to the same x.
        /// </summary>
        public void setAgeRangeChart(List<FaixaEtariaItem> faixas_etarias)
        {
            List<BarEntry> entries = new List<BarEntry>();
            int count = 0;
            foreach (FaixaEtariaItem faixa in faixas_etarias)
            {
                entries.Add(new BarEntry(count, (float)faixa.perc_populacao));
                count += 3; // gap entre barras
            }

            BarDataSet dataset = new BarDataSet(entries, "% Population");
            dataset.Color = ContextCompat.GetColor(this, Resource.Color.brandPrimary);
            dataset.SetDrawValues(false); // desativar valores em cima das barras

            BarData data = new BarData();
            data.AddDataSet(dataset);
            data.BarWidth = 1.5f; // largura das barras

            // desativar eixo (right) Y
            ageRangeChart.AxisRight.Enabled = false;
            // setar formatado de decimais no eixo Y (LEFT)
            ageRangeChart.AxisLeft.ValueFormatter = new PercentFormatter();

            Legend l = ageRangeChart.Legend;
            l.TextSize = 16; // tamanbho da fonte em SP de acordo com a legenda de cor em cima do grafico
            l.YEntrySpace = 15; // espaco entre a primeira e segunda linha

            // criar labels dos eixos de acordo com o proprio eixo
            List<KeyValuePair<int, string>> labels = new List<KeyValuePair<int, string>>();
            // eixo X
            count = 0;
            foreach (FaixaEtariaItem faixa in faixas_etarias)
            {
                string label;
                // valor_max 99 is shown as an open-ended "More than" range. The middle case has no
                // "years old" suffix.
                if (faixa.valor_min == 0)
                    label = "Until " + faixa.valor_max + " years old";
                else if (faixa.valor_max == 99)
                    label = "More than " + faixa.valor_min + " years old";
                else
                    label = faixa.valor_min + " to " + faixa.valor_max;
                labels.Add(new KeyValuePair<int, string>(count, label));
                count += 3;
            }
            XAxis xAxis = ageRangeChart.XAxis;
            xAxis.SetDrawGridLines(false); // desativar tracos da vertical
            xAxis.LabelCount = 6; // 6 labels no maximo no eixo X
            xAxis.ValueFormatter = new DefaultValueFormmater(labels);
            xAxis.Position = XAxis.XAxisPosition.Bottom; // definir labels em baixo

            ageRangeChart.Description = null; // remover descrição
            ageRangeChart.Data = data;
            ageRangeChart.SetDrawValueAboveBar(true); // ativar valores acima de cada barra individualmente
            ageRangeChart.SetTouchEnabled(false); // desativar interacao do usuario de clique e zoom
            ageRangeChart.NotifyDataSetChanged(); // atualizar grafico
            ageRangeChart.Invalidate();
        }

        /// <summary>
        /// Only the re-login request is handled. Result.Ok repeats the region fetch; any other
        /// result closes the screen because there is no user.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) // retorno de login bem sucedido na recuperacao de usuario
                asyncGetRegiao();
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                // login nao aconteceu com sucesso, fechar tela por falha de recuperar usuario
                this.Finish();
            }
        }

        /// <summary>
        /// Stores the current user as JSON so OnCreate can restore it if Android recreates the
        /// activity.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState) // caso android fechar, right em bundle para salvar atual usuario
        {
            base.OnSaveInstanceState(outState);

            // serializar para colocar no bundle
            if (usuario != null)
            {
                string usuarioSerialized = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioSerialized);
            }
        }
    }
}
