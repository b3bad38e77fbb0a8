/*
 * Shows a chain's payable bills in tabbed pages and lets the user pay one of them. OnCreate
 * restores or loads the user, sends the user back to MainActivity when there is none, wires up the
 * views and starts the bills fetch. Each network call runs on a worker thread, parses the JSON
 * reply against an anonymous template and posts every view change to the main thread through
 * Application.SynchronizationContext. Paying a bill goes from a confirmation fragment to the pay
 * request, and a successful payment updates money and turns and fetches the bills again. The
 * shared usuario is kept in loginHelper and written into the instance state so it survives
 * recreation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ViewPager.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.Tabs;
using Newtonsoft.Json;
using PriteMex.Enums;

namespace PriteMex.Activities
{
    [Activity(Label = "ChainFinancesPayableBillsActivity")]
    public class ChainFinancesPayableBillsActivity : AppCompatActivity
    {
        /// <summary>
        /// Stores the logged-in user between screens; every change to usuario here is pushed back
        /// through SetUsuario.
        /// </summary>
        private LoginHelper loginHelper;
        /// <summary>
        /// Set in OnCreate; all later methods read usuario.rede or usuario.personagem directly, so
        /// they rely on OnCreate having gone past the null check.
        /// </summary>
        private Usuario usuario;
        private ProgressBar loader;
        private TabLayout tabLayout;
        private ViewPager viewPager;
        /// <summary>
        /// Assigned in OnStart rather than OnCreate; the pay-success handler writes both header
        /// texts through these fields.
        /// </summary>
        private TextView turnsText;
        private TextView balanceText;
        /// <summary>
        /// Stays null until the first successful fetch; whether it is null decides if a fetch
        /// rebuilds the tab pages or updates the existing lists in place.
        /// </summary>
        private ChainFinancesPayableBillsPageAdapter adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set view
            SetContentView(Resource.Layout.chain_finances_payable_bills_activity);

            // Get usuario helper
            loginHelper = new LoginHelper(this);

            // After recreation the JSON written by OnSaveInstanceState under "savedUsuario" is
            // handed to loginHelper before GetUsuario is called below.
            if (savedInstanceState != null)
            {
                string savedUsuarioJson = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJson != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson));
                }
            }

            // Get usuario
            usuario = loginHelper.GetUsuario();

            // With no user the activity opens MainActivity and finishes; the return skips the view
            // setup and the fetch, which would otherwise read from a null usuario.
            if (usuario == null)
            {
                // Back to login page (MainActivity)
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            // Init vars
            ImageView close = FindViewById<ImageView>(Resource.Id.close_btn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            tabLayout = FindViewById<TabLayout>(Resource.Id.tab_layout);
            viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);

            // Close view
            close.Click += delegate
            {
                // Fades the button from full opacity to 0.8 as tap feedback, then uses the
                // OnBackPressed override below to go to ChainFinancesActivity.
                close.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                this.OnBackPressed();
            };

            // Async get pending bills
            asyncGetRedeEmpresasContasAPagar(usuario.rede.id_rede);
        }

        /// <summary>
        /// async void, so callers never wait for it. The API call and JSON parsing run on the
        /// thread pool and only the posted lambdas touch views. A non-null reselectTab forces the
        /// tab pages to be rebuilt and then reopens that tab index.
        /// </summary>
        public async void asyncGetRedeEmpresasContasAPagar(int id_rede, int? reselectTab = null)
        {
            await Task.Run(() =>
            {
                // Get account request
                GameApi api = new GameApi();
                // Blocks the worker thread with .Result until the reply string arrives; the UI
                // thread stays free.
                var asyncReturn = api.GetRedeEmpresasContasAPagar(usuario, loginHelper, id_rede).Result;

                // If not on finish activity process
                if (!this.IsFinishing)
                {

                    // Parse response
                    try
                    {
                        // Template for the reply: status text, current money, one ContasAPagar
                        // entry per tab page (each carrying its own contas_a_pagar list) and the
                        // assistente_financeiro flag passed to the page adapter.
                        var def = new { retorno = "", dinheiro = 0.0, contas_a_pagar = new List<ContasAPagar>(), assistente_financeiro = false };
                        var response = JsonConvert.DeserializeAnonymousType(asyncReturn, def);

                        // "unauthorized" clears the stored user and opens MainActivity with
                        // request code 1, which OnActivityResult also handles.
                        if (response.retorno == "unauthorized")
                        {
                            // Posting is needed because this code runs on the worker thread of
                            // Task.Run, and views may only be changed on the main thread.
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                // Clear user
                                loginHelper.ClearUsuario();
                                // Back to login/unauthorized page (MainActivity)
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), 1);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // Update page on main thread
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                // Hide loader
                                loader.Visibility = ViewStates.Gone;
                                // Shows the pages again. They were hidden by the pay confirmation
                                // or by OnActivityResult while a reload ran.
                                viewPager.Visibility = ViewStates.Visible;
                                tabLayout.Visibility = ViewStates.Visible;

                                // Update relevant information
                                usuario.rede.dinheiro = response.dinheiro;
                                // Stores the new balance so other screens that read the user
                                // through loginHelper see it.
                                loginHelper.SetUsuario(usuario);

                                // On first load
                                if (adapter == null || reselectTab != null)
                                {
                                    // Set tab pages adapter
                                    adapter = new ChainFinancesPayableBillsPageAdapter(this, response.contas_a_pagar, response.assistente_financeiro);
                                    // A new page adapter gets fresh event subscriptions below, so
                                    // every rebuild attaches its handlers again.
                                    viewPager.Adapter = adapter;

                                    // Attach tab to pages
                                    tabLayout.SetupWithViewPager(viewPager);

                                    // Subscribe for the assistant card click
                                    adapter.CardAssistantClick += () =>
                                    {
                                        // Open purchase blurb
                                        StartActivityForResult(new Intent(this, typeof(ChainFinancesPayableAssistantActivity)), 1);
                                    };

                                    // Subscribe for the pay button click
                                    adapter.PayBtnClick += (conta) =>
                                    {
                                        // Verify if the bill is still not paid
                                        if (conta.rodada_pagto != null)
                                        {
                                            // A bill whose rodada_pagto is set is treated as
                                            // already paid, and no payment is sent.
                                            Toast.MakeText(this, "This account has already been paid :)", ToastLength.Short).Show();
                                        }
                                        else
                                        {
                                            // Show confirmation fragment
                                            var fragment = new PerformOperationFragment(this, usuario, "Pay bill", EnumTipoRegistro.Pagar, conta.valor, usuario.rede.dinheiro, "Chain Box", "Legal Person", "Cash");
                                            fragment.Show(this.SupportFragmentManager, "performOperation");

                                            // Close event callback
                                            fragment.OnConfirm += () =>
                                            {
                                                // Dismiss pay bill confirmation
                                                fragment.Dismiss();

                                                // Show loader
                                                loader.Visibility = ViewStates.Visible;
                                                // Hides the pages while the pay request runs; a
                                                // successful payment shows them again through the
                                                // reload it triggers.
                                                viewPager.Visibility = ViewStates.Gone;
                                                tabLayout.Visibility = ViewStates.Gone;

                                                // Pay bill request
                                                asyncPagarContaRedeEmpresas(conta.id_conta);
                                            };
                                        }
                                    };

                                    // Select a specific tab if needed
                                    if (reselectTab != null)
                                    {
                                        // false switches the page without the smooth scroll
                                        // animation. For example, reselectTab 2 opens the third
                                        // tab at once.
                                        viewPager.SetCurrentItem((int)reselectTab, false);
                                    }
                                }
                                else
                                {
                                    // Update pending list
                                    var listView = viewPager.FindViewWithTag(viewPager.CurrentItem) as ListView;
                                    // Takes the ListView tagged with the current page index. This
                                    // local adapter hides the field, so the page adapter is
                                    // reached below as this.adapter.
                                    var adapter = listView.Adapter as ChainFinancesPayableBillsAdapter;
                                    // Only the visible page's list is refilled here, from the
                                    // matching entry of the reply. For example, with CurrentItem 1
                                    // it uses response.contas_a_pagar[1].contas_a_pagar.
                                    adapter.UpdateItems(response.contas_a_pagar[viewPager.CurrentItem].contas_a_pagar);
                                    adapter.NotifyDataSetChanged();

                                    // Update tab pages
                                    this.adapter.UpdateItems(response.contas_a_pagar);
                                    // Hands the full list to the page adapter so the other pages
                                    // get the new data too.
                                    this.adapter.NotifyDataSetChanged();
                                }
                            }, null);
                        }
                        else
                        {
                            // Any unexpected status is thrown into the catch below, so it shows
                            // the same retry dialog as a failed parse.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Fallback error
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            // Crate dialog
                            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            // The dialog cannot be dismissed by tapping outside it, so the user
                            // must choose to retry or to leave.
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");

                            // Add buttons
                            builder.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // Try again get data
                                asyncGetRedeEmpresasContasAPagar(id_rede);
                            });
                            // "Try again" reruns the fetch without reselectTab, so it follows the
                            // first-load or in-place path depending on whether adapter is set.
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                // Close window
                                Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });        
        }

        /// <summary>
        /// async void like the fetch. It sends the payment for id_conta on a worker thread and maps
        /// each status string of the reply to a dialog or, on "ok", to a header refresh and a bills
        /// reload.
        /// </summary>
        public async void asyncPagarContaRedeEmpresas(int id_conta)
        {
            await Task.Run(() =>
            {
                // Get request
                GameApi api = new GameApi();
                // Pays against the chain id held by usuario, not against a parameter, and blocks
                // the worker thread until the reply arrives.
                string asyncReturn = api.PagarContaRedeEmpresas(usuario, loginHelper, usuario.rede.id_rede, id_conta).Result;

                // If not on finish activity process
                if (!this.IsFinishing)
                {

                    // Parse response
                    try
                    {
                        // Template for the pay reply: status, the chain object, new money as a
                        // float and the character's remaining turns.
                        var def = new { retorno = "", rede = new RedeEmpresa(), dinheiro = 0f, turnos = 0 };
                        var response = JsonConvert.DeserializeAnonymousType(asyncReturn, def);

                        // Same handling as in the fetch: clear the stored user and go to
                        // MainActivity with request code 1.
                        if (response.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                // Clear user
                                loginHelper.ClearUsuario();
                                // Back to login/unauthorized page (MainActivity)
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), 1);
                            }, null);
                        }
                        else if (response.retorno == "conta-invalida")
                        {
                            // A bill that no longer exists gets a dialog whose only button closes
                            // this screen, so the stale list is not shown again.
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                // Create dialog
                                var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("The selected bill is no longer available.");

                                // Add buttons
                                builder.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    // Close window
                                    Finish();
                                });
                                builder.Show();
                            }, null);
                        }
                        else if (response.retorno == "dinheiro-insuficiente")
                        {
                            // Not enough money: this dialog also offers only Cancel, which
                            // finishes the activity.
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                // Create dialog
                                var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("You don't have enough money.");

                                // Add buttons
                                builder.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    // Close window
                                    Finish();
                                });
                                builder.Show();
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            // Not enough turns: handled the same way, ending the screen on Cancel.
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                // Create dialog
                                var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("You don't have enough turns.");

                                // Add buttons
                                builder.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    // Close window
                                    Finish();
                                });
                                builder.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // Update page on main thread
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                // Update page variables
                                usuario.rede.dinheiro = response.dinheiro;
                                // Turns come from the reply, since paying can change them along
                                // with the money.
                                usuario.personagem.turnos = response.turnos;
                                loginHelper.SetUsuario(usuario);
                                // Refreshes the header fields that OnStart filled, so they match
                                // the new totals without leaving the screen.
                                turnsText.Text = usuario.personagem.turnos.ToString();
                                // The success toast is followed by a full bills fetch, which
                                // updates the lists in place because adapter is already set, and
                                // shows the hidden pages again.
                                balanceText.Text = MaskHelper.ToMoney(usuario.rede.dinheiro);

                                // Show toast
                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                // Reload bills page
                                asyncGetRedeEmpresasContasAPagar(usuario.rede.id_rede);
                            }, null);
                        }
                        else
                        {
                            // An unknown status falls into the catch and gets the retry dialog.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Fallback
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            // Crate dialog
                            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");

                            // Add buttons
                            builder.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // Try again
                                asyncPagarContaRedeEmpresas(id_conta);
                            });
                            // Cancel closes the screen. "Try again" sends the same id_conta again.
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                // Close window
                                Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        protected override void OnStart()
        {
            // Runs after OnCreate and again each time the activity comes back to the foreground,
            // so the header is refilled from the current usuario every time.
            base.OnStart();

            // Init vars
            TextView roundText = FindViewById<TextView>(Resource.Id.round_text);
            turnsText = FindViewById<TextView>(Resource.Id.turns_text);
            balanceText = FindViewById<TextView>(Resource.Id.balance_text);
            TextView whereText = FindViewById<TextView>(Resource.Id.where_text);

            // Fill personal data
            roundText.Text = usuario.rodada.ToString();
            // Keeps references to the turns and balance texts so the pay handler can update them
            // later.
            turnsText.Text = usuario.personagem.turnos.ToString();
            balanceText.Text = MaskHelper.ToMoney(usuario.rede.dinheiro);
            // Fixed label text for this screen.
            whereText.Text = "Chain $";
        }

        // Code to manage press back button
        public override void OnBackPressed()
        {
            // Go back to finances environment
            Intent intent = new Intent(this, typeof(ChainFinancesActivity));
            // ClearTop brings an existing ChainFinancesActivity back to the top and closes the
            // activities above it, including this one. The base method is not called, so this
            // activity is not finished directly here.
            intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        // Save current state (model - usuario)
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // The user is stored as JSON under "savedUsuario", the key OnCreate reads when
            // recreating.
            base.OnSaveInstanceState(outState);

            // If valid, save
            if (usuario != null)
            {
                // Skipped when usuario is null, which happens when OnCreate sent the user to
                // login.
                string savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        // Catch activity result
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // If a relevant change has occurred
            if (requestCode == 1 && resultCode == Result.Ok)
            {                
                // Force show loader
                loader.Visibility = ViewStates.Visible;
                // Request code 1 covers both the MainActivity and the assistant screen launches.
                // An Ok result hides the pages and reloads with the selected tab, so the adapter
                // is rebuilt and the same tab is reopened.
                viewPager.Visibility = ViewStates.Gone;
                tabLayout.Visibility = ViewStates.Gone;

                // Force reload data
                asyncGetRedeEmpresasContasAPagar(usuario.rede.id_rede, tabLayout.SelectedTabPosition);
            }            
        }
    }
}
