/*
 * Shows a confirmation screen for grouping the businesses passed in the intent into one chain,
 * with the first business as headquarters and up to three more as branches. OnCreate restores or
 * loads the user, fills the preview labels and wires the buttons. Confirming runs a name-length
 * check, then a PerformOperationFragment dialog, then asyncCriarRedeEmpresas. That method calls
 * GameApi on a worker thread and posts one UI reaction per server return code back to the main
 * thread. The fields usuario, loginHelper and selectedBusiness are set in OnCreate and read later
 * by OnStart, the click handlers and the API call.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Microcharts;
using ModernHttpClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static Android.Widget.AdapterView;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Color = Android.Graphics.Color;
using Object = Java.Lang.Object;
using SeekBar = Android.Widget.SeekBar;

namespace PriteMex.Activities
{
    /// <summary>
    /// Every server reply is handled inside asyncCriarRedeEmpresas, so the screen holds no other
    /// request state.
    /// </summary>
    [Activity(Label = "CreateChainConfirmActivity")]
    public class CreateChainConfirmActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;
        /// <summary>
        /// Filled from the "selectedBusiness" intent extra. Index 0 is the headquarters and indexes
        /// 1 to 3 are branches. Indexes 0 and 1 are read unconditionally, so the list needs at
        /// least two entries.
        /// </summary>
        List<Empresa> selectedBusiness;
        EditText chainNameEdt;
        Button confirmBtn;
        /// <summary>
        /// Replaces confirmBtn while a request is in flight; the two are swapped back only on the
        /// "nome-rede-existe" reply.
        /// </summary>
        ProgressBar loader;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.create_chain_confirm_layout);

            loginHelper = new LoginHelper(this);
            // The user saved by OnSaveInstanceState is pushed back into loginHelper first, so the
            // GetUsuario call below sees it after the activity is recreated.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();
            // Without a logged-in user the screen redirects to MainActivity and returns early, so
            // none of the views or handlers below are wired.
            if (usuario == null)
            {
                Intent i = new Intent(this, typeof(MainActivity));
                StartActivity(i);
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            chainNameEdt = FindViewById<EditText>(Resource.Id.chainNameEdt);
            LinearLayout branch1Wrapper = FindViewById<LinearLayout>(Resource.Id.branch1Wrapper);
            LinearLayout branch2Wrapper = FindViewById<LinearLayout>(Resource.Id.branch2Wrapper);
            LinearLayout branch3Wrapper = FindViewById<LinearLayout>(Resource.Id.branch3Wrapper);
            TextView hqNewNameText = FindViewById<TextView>(Resource.Id.hqNewNameText);
            TextView branch1NewNameText = FindViewById<TextView>(Resource.Id.branch1NewNameText);
            TextView branch2NewNameText = FindViewById<TextView>(Resource.Id.branch2NewNameText);
            TextView branch3NewNameText = FindViewById<TextView>(Resource.Id.branch3NewNameText);
            TextView hqAdvantages = FindViewById<TextView>(Resource.Id.hqAdvantages);
            TextView branch1AdvantagesText = FindViewById<TextView>(Resource.Id.branch1AdvantagesText);
            TextView branch2AdvantagesText = FindViewById<TextView>(Resource.Id.branch2AdvantagesText);
            TextView branch3AdvantagesText = FindViewById<TextView>(Resource.Id.branch3AdvantagesText);
            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1F, .8F));

                Finish();
            };

            selectedBusiness = JsonConvert.DeserializeObject<List<Empresa>>(Intent.GetStringExtra("selectedBusiness"));

            //set texts
            chainNameEdt.Text = selectedBusiness[0].nome_fantasia;

            hqNewNameText.Text = selectedBusiness[0].nome_fantasia + " (Headquarters)";
            branch1NewNameText.Text = selectedBusiness[0].nome_fantasia + " (Branch 01)";
            // Each advantages text holds a "{nome}" placeholder from the layout. It is filled with
            // its own business's name: index 0 for the headquarters, index 1 for branch 1, and so
            // on.
            hqAdvantages.Text = hqAdvantages.Text.Replace("{nome}", selectedBusiness[0].nome_fantasia);
            branch1AdvantagesText.Text = branch1AdvantagesText.Text.Replace("{nome}", selectedBusiness[1].nome_fantasia);

            // The number of businesses decides which wrappers show. With 3 businesses, branch 2 is
            // visible and branch 3 is gone; with 4, both are visible. Any entries past index 3 get
            // no preview.
            if (selectedBusiness.Count > 2)
            {
                branch2AdvantagesText.Text = branch2AdvantagesText.Text.Replace("{nome}", selectedBusiness[2].nome_fantasia);
                branch2NewNameText.Text = selectedBusiness[0].nome_fantasia + " (Branch 02)";
                branch2Wrapper.Visibility = ViewStates.Visible;
            }
            else
            {
                branch2Wrapper.Visibility = ViewStates.Gone;
            }

            if (selectedBusiness.Count > 3)
            {
                branch3AdvantagesText.Text = branch3AdvantagesText.Text.Replace("{nome}", selectedBusiness[3].nome_fantasia);
                branch3NewNameText.Text = selectedBusiness[0].nome_fantasia + " (Branch 03)";
                branch3Wrapper.Visibility = ViewStates.Visible;
            }
            else
            {
                branch3Wrapper.Visibility = ViewStates.Gone;
            }

            // All four labels are rewritten on every edit, including those in hidden wrappers.
            // This keeps them ready without checking the list size. The untrimmed text is used, so
            // leading spaces show up in the preview.
            chainNameEdt.AfterTextChanged += delegate
            {
                hqNewNameText.Text = chainNameEdt.Text + " (Headquarters)";
                branch1NewNameText.Text = chainNameEdt.Text + " (Branch 01)";
                branch2NewNameText.Text = chainNameEdt.Text + " (Branch 02)";
                branch3NewNameText.Text = chainNameEdt.Text + " (Branch 03)";
            };

            confirmBtn.Click += delegate
            {

                confirmBtn.StartAnimation(new AlphaAnimation(1F, .8F));

                // Length is measured after trimming. For example, "  ab  " trims to 2 characters
                // and is rejected, while a name of 50 non-space characters passes.
                if (chainNameEdt.Text.Trim().Length < 4)
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage("Enter a chain name with at least 4 characters.");
                    alert.SetPositiveButton("OK", (s, x) =>
                    {
                        chainNameEdt.RequestFocus();
                    });
                    alert.Show();

                    return;
                }
                else if (chainNameEdt.Text.Trim().Length > 50)
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage("Enter a chain name up to 50 characters.");
                    alert.SetPositiveButton("OK", (s, x) =>
                    {
                        chainNameEdt.RequestFocus();
                    });
                    alert.Show();

                    return;
                }

                // The operation fragment asks for a final confirmation before any network call is
                // made.
                PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Create Chain", 1, 0F, null, null, null, null);
                fragment.Show(SupportFragmentManager, "performOperation");
                fragment.OnConfirm += delegate
                {
                    // Hiding the button and showing the loader before the call blocks a second tap
                    // from sending a duplicate request. The text is sent as typed, without
                    // trimming.
                    fragment.Dismiss();
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;
                    asyncCriarRedeEmpresas(chainNameEdt.Text);
                };
            };
        }

        /// <summary>
        /// Header values are re-read from usuario each time the activity becomes visible. This
        /// relies on OnCreate having set usuario.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView rodadaText = FindViewById<TextView>(Resource.Id.rodadaText);
            TextView turnoText = FindViewById<TextView>(Resource.Id.turnoText);
            TextView cashText = FindViewById<TextView>(Resource.Id.cashText);

            rodadaText.Text = usuario.rodada.ToString();
            turnoText.Text = usuario.personagem.turnos.ToString();
            cashText.Text = PriteMex.Helpers.MaskHelper.ToMoney(usuario.personagem.dinheiro);
        }

        /// <summary>
        /// Task.Run moves the blocking .Result call off the UI thread. The activity is touched only
        /// through Application.SynchronizationContext.Post, which runs each reaction on the main
        /// thread. The request sends only the id_empresa of each selected business, in list order,
        /// so the headquarters id goes first.
        /// </summary>
        public async void asyncCriarRedeEmpresas(string nome_rede)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                String ret = api.CriarRedeEmpresas(usuario, loginHelper, selectedBusiness.Select(x => x.id_empresa).ToList(), nome_rede).Result;

                // If the activity is already finishing, the response is dropped and no dialog or
                // navigation is attempted.
                if (!IsFinishing)
                {
                    try
                    {
                        // The anonymous template tells the deserializer to read only the "retorno"
                        // string from the reply.
                        var definition = new { retorno = "" };
                        var jsonRet = JsonConvert.DeserializeAnonymousType(ret, definition);

                        if (jsonRet.retorno == "unauthorized")
                        {
                            // On "unauthorized" the stored user is cleared and MainActivity is
                            // started for a result under RESULT_RELOGIN.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                Intent i = new Intent(this, typeof(MainActivity));
                                StartActivityForResult(i, RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (jsonRet.retorno == "rede-invalida")
                        {
                            // Non-cancelable dialog with a single Cancel button that closes the
                            // screen, so an invalid chain cannot be retried from here.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("The Chain you tried to create isn't valid. Try again.");
                                alert.SetNegativeButton("Cancel", (sender, i) =>
                                {
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (jsonRet.retorno == "turno-insuficiente")
                        {
                            // Same shape as the invalid-chain dialog: the only way out is closing
                            // the screen.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough turns.");
                                alert.SetNegativeButton("Cancel", (sender, i) =>
                                {
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                       else if (jsonRet.retorno == "nome-rede-existe")
                        {
                            // This is the one reply that lets the user stay and edit. OK restores
                            // the confirm button, hides the loader and refocuses the name field
                            // for another attempt.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("The name entered for the chain is already being used by another business.");
                                alert.SetNegativeButton("OK", (sender, i) =>
                                {
                                    confirmBtn.Visibility = ViewStates.Visible;
                                    loader.Visibility = ViewStates.Gone;
                                    chainNameEdt.RequestFocus();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (jsonRet.retorno == "ok")
                        {
                            // ClearTop together with NewTask brings ChainsListActivity forward and
                            // removes the activities above it in the task. This screen is not
                            // finished explicitly.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                Intent i = new Intent(this, typeof(ChainsListActivity));
                                i.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                                StartActivity(i);
                            }, null);
                        }
                        else
                        {
                            // An unrecognized return code is thrown on purpose, so it lands in the
                            // catch below and gets the same retry dialog as a parse failure.
                            throw new Exception("Invalid return: " + jsonRet.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // The generic failure dialog either retries or exits. Try Again calls this
                        // method again with the same name, while the loader stays visible and the
                        // button stays hidden.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try Again", (sender, i) =>
                            {
                                asyncCriarRedeEmpresas(nome_rede);
                            });
                            alert.SetNegativeButton("Cancel", (sender, x) =>
                            {
                                Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// The user is stored as JSON under "savedUsuario", the key OnCreate reads back on
        /// recreation. Nothing is written when usuario is null.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                var usuarioSerialized = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioSerialized);
            }
        }
    }
}
