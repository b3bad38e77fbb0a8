/*
 * Lets a user edit the approval criteria of one credit line, which arrives as JSON in the
 * "lineJson" intent extra: a minimum revenue field with a live money preview, plus sliders for
 * minimum score, minimum time in activity and maximum active contracts. The signed-in user is
 * restored from saved state or from LoginHelper, and with no user the screen hands off to
 * MainActivity. Confirming validates the revenue and then asks for confirmation in
 * PerformOperationFragment. After that, asyncAlterarLinhaCreditoEmprestimoCriterios sends the
 * values from a background task and posts each outcome back to the main thread. On success the
 * server's turn count is stored, Result.Ok is set and the screen closes.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Util;
using AndroidX.Core.Widget;
using Google.Android.Material.Slider;
using PriteMex.Adapters;
using AndroidX.AppCompat.App;
using Newtonsoft.Json;
using PriteMex.Models;
using PriteMex.Helpers;
using AndroidX.Fragment.App;
using PriteMex.Fragments;
using Google.Android.Material.TextField;
using System.Net.Http;
using Bumptech.Glide;
using PriteMex.Api;
using Bumptech.Glide.Load.Resource.Bitmap;

namespace PriteMex.Activities
{
    [Activity(Label = "EmployeesBankManagerLoansCreditLinesDetailActivity", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class EmployeesBankManagerLoansCreditLinesDetailActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// loginHelper persists the signed-in user, and usuario is the in-memory copy used for the
        /// header and the request.
        /// </summary>
        LoginHelper loginHelper;
        Usuario usuario;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_employee_loansCreditLinesDetail);

            var scroll = FindViewById<NestedScrollView>(Resource.Id.scroll);
            var inflater = (LayoutInflater)GetSystemService(LayoutInflaterService);
            var childView = inflater.Inflate(Resource.Layout.header_menu_layout, null);
            scroll.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            scroll.AddView(childView);

            // Saved state is written back into the helper before GetUsuario runs, so a restored
            // user takes priority over whatever the helper held.
            loginHelper = new LoginHelper(this);
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }
            usuario = loginHelper.GetUsuario();

            // With no user the screen cannot build its header or request, so it goes to
            // MainActivity and stops here.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            var previewText = FindViewById<TextView>(Resource.Id.previewText);
            var minRevenueEdt = FindViewById<EditText>(Resource.Id.minRevenueEdt);
            var minScoreSlider = FindViewById<Slider>(Resource.Id.minScoreSlider);
            var minUptimeSlider = FindViewById<Slider>(Resource.Id.minUptimeSlider);
            var maxContractsSlider = FindViewById<Slider>(Resource.Id.maxContractsSlider);
            var confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            var loader = FindViewById<ProgressBar>(Resource.Id.loader);

            // The "lineJson" extra is required: linha is read without a null check, both here and
            // in the confirm handler.
            LinhaCreditoEmprestimo linha = JsonConvert.DeserializeObject<LinhaCreditoEmprestimo>(Intent.GetStringExtra("lineJson"));

            // When the line has no criteria, the field and sliders keep their layout defaults.
            if (linha.criterios != null)
            {
                // The preview uses the same ToMoney call as the TextChanged handler, so it looks
                // the same before and after editing.
                previewText.Text = MaskHelper.ToMoney(linha.criterios.faturamento_min, 10000, false, "$ ");
                minRevenueEdt.Text = linha.criterios.faturamento_min.ToString();
                minScoreSlider.Value = linha.criterios.score_min;
                minUptimeSlider.Value = linha.criterios.tempo_atividade_min;
                maxContractsSlider.Value = linha.criterios.max_contratos_ativos;
            }

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, .8f));
                Finish();
            };
            // A value that is empty or not numeric, such as "12a", clears the preview instead of
            // showing a stale amount.
            minRevenueEdt.TextChanged += (s, e) =>
            {
                if (double.TryParse(minRevenueEdt.Text.Trim(), out double valor))
                {
                    previewText.Text = MaskHelper.ToMoney(valor, 10000, false, "$ ");
                }
                else
                {
                    previewText.Text = "";
                }
            };
            confirmBtn.Click += delegate
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1f, .8f));
                // Only the revenue is validated here, because each slider always holds a numeric
                // value.
                if (!(double.TryParse(minRevenueEdt.Text.Trim(), out double faturamento_min)))
                {
                    var msgAlert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                    msgAlert.SetTitle("Warning!");
                    msgAlert.SetCancelable(false);
                    msgAlert.SetMessage("Enter the Minimum Revenue amount.");

                    msgAlert.SetNegativeButton("Cancel", (sender, e) => { });
                    msgAlert.Show();
                    return;
                }
                PerformOperationFragment performFragment = new PerformOperationFragment(this, usuario, "Change criteria for credit approval", 1, 0);
                performFragment.Show(SupportFragmentManager, "performOperation");
                // The slider values are read when the fragment confirms, not when the button was
                // clicked, while faturamento_min was already parsed at click time.
                performFragment.OnConfirm += delegate
                {
                    performFragment.Dismiss();
                    // The button is hidden while the loader shows, so the same change cannot be
                    // sent again from here while the request is pending.
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    asyncAlterarLinhaCreditoEmprestimoCriterios(
                        linha.id_produto_financeiro,
                        usuario.empresa.id_empresa,
                        faturamento_min,
                        (int)minScoreSlider.Value,
                        (int)minUptimeSlider.Value,
                        (int)maxContractsSlider.Value
                    );
                };
            };
        }

        /// <summary>
        /// Fills the header with the round, turns and company balance from usuario each time the
        /// activity starts.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView rodadaText = FindViewById<TextView>(Resource.Id.rodadaText);
            TextView turnosText = FindViewById<TextView>(Resource.Id.turnosText);
            TextView saldoText = FindViewById<TextView>(Resource.Id.saldoText);
            TextView saldoTitleText = FindViewById<TextView>(Resource.Id.saldoTitleText);

            rodadaText.Text = usuario.rodada.ToString();
            turnosText.Text = usuario.personagem.turnos.ToString();
            saldoText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            saldoTitleText.Text = "Business $";
        }

        /// <summary>
        /// The API call runs inside Task.Run and blocks on .Result there, off the UI thread. The
        /// reply's retorno selects one path: "unauthorized" starts a relogin, "turno-insuficiente"
        /// shows a warning, "ok" commits, and any other value or failure leads to the retry dialog.
        /// </summary>
        public async void asyncAlterarLinhaCreditoEmprestimoCriterios(
            int id_produto_financeiro,
            int id_empresa,
            double faturamento_min,
            int score_min,
            int tempo_atividade_min,
            int max_contratos_ativos
        )
        {
            await Task.Run(() => {
                 BankApi bankApi = new BankApi(new GameApi());
                var responseRequest = bankApi.SetBankLinhasCreditoCriterios(
                    usuario,
                    loginHelper,
                    id_produto_financeiro,
                    id_empresa,
                    faturamento_min,
                    score_min,
                    tempo_atividade_min,
                    max_contratos_ativos
                ).Result;

                // If the user has left the screen while the request ran, no dialog or result is
                // posted.
                if (IsFinishing)
                    return;

                try
                {
                    // The anonymous template fixes the shape being read: a string retorno and an
                    // int turnos.
                    var definition = new { retorno = "", turnos = 0 }; ;
                    var response = JsonConvert.DeserializeAnonymousType(responseRequest, definition);
                    if (response.retorno == "unauthorized")
                    {
                        // Views and activities may only be touched on the main thread, so each
                        // outcome is posted there from the background task.
                        Application.SynchronizationContext.Post((_) => {
                            loginHelper.ClearUsuario();
                            // Clears the stored user and waits for MainActivity's result, which
                            // OnActivityResult handles.
                            StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                        return;
                    }
                    if (response.retorno == "turno-insuficiente")
                    {
                        Application.SynchronizationContext.Post((_) => {
                            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("You don't have enough turns.");

                            alert.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            alert.Show();
                            return;
                        }, null);
                        return;
                    }
                    if (response.retorno != "ok")
                    {
                        // An unknown retorno is thrown into the same catch as a network or parse
                        // failure, so it also offers Try again.
                        throw new Exception("Invalid return: " + response.retorno);
                    }
                    Application.SynchronizationContext.Post((_) => {
                        // The server's turn count replaces the local value and is persisted, so
                        // screens that read the user later see the spent turns.
                        usuario.personagem.turnos = response.turnos;
                        loginHelper.SetUsuario(usuario, true);
                        Toast.MakeText(this, "Successfully performed operation!", ToastLength.Short).Show();
                        SetResult(Result.Ok);
                        Finish();
                    }, null);
                }
                catch (Exception)
                {
                    Application.SynchronizationContext.Post((_) => {
                        var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetCancelable(false);
                        alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                        alert.SetPositiveButton("Try again", (sender, e) =>
                        {
                            // Retries with the same captured arguments. The loader stays visible
                            // because the confirm button is never restored.
                            asyncAlterarLinhaCreditoEmprestimoCriterios(id_produto_financeiro, id_empresa, faturamento_min, score_min, tempo_atividade_min, max_contratos_ativos);
                            return;
                        });
                        alert.SetNegativeButton("Cancel", (sender, e) =>
                        {
                            Finish();
                        });
                        alert.Show();
                        return;
                    }, null);
                }
            });
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                // Stores the user as JSON under "savedUsuario", the key OnCreate reads back.
                string savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only a cancelled relogin closes the screen, and every other result is ignored.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Canceled)
            {
                Finish();
                return;
            }
        }
    }
}
