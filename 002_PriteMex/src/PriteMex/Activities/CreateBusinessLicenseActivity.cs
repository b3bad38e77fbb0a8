/*
 * Shows the details of one expansion license passed in as JSON and lets the signed-in user buy it.
 * OnCreate restores or loads the user through LoginHelper, fills the license fields and wires the
 * confirm button to a PerformOperationFragment. Only when that fragment raises OnConfirm does
 * asyncComprarLicencaExpansao send the purchase to GameApi. The reply is parsed on a worker thread
 * and each UI reaction is posted back to the application's synchronization context. On success the
 * user's money and turns are updated and stored again, and the activity finishes with Result.Ok;
 * OnSaveInstanceState keeps the user across recreation.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "CreateBusinessLicenseActivity")]
    public class CreateBusinessLicenseActivity : AppCompatActivity
    {
        /// <summary>
        /// Used by OnCreate and the purchase call, and by the unauthorized path, which clears the
        /// stored user through it.
        /// </summary>
        LoginHelper loginHelper;
        Usuario usuario;
        /// <summary>
        /// Kept as fields because the confirm callback hides confirmBtn and shows loader while the
        /// request runs; neither is switched back afterwards, even on retry.
        /// </summary>
        Button confirmBtn;
        ProgressBar loader;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.view_layout);

            var mNestScrollView = FindViewById<NestedScrollView>(Resource.Id.nestedScrollView);
            var oneLayerView = LayoutInflater.From(this).Inflate(Resource.Layout.create_business_license_layout, null);
            mNestScrollView.AddView(oneLayerView);

            loginHelper = new LoginHelper(this);
            // A user written to the bundle by OnSaveInstanceState is pushed into LoginHelper
            // first, so the GetUsuario call below returns that copy after recreation.
            if (savedInstanceState != null)
            {
                string savedUsuarioStr = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioStr != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioStr), true);
            }
            usuario = loginHelper.GetUsuario();
            // Without a user there is nothing to show or charge, so control goes back to
            // MainActivity and the rest of setup is skipped.
            if (usuario == null)
            {
                StartActivity(new Android.Content.Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
            TextView licenseNameV = FindViewById<TextView>(Resource.Id.licenseNameV);
            TextView qtdBusinessV = FindViewById<TextView>(Resource.Id.qtdBusinessV);
            TextView valueLicenseV = FindViewById<TextView>(Resource.Id.valueLicenseV);
            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);

            backBtn.Click += (e, i) =>
            {
                backBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // The caller must supply a "licenseJson" extra; the same deserialized object feeds
            // both the labels and the price passed to the operation fragment.
            var licenca = JsonConvert.DeserializeObject<Models.LicencaExpansao>(Intent.GetStringExtra("licenseJson"));
            licenseNameV.Text = licenca.dlicenca;
            qtdBusinessV.Text = licenca.max_qtde_empresas.ToString();
            valueLicenseV.Text = MaskHelper.ToMoney(licenca.vr_licenca, 10000, symbol: "$ ");
            confirmBtn.Click += (e, i) =>
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                var fragment = new PerformOperationFragment(
                    this, usuario,
                    "Buy license",
                    1, licenca.vr_licenca, usuario.personagem.dinheiro,
                    "Safe Box", "Personal", "Cash");
                fragment.Show(SupportFragmentManager, "performOperation");
                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();
                    // Hiding the button before the request keeps it from being pressed again while
                    // the purchase is in flight.
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;
                    asyncComprarLicencaExpansao();
                };
            };
        }

        /// <summary>
        /// Refreshes the header from usuario each time the activity becomes visible, so values
        /// updated elsewhere show when returning here.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            var rodadaText = FindViewById<TextView>(Resource.Id.rodadaText);
            var turnosText = FindViewById<TextView>(Resource.Id.turnosText);
            var dinheiroText = FindViewById<TextView>(Resource.Id.dinheiroText);

            rodadaText.Text = usuario.rodada.ToString();
            turnosText.Text = usuario.personagem.turnos.ToString();
            dinheiroText.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, symbol: "$ ");
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or see its errors; the work runs inside
        /// Task.Run and blocks there on the API task's Result, keeping the main thread free.
        /// </summary>
        public async void asyncComprarLicencaExpansao()
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                GameApi api = new GameApi();
                var httpResponse = api.ComprarLicencaExpansao(usuario, loginHelper).Result;

                // Once the activity is finishing, the reply is dropped and no dialog or result is
                // posted.
                if (!IsFinishing)
                {
                    try
                    {
                        // Only retorno, dinheiro and turnos are read; a reply that cannot be
                        // parsed throws here and ends in the connection dialog below.
                        var response = JsonConvert.DeserializeAnonymousType(httpResponse, new
                        {
                            retorno = "",
                            dinheiro = 0.0f,
                            turnos = 0,
                        });
                        // An unauthorized reply clears the stored user and opens MainActivity
                        // expecting RESULT_RELOGIN back.
                        if (response.retorno == "unauthorized")
                        {
                            // This code runs on a worker thread, so every view, dialog and
                            // activity call is posted to the application's synchronization
                            // context.
                            Android.App.Application.SynchronizationContext.Post((_) =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(
                                    new Android.Content.Intent(this, typeof(MainActivity)),
                                    RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "dinheiro-insuficiente")
                        {
                            Android.App.Application.SynchronizationContext.Post((_) =>
                            {
                                var builder = new AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("You don't have enough money.");
                                // Both shortage replies leave the purchase undone and finish with
                                // Result.Canceled once the dialog is dismissed.
                                builder.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    SetResult(Result.Canceled);
                                    Finish();
                                });
                                builder.Show();
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            Android.App.Application.SynchronizationContext.Post((_) =>
                            {
                                var builder = new AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("You don't have enough turns.");
                                builder.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    SetResult(Result.Canceled);
                                    Finish();
                                });
                                builder.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post((e) =>
                            {
                                // The server's new money and turn counts replace the local ones
                                // and are written back through LoginHelper before Result.Ok is
                                // returned to the caller.
                                usuario.personagem.dinheiro = response.dinheiro;
                                usuario.personagem.turnos = response.turnos;
                                loginHelper.SetUsuario(usuario, true);
                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                SetResult(Result.Ok);
                                Finish();
                            }, null);
                        }
                        else
                        {
                            // Any other retorno is treated like a parse failure: the throw lands
                            // in the empty catch and falls through to the connection dialog.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                        // Skips the connection dialog after any recognized reply.
                        return;
                    }
                    catch (Exception) { }

                    Android.App.Application.SynchronizationContext.Post((_) =>
                    {
                        var builder = new AlertDialog.Builder(this);
                        builder.SetTitle("Warning!");
                        builder.SetCancelable(false);
                        builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                        builder.SetPositiveButton("Try again", (sender, e) =>
                        {
                            // Try again reruns the whole request; the loader stays visible and the
                            // confirm button hidden meanwhile.
                            asyncComprarLicencaExpansao();
                        });
                        builder.SetNegativeButton("Cancel", (sender, x) =>
                        {
                            Finish();
                        });
                        builder.Show();
                    }, null);
                }
            });
        }

        /// <summary>
        /// Serializes the user under "savedUsuario", the key OnCreate reads back.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                var usuarioStr = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioStr);
            }
        }
    }
}
