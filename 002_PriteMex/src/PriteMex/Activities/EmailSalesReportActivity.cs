/*
 * Loads a sales report email for one company and round, then shows sales totals, buyer and visitor
 * counts, conversion rate, markup and profit. OnCreate restores the logged-in user or sends the
 * app to MainActivity, binds the views and starts the fetch with the "id_email", "id_empresa" and
 * "rodada" extras. The fetch waits for the API on a background thread and parses a retorno status
 * and an EmailRelatorioVenda. On "ok" it posts work to the UI thread that derives the rates,
 * shifts the round's times and fills the text views. "unauthorized" clears the user and opens
 * MainActivity for relogin. Any other status or a parsing failure shows a retry-or-cancel dialog.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "EmailSalesReportActivity")]
    public class EmailSalesReportActivity : Activity
    {
        /// <summary>
        /// Session state: usuario is set once in OnCreate, sent with the report request and written
        /// out in OnSaveInstanceState.
        /// </summary>
        private LoginHelper loginHelper;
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

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.email_sales_report_activity);

            // Setta objeto de login
            loginHelper = new LoginHelper(this);
            // After the activity is recreated, the JSON user saved by OnSaveInstanceState goes
            // back into the helper before GetUsuario reads it.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            // Resgata usuario logado
            usuario = loginHelper.GetUsuario();

            // With no logged-in user, control goes to MainActivity and OnCreate stops before
            // binding views or starting the request.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            // Botao de voltar
            var closeBtn = FindViewById<ImageView>(Resource.Id.backButton);

            // Carregamento
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            scrollView = FindViewById<ScrollView>(Resource.Id.content);

            infoText = FindViewById<TextView>(Resource.Id.info_txt);
            businessNameText = FindViewById<TextView>(Resource.Id.emp_nome_fantasia_txt);
            productsSelledText = FindViewById<TextView>(Resource.Id.qtd_produtos_vendidos_txt);
            buyersText = FindViewById<TextView>(Resource.Id.qtd_compradores_txt);
            cashPaymentText = FindViewById<TextView>(Resource.Id.total_a_vista_txt);
            deferredPaymentText = FindViewById<TextView>(Resource.Id.total_a_preco_txt);
            totalPaymentText = FindViewById<TextView>(Resource.Id.total_venda_txt);
            visitorsText = FindViewById<TextView>(Resource.Id.qtd_visitantes_txt);
            visitorsConversionText = FindViewById<TextView>(Resource.Id.pct_conversao_txt);
            markupText = FindViewById<TextView>(Resource.Id.pct_markup_txt);
            profitText = FindViewById<TextView>(Resource.Id.resultado_txt);

            // Gives brief fade feedback on the back button, then closes the screen.
            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1, 0.8f));

                Finish();
            };

            // Each of the three extras becomes 0 when it is missing and goes to the API as is.
            int id_email = Intent.GetIntExtra("id_email", 0);
            int id_empresa = Intent.GetIntExtra("id_empresa", 0);
            int rodada = Intent.GetIntExtra("rodada", 0);

            asyncGetEmailRelatorioVenda(id_email, id_empresa, rodada);
            
        }

        /// <summary>
        /// This is async void, so it cannot be awaited. The blocking .Result runs inside Task.Run,
        /// which keeps the UI thread free while the request is pending.
        /// </summary>
        public async void asyncGetEmailRelatorioVenda(int id_email, int id_empresa, int rodada)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string result = gameApi.GetEmailRelatorioVenda(this.usuario, loginHelper, id_email, id_empresa, rodada).Result;
                // When the screen is already closing, the reply is dropped without parsing or
                // touching views.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template that only gives DeserializeAnonymousType the expected shape;
                        // the parsed reply replaces it.
                        var response = new { retorno = "", email = new EmailRelatorioVenda() };
                        response = JsonConvert.DeserializeAnonymousType(result, response);

                        // No return is needed here because nothing runs after the if chain.
                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(e =>
                            {
                                loginHelper.ClearUsuario();

                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // The calculations and view updates all run on the UI thread, because
                            // views may only be changed there.
                            Application.SynchronizationContext.Post(e =>
                            {
                                loader.Visibility = ViewStates.Gone;
                                scrollView.Visibility = ViewStates.Visible;
                                // Each value stays 0 when its guard below fails, so the screen
                                // shows 0.00% or zero instead of dividing by zero visitors.
                                float convPct = 0;
                                double markup = 0;
                                double profit = 0;

                                if(response.email.qtde_visitantes > 0)
                                {
                                    // The float casts make this a fractional division. For
                                    // example, 12 buyers over 48 visitors gives 0.25 × 100 = 25,
                                    // shown as "25.00%".
                                    convPct = (((float)response.email.qtde_compradores / (float)response.email.qtde_visitantes) * 100);
                                }

                                // Profit and markup are computed only when there were sales.
                                // Otherwise both stay 0.
                                if(response.email.vr_total_venda > 0)
                                {
                                    profit = response.email.vr_total_venda - response.email.vr_total_custo;

                                    // Markup is profit relative to cost. For example, sales of 150
                                    // against a cost of 100 give a profit of 50 and a markup of
                                    // 50.
                                    markup = profit / response.email.vr_total_custo * 100;
                                }

                                // The start and end times arrive as strings. They are parsed,
                                // shifted with DateTimeHelper and written back in HH:mm:ss form,
                                // which the Substring(0, 5) calls below rely on.
                                response.email.horario_inicial = DateTimeHelper.AdjustTimeZone(DateTimeHelper.ConvertStrDate(response.email.horario_inicial)).ToString("HH:mm:ss");
                                response.email.horario_final = DateTimeHelper.AdjustTimeZone(DateTimeHelper.ConvertStrDate(response.email.horario_final)).ToString("HH:mm:ss");
                                response.email.datareg = DateTimeHelper.AdjustTimeZone(response.email.datareg);

                                // For example, times "14:00:00" and "14:30:00" give "Round 3 from
                                // 14:00 to 14:30 hrs".
                                infoText.Text = "Round " + response.email.rodada.ToString() + " from " + response.email.horario_inicial.Substring(0, 5) + " to " + response.email.horario_final.Substring(0, 5) + " hrs";
                                businessNameText.Text = response.email.nome_fantasia;
                                productsSelledText.Text = response.email.qtde_produtos_vendidos.ToString();
                                buyersText.Text = response.email.qtde_compradores.ToString();
                                cashPaymentText.Text = MaskHelper.ToMoney(response.email.vr_total_a_vista);
                                deferredPaymentText.Text = MaskHelper.ToMoney(response.email.vr_total_a_prazo);
                                // The total shown is the sum of the deferred and cash amounts,
                                // which is computed here rather than read from vr_total_venda.
                                totalPaymentText.Text = MaskHelper.ToMoney(response.email.vr_total_a_prazo + response.email.vr_total_a_vista);
                                visitorsText.Text = response.email.qtde_visitantes.ToString();
                                // N2 gives two decimals in the current culture's number format.
                                visitorsConversionText.Text = convPct.ToString("N2") + "%";
                                markupText.Text = markup.ToString("N2") + "%";
                                profitText.Text = MaskHelper.ToMoney(profit);
                            }, null);
                        }
                        else
                            throw new Exception("Invalid return: " + response.retorno);
                    }
                    catch (Exception)
                    {
                        // Handles parsing failures and unexpected statuses. The dialog cannot be
                        // dismissed, so the user must retry or close the screen.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try Again", (sender, e) => {
                                // Retry reruns the fetch with the same email, company and round
                                // ids taken from the intent.
                                asyncGetEmailRelatorioVenda(id_email, id_empresa, rodada);
                            });
                            builder.SetNegativeButton("Cancel", (sender, e) => {
                                Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
            
        }
        /// <summary>
        /// Keeps the user as JSON under "savedUsuario" so that OnCreate can restore the session
        /// when the activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (this.usuario != null)
            {
                var savedUsuario = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
