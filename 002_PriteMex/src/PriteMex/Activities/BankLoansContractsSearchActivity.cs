/*
 * Lets a signed-in user search a company's bank loan contracts by a text term and open one in a
 * detail screen. OnCreate restores the user from saved state if present and sends the user to
 * MainActivity when none is signed in. It also wires the search box so that an IME search action
 * starts asyncGetBankContratos. That method calls the bank API on a worker thread, then posts
 * every UI change back to the main thread: results fill or refresh the list, "unauthorized" clears
 * the login and asks for a new one, and other failures offer a retry. OnActivityResult reruns the
 * search when a launched screen returns OK.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Opengl;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "BankLoansContractsSearchActivity")]
    public class BankLoansContractsSearchActivity : Activity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        EditText searchEdt;
        ProgressBar loader;
        RecyclerView recyclerView;
        BankLoansContractsAdapter adapter;
        /// <summary>
        /// Latest search results; the card click handler indexes into this list, so it must be the
        /// same list the adapter shows.
        /// </summary>
        List<ContratoEmprestimo> contratos;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set our view from the "BankLoansContractsSearch" layout resource
            SetContentView(Resource.Layout.BankLoansContractsSearch);

            loginHelper = new LoginHelper(this);

            // The user is put back into the login helper before GetUsuario below, so a recreated
            // activity still finds the user it saved in OnSaveInstanceState.
            if(savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            usuario = loginHelper.GetUsuario();
            if (usuario == null)
            {
                // Without a user the method returns before any view is looked up, so searchEdt,
                // loader and recyclerView stay null for this instance.
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            };

            var keyboardHelper = new SoftInputKeyboard(this);

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.btnclose_add_bank_contracts);
            searchEdt = FindViewById<EditText>(Resource.Id.searchNameBankLoansContract_name_edt);
            loader = FindViewById<ProgressBar>(Resource.Id.loaderbank_search_bank_contracts);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.rvbank_search_bank_contracts);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            searchEdt.EditorAction += (s, e) =>
            {
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Search)
                {
                    // Trimming is used only for this length check, so "  ab " is rejected, while
                    // the text sent to the API at the search call is the untrimmed box content.
                    if(searchEdt.Text.Trim().Length < 3)
                    {
                        var builder = new AlertDialog.Builder(this);
                        builder.SetTitle("Warning!");
                        builder.SetCancelable(false);
                        builder.SetMessage("Enter a term with at least 3 characters for your search.");
                        builder.SetPositiveButton("OK", (sender, i) =>
                        {
                            searchEdt.RequestFocus();
                        });
                        builder.Show();
                        return;
                    }

                    // The loader is hidden again only on the success path; the unauthorized and
                    // error paths leave it visible.
                    loader.Visibility = ViewStates.Visible;
                    keyboardHelper.HideForced(searchEdt);

                    asyncGetBankContratos(usuario.empresa.id_empresa, searchEdt.Text);
                }
            };

            searchEdt.RequestFocus();
        }

        /// <summary>
        /// async void, so callers cannot await it; the whole request and parsing run inside
        /// Task.Run, and the blocking .Result waits on that worker thread, not the UI thread.
        /// </summary>
        public async void asyncGetBankContratos(int id_empresa, string search)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                var helper = new BankApi(new GameApi());
                var json = helper.GetBankContratos(usuario, loginHelper, id_empresa, 0, search).Result;

                // Skips all parsing and UI work when the activity is already closing.
                if (!IsFinishing)
                {
                    try
                    {

                        // Template for DeserializeAnonymousType; only the retorno and contratos
                        // fields of the JSON are read.
                        var anon = new { retorno = "", contratos = new List<ContratoEmprestimo>() };
                        var response = JsonConvert.DeserializeAnonymousType(json, anon);

                        if (response.retorno == "unauthorized")
                        {
                            // UI and navigation calls are posted to the main thread because this
                            // code is still on the worker thread.
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno != "ok")
                        {
                            // Caught just below, so a non-ok return code shows the same retry
                            // dialog as a parse failure.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                        else
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                loader.Visibility = ViewStates.Gone;

                                contratos = response.contratos;

                                if (response.contratos.Count == 0)
                                    Toast.MakeText(this, "No results found.", ToastLength.Short).Show();

                                // The first successful search creates the adapter and layout
                                // manager; later searches reuse them and only swap in the new
                                // list.
                                if (adapter == null)
                                {
                                    adapter = new BankLoansContractsAdapter(this, response.contratos);
                                    recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                    recyclerView.SetAdapter(adapter);
                                    adapter.OnCardClick += pos =>
                                    {
                                        // Reads the contratos field at click time, so after a new
                                        // search, positions map to the current results.
                                        var contrato = contratos[pos];
                                        var intent = new Intent(this, typeof(BankLoansContractDetailActivity));
                                        intent.PutExtra("contractJson", JsonConvert.SerializeObject(contrato));
                                        StartActivityForResult(intent, 2);
                                    };
                                }
                                else
                                {
                                    // UpdateItems followed by NotifyDataSetChanged redraws every
                                    // row for the new list.
                                    adapter.UpdateItems(contratos);
                                    adapter.NotifyDataSetChanged();
                                }
                            }, null);
                        }

                    }
                    catch (Exception)
                    {
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            var builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // Retries with the same company id and search text; the loader is
                                // still visible from the earlier attempt.
                                asyncGetBankContratos(id_empresa, search);
                            });
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // -1 is Android's Result.Ok; an OK result from any launched screen, such as the detail
            // screen or MainActivity after re-login, reruns the search with the box's current
            // text.
            if ((int)resultCode == -1)
            {
                loader.Visibility = ViewStates.Visible;
                asyncGetBankContratos(usuario.empresa.id_empresa, searchEdt.Text);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                // A re-login screen that returns without OK closes this screen.
                Finish();
            }

        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // usuario is null when OnCreate redirected to MainActivity, and then nothing is saved.
            if(usuario != null)
            {
                var savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
