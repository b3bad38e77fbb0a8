/*
 * Lists the real-estate auctions the user's company is bidding in and keeps the list refreshed
 * while the screen is in the foreground. OnResume creates a CancellationTokenSource and starts
 * asyncGetImobOfertasDisputando. Each successful reply updates the RecyclerView and schedules the
 * next fetch one second later, so the calls form a chain tied to that token. OnPause cancels and
 * clears the token, which stops the chain at its next check. Tapping a card opens the auction
 * screen, and returning from it or from a successful login reloads at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using PriteMex.Api;
using PriteMex.Adapters;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using AlertDialog = Android.App.AlertDialog;

namespace PriteMex.Activities
{
    /// <summary>
    /// Derives from the platform Activity rather than AppCompat, which is why AlertDialog is
    /// aliased to the Android.App dialog.
    /// </summary>
    [Activity(Label = "RealestateDisputingOffersActivity")]
    public class RealestateDisputingOffersActivity : Activity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        SwipeRefreshLayout refresher;
        RecyclerView recyclerView;
        RealestateDisputingOffersAdapter adapter;

        /// <summary>
        /// Created in OnResume and nulled in OnPause. Each fetch captures it and keeps going only
        /// while the field still holds that same instance, so it acts as a generation marker for
        /// the polling chain.
        /// </summary>
        CancellationTokenSource cts;
        /// <summary>
        /// Latest list from the server, kept in step with the adapter so that a card position
        /// indexes the auction that was tapped.
        /// </summary>
        List<AtivoImobiliarioLeilao> leiloes;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_realestate_disputing_offers);

            loginHelper = new LoginHelper(this);

            // Obter o usuário
            if (savedInstanceState != null)
            {
                // Recupera o usuário do bundle
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }
            usuario = loginHelper.GetUsuario();

            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }


            // Fecha essa tela
            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            // Evento de fechar a tela
            closeBtn.Click += (object e, EventArgs i) =>
            {
                // Animação
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                // Fecha essa tela
                Finish();
            };

            // A pull to refresh fetches at once, without the delay, using whatever token is
            // current.
            refresher.Refresh += (object s, EventArgs e) =>
            {
                asyncGetImobOfertasDisputando(usuario.empresa.id_empresa);
            };

            // On first creation cts is still null, so this call returns without fetching; the
            // request that fills the list comes from OnResume.
            asyncGetImobOfertasDisputando(usuario.empresa.id_empresa);
        }

        protected override void OnResume()
        {
            // The token is created before the call so that the fetch and every delayed follow-up
            // capture it.
            cts = new CancellationTokenSource();
            asyncGetImobOfertasDisputando(usuario.empresa.id_empresa);

            base.OnResume();
        }

        protected override void OnPause()
        {
            // Canceling ends a pending one-second delay early. Setting the field to null makes
            // every pending step of the chain fail its token check and stop.
            cts.Cancel();
            cts = null;

            base.OnPause();
        }

        protected override void OnStart()
        {
            base.OnStart();

            var headerCashTurns = FindViewById<TextView>(Resource.Id.headerCashTurns);
            var headerCompanyTurns = FindViewById<TextView>(Resource.Id.headerCompanyTurns);
            var headerCompanyCash = FindViewById<TextView>(Resource.Id.headerCompanyCash);
            var headerCompanyCashLabel = FindViewById<TextView>(Resource.Id.headerCompanyCashLabel); // Esse campo exibe o nome do local do dinheiro (bee bursa, caixa, etc...)

            headerCashTurns.Text = usuario.rodada.ToString();
            headerCompanyTurns.Text = usuario.personagem.turnos.ToString();
            headerCompanyCash.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            headerCompanyCashLabel.Text = "Business $";
        }

        /// <summary>
        /// Fetches the list once and, on success, calls itself with delay true, so while resumed
        /// the list reloads about every second plus the request time. Trace: OnResume creates token
        /// A and the chain captures A. OnPause cancels A and nulls the field, so the next check
        /// sees cts != A and the chain ends. A later OnResume creates B and starts a new chain, and
        /// any leftover step holding A still fails the check.
        /// </summary>
        public async void asyncGetImobOfertasDisputando(int id_empresa, bool delay = false)
        {
            // Cria um novo thread
            var localCts = cts;
            if (delay && cts != null)
            {
                // The empty continuation absorbs the cancellation, so awaiting never throws when
                // OnPause cancels during the wait.
                await Task.Delay(1000, cts.Token).ContinueWith(tsk =>
                {
                    // Pode ter ocorrido um cancelamento enquanto aguardava a task, isso lança uma OperationCanceledException
                });
            }

            if (localCts != null && cts == localCts && !IsFinishing)
            {
                await Task.Run(() =>
                {
                    // Chama a api
                    var api = new ImobApi(new GameApi());
                    var _response = api.GetImobOfertasDisputando(cts, usuario, loginHelper, id_empresa).Result;

                    // Caso a tela tenha sido fechada nada acontece
                    if (localCts != null && cts == localCts && !IsFinishing)
                    {
                        // The token check is repeated after the request because the screen may
                        // have paused or finished while it was in flight; a stale reply is
                        // dropped.
                        try
                        {
                            // Desserializa o response
                            var response = JsonConvert.DeserializeAnonymousType(_response, new { retorno = "", leiloes = new List<AtivoImobiliarioLeilao>() });
                            if (response.retorno == "unauthorized")
                            {
                                // Solicitação não autorizada, remove o usuário logado e volta para a tela de login
                                Application.SynchronizationContext.Post(e =>
                                {
                                    // After the user is cleared, OnActivityResult reloads the list
                                    // if login returns Ok and closes the screen otherwise.
                                    loginHelper.ClearUsuario();

                                    StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                                }, null);
                            }
                            else if (response.retorno == "ok")
                            {
                                Application.SynchronizationContext.Post(e =>
                                {
                                    loader.Visibility = ViewStates.Gone;
                                    refresher.Refreshing = false;

                                    leiloes = response.leiloes;

                                    // The adapter and layout manager are created on the first
                                    // successful reply only; later replies replace the items in
                                    // place.
                                    if (adapter == null)
                                    {
                                        adapter = new RealestateDisputingOffersAdapter(this, response.leiloes);
                                        adapter.OnCardClick += (int pos) =>
                                        {
                                            // leiloes was set to the same list just passed to the
                                            // adapter, so the position matches the card shown.
                                            var leilao = leiloes[pos];
                                            var intent = new Intent(this, typeof(RealestateAuctionActivity));
                                            intent.PutExtra("json", JsonConvert.SerializeObject(leilao));
                                            // Request code 2 makes OnActivityResult reload the
                                            // list when the auction screen returns, whatever its
                                            // result.
                                            StartActivityForResult(intent, 2);
                                        };

                                        recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                        recyclerView.SetAdapter(adapter);
                                    }
                                    else
                                    {
                                        adapter.UpdateItems(response.leiloes);
                                        adapter.NotifyDataSetChanged();
                                    }

                                    // Aguarda um pouco e chama novamente
                                    asyncGetImobOfertasDisputando(id_empresa, true);
                                }, null);
                            }
                            else
                            {
                                // Nunca deve chegar aqui, mas caso ocorra uma exception apropriada é lançada
                                throw new Exception("Invalid return: " + response.retorno);
                            }
                        }
                        catch (Exception)
                        {
                            // Problema no formato da resposta (falha na comunicação)
                            Application.SynchronizationContext.Post(e =>
                            {
                                // Malformed replies and unknown retorno codes both show this
                                // dialog, and the polling chain stops here. Try again starts a
                                // fresh fetch with the current token; Cancel closes the screen.
                                var alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                                alert.SetPositiveButton("Try again", (sender, e) =>
                                {
                                    asyncGetImobOfertasDisputando(id_empresa);
                                });
                                alert.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                    }
                },
                cts.Token).ContinueWith(tsk =>
                {
                    // Pode ter ocorrido um cancelamento enquanto aguardava a task, isso lança uma OperationCanceledException
                });
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Result.Ok is -1, so a successful login or any return from the auction screen reloads
            // at once; a login that ends any other way closes this screen.
            if ((requestCode == RequestActivityResults.RESULT_RELOGIN && (int)resultCode == -1) ||
                (requestCode == 2))
            {
                asyncGetImobOfertasDisputando(usuario.empresa.id_empresa);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Cria a chamada normal, fazendo as chamadas do pai
            base.OnSaveInstanceState(outState);

            // Salva os dados extras que precisamos manter (no caso, nosso objeto serializado)
            if (usuario != null)
            {
                // Read back in OnCreate under the same key.
                var savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
