/*
 * Shows one employee offer passed in as JSON and, after the player confirms through
 * PerformOperationFragment, asks GameApi to hire that employee. The offer's monthly cost is the
 * sum of its salario, vr_previdencia, vr_fgts and vr_beneficios values. The hire call runs on a
 * worker thread, and every UI reaction is posted back to the main thread, chosen by the server's
 * "retorno" code. On success the new money and turns are saved through LoginHelper and the app
 * goes to EmployeesActivity. On a parse failure or unknown code, a retry dialog calls the hire
 * again with the same ids.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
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
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "HireEmployeeConfirmActivity")]
    public class HireEmployeeConfirmActivity : AppCompatActivity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_hire_employee_empty);

            // The screen is an empty shell layout whose scroll panel receives the confirmation
            // layout inflated here. It is attached before the FindViewById calls below so those
            // ids can be found through the activity.
            NestedScrollView dialogPanel = FindViewById<NestedScrollView>(Resource.Id.dialogPanel);
            var headerView = (LayoutInflater)this.GetSystemService(Context.LayoutInflaterService);
            View dialogHeader = headerView.Inflate(Resource.Layout.activity_hire_employee_confirm, null);
            dialogPanel.AddView(dialogHeader);
            dialogPanel.SetBackgroundColor(Color.ParseColor("#fcfcfc"));

            this.loginHelper = new LoginHelper(this);

            // A user saved before recreation is handed back to the helper first, so the read below
            // sees it.
            if (savedInstanceState != null)
            {
                var savedUsuarioJson = savedInstanceState.GetString("savedUsuario");

                if (savedUsuarioJson != null)
                {
                    this.loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), save: true);
                }
            }

            this.usuario = this.loginHelper.GetUsuario();

            // Nothing below can run without a user, because the header and the hire call read
            // usuario.empresa and usuario.personagem.
            if (this.usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            ImageView imgPerfil = FindViewById<ImageView>(Resource.Id.imgPerfil);
            TextView imgInitials = FindViewById<TextView>(Resource.Id.imgInitials);
            TextView offersualityText = FindViewById<TextView>(Resource.Id.offersualityText);
            TextView cargo = FindViewById<TextView>(Resource.Id.cargo);
            TextView salario = FindViewById<TextView>(Resource.Id.salario);
            TextView providencia = FindViewById<TextView>(Resource.Id.providencia);
            TextView fgts = FindViewById<TextView>(Resource.Id.fgts);
            TextView beneficios = FindViewById<TextView>(Resource.Id.beneficios);
            TextView cost = FindViewById<TextView>(Resource.Id.cost);
            Button confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            ProgressBar loader = FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                this.Finish();
            };

            // Precondition: the starting intent carries "offerJson", which
            // HireEmployeeOffersActivity fills with a serialized OfertaFuncionario.
            OfertaFuncionario oferta = JsonConvert.DeserializeObject<OfertaFuncionario>(this.Intent.GetStringExtra("offerJson"));
            // Example: salario 1000 + vr_previdencia 200 + vr_fgts 80 + vr_beneficios 120 gives
            // 1400, which is shown in cost and passed to the confirmation fragment.
            double monthlyCost = oferta.salario + oferta.vr_previdencia + oferta.vr_fgts + oferta.vr_beneficios;

            imgInitials.Text = oferta.dfuncionario;
            // N1 keeps one decimal place, so a quality of 8.46 shows as 8.5.
            offersualityText.Text = oferta.qualidade.ToString("N1");
            cargo.Text = oferta.cargo.dcargo;
            salario.Text = MaskHelper.ToMoney(oferta.salario, 99999, false, "$ ");
            providencia.Text = MaskHelper.ToMoney(oferta.vr_previdencia, 99999, false, "$ ");
            fgts.Text = MaskHelper.ToMoney(oferta.vr_fgts, 99999, false, "$ ");
            beneficios.Text = MaskHelper.ToMoney(oferta.vr_beneficios, 99999, false, "$ ");
            cost.Text = MaskHelper.ToMoney(monthlyCost, 99999, false, "$ ");
            // The image URL is built from the first two letters of dfuncionario in lower case, so
            // the name needs at least two characters or Substring throws before the image loads.
            Glide.With(this)
                 .Load($"https://i0.wp.com/cdn.auth0.com/avatars/{oferta.dfuncionario.ToLower().Substring(0, 2)}.png?ssl=1")
                 .Transform(new RoundedCorners(12))
                 .Into(imgPerfil);

            confirmBtn.Click += (e, i) =>
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                // The fragment receives the monthly cost and the business's current money. The
                // hire only starts from its OnConfirm event, so closing it without confirming
                // changes nothing.
                var fragment = new PerformOperationFragment(this, usuario, "Hire employee", 1, monthlyCost, usuario.empresa.dinheiro, "Business Balance", "Legal Person", "Cash");
                fragment.Show(this.SupportFragmentManager, "performOperation");
                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();
                    // Hiding the button while the loader shows stops a second hire request from
                    // being sent for the same offer.
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    this.asyncContratarFuncionario(usuario.empresa.id_empresa, oferta.id_oferta);
                };
            };
        }

        protected override void OnStart()
        {
            base.OnStart();

            // OnStart only runs when OnCreate did not finish the activity, because an activity
            // finished during OnCreate goes straight to OnDestroy, so usuario is set here. The
            // header is refilled each time the screen becomes visible.
            TextView rodada = FindViewById<TextView>(Resource.Id.rodada);
            TextView turnos = FindViewById<TextView>(Resource.Id.turnos);
            TextView dinheiro = FindViewById<TextView>(Resource.Id.dinheiro);
            TextView bizMoneytext = FindViewById<TextView>(Resource.Id.bizMoneytext);

            rodada.Text = usuario.rodada.ToString();
            turnos.Text = usuario.personagem.turnos.ToString();
            dinheiro.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            bizMoneytext.Text = $"Business $";
        }

        /// <summary>
        /// Sends the hire request for the given company and offer. Task.Run moves the blocking wait
        /// on the API result off the main thread. The method is async void, so callers cannot await
        /// it, and only the UI actions it posts report the outcome.
        /// </summary>
        public async void asyncContratarFuncionario(int id_empresa, int id_oferta)
        {
            await Task.Run(() =>
            {

                GameApi api = new GameApi();
                string response = api.ContratarFuncionario(this.usuario, this.loginHelper, id_empresa, id_oferta).Result;

                // A response that arrives after the screen started finishing is dropped, so no
                // dialog or navigation is posted for a closing activity.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType: the response is read as a retorno
                        // code plus the updated dinheiro and turnos, which only the "ok" case
                        // uses.
                        var definition = new { retorno = "", dinheiro = 0f, turnos = 0 };
                        var ofertaResponse = JsonConvert.DeserializeAnonymousType(response, definition);

                        switch (ofertaResponse.retorno)
                        {
                            case "unauthorized":
                                // Android views may only be touched on the main thread, so every
                                // reaction is posted to the application's synchronization context
                                // instead of running on this worker.
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    // The stored user is cleared before MainActivity opens with
                                    // RESULT_RELOGIN, so login starts without the rejected
                                    // session.
                                    this.loginHelper.ClearUsuario();
                                    this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                                }, null);
                                break;
                            // Each rejection code here and below shows a non-cancelable warning
                            // whose only button finishes the screen, leaving the offer unhired.
                            case "oferta-invalida":
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                    builder.SetTitle("Warning!");
                                    builder.SetCancelable(false);
                                    builder.SetMessage("The selected offer is no longer available.");
                                    builder.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs a)
                                    {
                                        this.Finish();
                                    });
                                    builder.Show();
                                }, null);
                                break;
                            case "dinheiro-insuficiente":
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                    builder.SetTitle("Warning!");
                                    builder.SetCancelable(false);
                                    builder.SetMessage("You don't have enough money.");
                                    builder.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs a)
                                    {
                                        this.Finish();
                                    });
                                    builder.Show();
                                }, null);
                                break;
                            case "turno-insuficiente":
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                    builder.SetTitle("Warning!");
                                    builder.SetCancelable(false);
                                    builder.SetMessage("You don't have enough turns.");
                                    builder.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs a)
                                    {
                                        this.Finish();
                                    });
                                    builder.Show();
                                }, null);
                                break;
                            case "qtde-excedente":
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                    builder.SetTitle("Warning!");
                                    builder.SetCancelable(false);
                                    builder.SetMessage("You have reached the maximum capacity of your business's employees area.");
                                    builder.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs a)
                                    {
                                        this.Finish();
                                    });
                                    builder.Show();
                                }, null);
                                break;
                            case "ok":
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    // The server's values replace the local money and turns and
                                    // are saved, so later reads through the helper get the new
                                    // balance.
                                    this.usuario.empresa.dinheiro = ofertaResponse.dinheiro;
                                    this.usuario.personagem.turnos = ofertaResponse.turnos;
                                    this.loginHelper.SetUsuario(this.usuario, save: true);

                                    Toast.MakeText(this, $"Operation performed successfully!", ToastLength.Short).Show();
                                    var intent = new Intent(this, typeof(EmployeesActivity));
                                    // With ClearTop, an EmployeesActivity already in the task is
                                    // brought forward and the activities above it in the task,
                                    // this one included, are closed.
                                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                                    this.StartActivity(intent);
                                }, null);
                                break;
                            default:
                                // An unknown code is thrown so it reaches the same catch as a JSON
                                // parse error.
                                throw new Exception($"Invalid return: {ofertaResponse.retorno}");
                        }
                    }
                    catch (Exception)
                    {
                        // The retry dialog calls this method again with the same ids. Meanwhile
                        // the confirm button stays hidden and the loader stays visible.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try Again", delegate (object sender, DialogClickEventArgs a)
                            {
                                asyncContratarFuncionario(id_empresa, id_oferta);
                            });
                            builder.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs a)
                            {
                                this.Finish();
                            });

                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Saves the user as JSON under "savedUsuario", the key OnCreate reads back on recreation.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (this.usuario != null)
            {
                var usuarioJson = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }
    }
}
