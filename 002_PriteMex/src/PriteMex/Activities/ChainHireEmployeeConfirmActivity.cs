/*
 * Shows an employee offer for the player's chain and lets the player hire that candidate. The
 * offer arrives as JSON in the launching intent. OnCreate restores the user and fills the view,
 * then opens PerformOperationFragment with the monthly cost and the chain's money. On confirmation
 * it calls asyncContratarFuncionarioRede, which sends the hire request off the UI thread and turns
 * each server reply into a dialog, a relogin, or a return to the employee list. OnStart fills the
 * header, and OnSaveInstanceState keeps the user for recreation.
 */
using System;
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
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "ChainHireEmployeeConfirmActivity")]
    public class ChainHireEmployeeConfirmActivity : AppCompatActivity
    {
        /// <summary>
        /// Shared by the lifecycle methods and the hire request; on success the chain money and
        /// turns inside usuario are overwritten with the server's values.
        /// </summary>
        private LoginHelper loginHelper;
        private Usuario usuario;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The detail-style layout is reused; the confirmation view is inflated into its
            // NestedScrollView, so control lookups below search both layouts.
            SetContentView(Resource.Layout.activity_acompanhar_oferta_funcionario);

            NestedScrollView container = FindViewById<NestedScrollView>(Resource.Id.container);
            View view = ((LayoutInflater)GetSystemService(Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.view_funcionario_confirmacao_contratacao_rede, null);
            container.AddView(view);
            container.SetBackgroundColor(Color.ParseColor("#fcfcfc"));

            this.loginHelper = new LoginHelper(this);
            // Restoring saved state into LoginHelper first means GetUsuario returns the user saved
            // before recreation instead of an older stored copy.
            if (savedInstanceState != null)
            {
                string jsonUsuario = savedInstanceState.GetString("savedUsuario");

                if (jsonUsuario != null)
                    this.loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(jsonUsuario));
            }

            this.usuario = this.loginHelper.GetUsuario();
            // No user means no chain to hire for, so the activity hands off to MainActivity and
            // returns before any control is wired.
            if (this.usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            // Get controls
            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeViewFuncionarioBtn);
            ImageView imgRegiao = FindViewById<ImageView>(Resource.Id.imgRegiao);
            TextView employeeNameText = FindViewById<TextView>(Resource.Id.dRegiao);
            TextView qualidade = FindViewById<TextView>(Resource.Id.qualidade);
            TextView cargo = FindViewById<TextView>(Resource.Id.cargo);
            TextView salario = FindViewById<TextView>(Resource.Id.salario);
            TextView prev = FindViewById<TextView>(Resource.Id.prev);
            TextView fgts = FindViewById<TextView>(Resource.Id.fgts);
            TextView benefits = FindViewById<TextView>(Resource.Id.benefits);
            TextView custo = FindViewById<TextView>(Resource.Id.custo);
            Button confirmBtn = FindViewById<Button>(Resource.Id.contratarFuncionarioBtn);
            ProgressBar loader = FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                this.Finish();
            };

            // Build view
            var offerJson = this.Intent.GetStringExtra("offerJson");
            // The intent must carry an offerJson extra, and the offer's cargo must be present
            // because its dcargo is read below.
            var oferta = JsonConvert.DeserializeObject<OfertaFuncionario>(offerJson);
            // The cost shown and passed to the fragment is the sum of the four charges: salario
            // 2500 + vr_previdencia 500 + vr_fgts 200 + vr_beneficios 300 gives 3500.
            double monthlyCost = (oferta.salario + oferta.vr_previdencia + oferta.vr_fgts + oferta.vr_beneficios);
            employeeNameText.Text = oferta.dfuncionario;
            qualidade.Text = oferta.qualidade.ToString("N1");
            cargo.Text = oferta.cargo.dcargo;
            salario.Text = MaskHelper.ToMoney(oferta.salario, 99999);
            prev.Text = MaskHelper.ToMoney(oferta.vr_previdencia, 99999);
            fgts.Text = MaskHelper.ToMoney(oferta.vr_fgts, 99999);
            benefits.Text = MaskHelper.ToMoney(oferta.vr_beneficios, 99999);
            custo.Text = MaskHelper.ToMoney(monthlyCost, 99999);

            // Built from the first two lower-cased characters of the candidate's name, so
            // dfuncionario needs at least two characters; "Bruno" gives "br".
            var avatarUrl = $"https://i0.wp.com/cdn.auth0.com/avatars/{oferta.dfuncionario.ToLower().Substring(0, 2)}.png?ssl=1";
            Glide
                .With(this)
                .Load(avatarUrl)
                .Transform(new RoundedCorners(12))
                .Into(imgRegiao);

            // Each tap creates a new confirmation fragment; the hire request starts only from its
            // OnConfirm.
            confirmBtn.Click += (e, i) =>
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                // Layout
                var fragment = new PerformOperationFragment(this, this.usuario, "Hire employee", 1, monthlyCost, this.usuario.rede.dinheiro, "Chain Box", "Legal Person", "Cash");
                fragment.Show(SupportFragmentManager, "performOperation");

                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();

                    // Swapping the button for the loader stops a second hire request while the
                    // first is running.
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    // Sends the offer id, not an employee id; the server resolves the offer to the
                    // candidate.
                    asyncContratarFuncionarioRede(this.usuario.rede.id_rede, oferta.id_oferta);
                };
            };
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Get controls
            TextView offsetTv = FindViewById<TextView>(Resource.Id.offsetTv);
            TextView dependentTv = FindViewById<TextView>(Resource.Id.dependentTv);
            TextView independentTv = FindViewById<TextView>(Resource.Id.independentTv);
            TextView dType = FindViewById<TextView>(Resource.Id.DType);

            // Build view
            offsetTv.Text = this.usuario.rodada.ToString();
            dependentTv.Text = this.usuario.personagem.turnos.ToString();
            independentTv.Text = MaskHelper.ToMoney(this.usuario.rede.dinheiro, 99999);

            dType.Text = "Chain $";
        }

        /// <summary>
        /// async void, so it cannot be awaited. The API task is blocked on with .Result inside
        /// Task.Run to keep the UI thread free, and every dialog, toast or navigation is posted
        /// back to the main thread. Each branch returns after posting, so at most one outcome is
        /// shown per response.
        /// </summary>
        public async void asyncContratarFuncionarioRede(int id_rede, int id_oferta)
        {
            await Task.Run(() =>
            {
                var api = new GameApi();
                var response = api.ContratarFuncionarioRede(this.usuario, this.loginHelper, id_rede, id_oferta).Result;
                // A finishing activity ignores the response, so no dialog is built on it.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType; dinheiro is typed as double so
                        // the chain's new money can be copied straight into usuario.rede.dinheiro.
                        var definition = new
                        {
                            retorno = "",
                            turnos = 0,
                            dinheiro = 0.0
                        };
                        var success = JsonConvert.DeserializeAnonymousType(response, definition);

                        if (success.retorno == "unauthorized")
                        {
                            // The stored user is cleared before login is reopened with the
                            // RESULT_RELOGIN request code.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                this.loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                            return;
                        }

                        // The offer was refused by the server; the only button finishes the
                        // activity, since retrying the same offer id cannot help.
                        if (success.retorno == "oferta-invalida")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("The selected offer is no longer available.");
                                builder.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    this.Finish();
                                });
                                builder.Show();
                            }, null);
                            return;
                        }

                        // Not enough chain money for this hire; the dialog offers only Cancel,
                        // which closes the screen.
                        if (success.retorno == "dinheiro-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("You don't have enough money.");
                                builder.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    this.Finish();
                                });
                                builder.Show();
                            }, null);
                            return;
                        }

                        // Not enough turns for the action; handled like the money case, ending the
                        // activity on Cancel.
                        if (success.retorno == "turno-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("You don't have enough turns.");
                                builder.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    this.Finish();
                                });
                                builder.Show();
                            }, null);
                            return;
                        }

                        if (success.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                // Chain money and turns are replaced with the server's values
                                // rather than computed here, then saved through LoginHelper so
                                // other screens read the new totals.
                                this.usuario.rede.dinheiro = success.dinheiro;
                                this.usuario.personagem.turnos = success.turnos;
                                this.loginHelper.SetUsuario(this.usuario);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                // go back
                                var intent = new Intent(this, typeof(ChainEmployeesActivity));
                                // ClearTop returns to the existing ChainEmployeesActivity and
                                // closes this screen and anything above it.
                                intent.SetFlags(ActivityFlags.ClearTop);
                                StartActivity(intent);

                            }, null);
                            return;
                        }

                        // Any retorno not matched above is treated like a parse failure and lands
                        // in the retry dialog.
                        throw new Exception("Invalid return: " + success.retorno);
                    }
                    catch (Exception)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            // Unlike the specific refusals, this dialog offers Try again, which
                            // reruns the request with the same chain and offer ids; Cancel
                            // finishes. The loader stays visible while the dialog is up.
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try again", (sender, e) =>
                            {
                                this.asyncContratarFuncionarioRede(id_rede, id_oferta);
                            });
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                this.Finish();
                            });
                            builder.Show();
                        }, null);
                        return;
                    }
                }
            });
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Saves the user, including money and turns updated by a successful hire, so OnCreate
            // can put it back into LoginHelper.
            if (this.usuario != null)
            {
                var jsonUsuario = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", jsonUsuario);
            }
        }
    }
}
