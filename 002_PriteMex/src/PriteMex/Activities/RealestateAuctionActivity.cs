/*
 * Shows one real estate auction's bid list and lets the signed-in user bid on it. OnCreate takes
 * the user from saved state or the login helper, sends the user to MainActivity if there is none,
 * and reads the auction from the "json" intent extra. OnResume creates a cancellation source and
 * starts a polling loop: asyncGetImobLeilao fetches the auction on a worker task, posts results to
 * the UI thread, then calls itself again with a one-second delay. OnPause cancels that source and
 * clears the field, which ends the loop. Bids go from a dialog fragment to
 * asyncSetImobLeilaoLance, whose outcomes appear as alerts or a toast.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "RealestateAuctionActivity")]
    public class RealestateAuctionActivity : AppCompatActivity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;
        private ProgressBar loader;
        private RecyclerView recyclerView;
        private Button placeBitBtn;
        /// <summary>
        /// Stays null until the first "ok" poll reply; that null check decides whether the list and
        /// the bid button handler are built or only refreshed.
        /// </summary>
        private RealestateAuctionAdapter adapter;
        /// <summary>
        /// Starts as the intent extra and is replaced by each "ok" poll reply; bidding reads its id
        /// and its last or initial bid from here.
        /// </summary>
        private AtivoImobiliarioLeilao leilao;
        /// <summary>
        /// The bid dialog opened most recently; its OnConfirm handler sends the bid.
        /// </summary>
        private RealestateAuctionPlaceBidFragment fragment;
        /// <summary>
        /// Created in OnResume, cancelled and set to null in OnPause; each polling round keeps
        /// going only while this field still holds the source it captured.
        /// </summary>
        private CancellationTokenSource cts;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_realestate_auction);

            // login helper
            loginHelper = new LoginHelper(this);
            // Restores the user that OnSaveInstanceState stored under "savedUsuario" before the
            // login helper is read below.
            if (savedInstanceState != null)
            {
                string serializedUser = savedInstanceState.GetString("savedUsuario");
                if (serializedUser != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(serializedUser), true);
                }
            }

            // check user validity
            usuario = loginHelper.GetUsuario();
            // Without a user the screen cannot load, so it opens MainActivity and closes; the
            // return skips the view setup.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            // recover state
            leilao = JsonConvert.DeserializeObject<AtivoImobiliarioLeilao>(Intent.GetStringExtra("json"));

            // set up activity
            var closeBtn = FindViewById<ImageView>(Resource.Id.close_realestate_auction_btn);
            // The click handler for this button is attached later, after the first successful
            // load, because it needs the loaded auction.
            placeBitBtn = FindViewById<Button>(Resource.Id.realestate_auction_place_bid_btn);
            loader = FindViewById<ProgressBar>(Resource.Id.realestate_auction_prog_bar);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.realestate_auction_recycler_view);

            // Fades the close button slightly and closes the screen.
            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };
        }

        protected override void OnResume()
        {
            // A fresh source per resume means rounds still running from an earlier resume hold the
            // old source, fail the identity check and stop.
            cts = new CancellationTokenSource();
            // The first round runs at once, without the delay that later rounds use.
            asyncGetImobLeilao(leilao.id_leilao);
            base.OnResume();
        }

        protected override void OnPause()
        {
            // Cancelling stops a pending delay or a task not yet started; setting the field to
            // null makes every in-flight round fail the check, so it drops its reply and does not
            // reschedule.
            cts.Cancel();
            cts = null;
            base.OnPause();
        }

        /// <summary>
        /// Fire-and-forget polling round. Each "ok" reply posts UI updates and schedules the next
        /// round, so only one chain runs per resume. Example: resume, reply at 0 s, next request at
        /// about 1 s, and so on until pause.
        /// </summary>
        public async void asyncGetImobLeilao(int id_leilao, bool delay = false)
        {
            // Captured so the checks below can tell whether a pause or a newer resume happened
            // while this round waited.
            var localCts = cts;
            if (delay && cts != null)
            {
                // The empty continuation swallows the cancellation from OnPause, so the await
                // never throws; the check below then stops the round instead.
                await Task.Delay(1000, cts.Token).ContinueWith(tsk => { });
            }

            // Proceeds only if this round still belongs to the current resume and the screen is
            // not closing.
            if (localCts != null && cts == localCts && !IsFinishing)
            {
                // The network call blocks on Result, so it runs on a worker thread. If the token
                // is already cancelled, the task does not start, and the empty continuation hides
                // that.
                await Task.Run(() =>
                {
                    // request auctions
                    ImobApi client = new ImobApi(new GameApi());
                    string response = client.GetImobLeilao(cts, usuario, loginHelper, id_leilao).Result;

                    // Checked again after the request, because a pause may have happened while it
                    // was in flight.
                    if (localCts != null && cts == localCts && !IsFinishing)
                    {
                        try
                        {
                            // get response
                            var definition = new { retorno = "", leilao = new AtivoImobiliarioLeilao() };
                            var parsedResponse = JsonConvert.DeserializeAnonymousType(response, definition);

                            switch (parsedResponse.retorno)
                            {
                                case "unauthorized":
                                    // This lambda runs off the UI thread, so every view or
                                    // activity call is posted to the application's synchronization
                                    // context. On "unauthorized" the stored user is cleared and
                                    // login starts for a result, and polling is not rescheduled.
                                    Application.SynchronizationContext.Post(ignored =>
                                    {
                                        loginHelper.ClearUsuario();
                                        StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                                    }, null);
                                    break;
                                case "ok":
                                    Application.SynchronizationContext.Post(ignored =>
                                    {
                                        leilao = parsedResponse.leilao;

                                        // A finished auction disables bidding.
                                        if (leilao.finalizado == 1)
                                        {
                                            placeBitBtn.Enabled = false;
                                        }
                                        
                                        // Setup happens once, so later replies do not stack more
                                        // click handlers on the button.
                                        if (adapter == null)
                                        {
                                            adapter = new RealestateAuctionAdapter(this, leilao, leilao.lances);
                                            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
                                            recyclerView.SetAdapter(adapter);

                                            placeBitBtn.Click += (e, i) =>
                                            {
                                                placeBitBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                                                // The dialog's starting value is the last bid, or
                                                // the initial bid if there is no last bid. Example:
                                                // vr_ultimo_lance null and vr_lance_inicial 1000
                                                // gives 1000.
                                                fragment = new RealestateAuctionPlaceBidFragment(this, usuario, 1, (double)(leilao.vr_ultimo_lance != null ? leilao.vr_ultimo_lance : leilao.vr_lance_inicial), leilao.vr_lance_inicial);
                                                fragment.Show(SupportFragmentManager, "performOperation");
                                                // On confirm the dialog closes, the button is
                                                // swapped for the loader, and the bid is sent. The
                                                // next "ok" poll shows the button again and hides
                                                // the loader.
                                                fragment.OnConfirm += (bidValue) =>
                                                {
                                                    fragment.Dismiss();

                                                    placeBitBtn.Visibility = ViewStates.Gone;
                                                    loader.Visibility = ViewStates.Visible;

                                                    asyncSetImobLeilaoLance(usuario.empresa.id_empresa, bidValue);
                                                };
                                            };
                                        } else
                                        {
                                            // Later replies only push the new auction and bids
                                            // into the existing adapter.
                                            adapter.UpdateItems(leilao, leilao.lances);
                                            adapter.NotifyDataSetChanged();
                                        }

                                        placeBitBtn.Visibility = ViewStates.Visible;
                                        loader.Visibility = ViewStates.Gone;

                                        // get new response
                                        asyncGetImobLeilao(id_leilao, delay: true);
                                    }, null);
                                    break;
                                default:
                                    // An unknown status goes to the catch below, the same path as
                                    // a parse failure, so the user sees the retry dialog.
                                    throw new Exception("Invalid return: " + parsedResponse.retorno);
                            }
                        } catch (Exception)
                        {
                            // Polling stops while this alert is open. "Try again" starts a round
                            // without delay, and that round runs only if a cancellation source is
                            // current; "Cancel" closes the screen.
                            Application.SynchronizationContext.Post(ignored =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                                alert.SetPositiveButton("Try again", (sender, e) =>
                                {
                                    // get new response
                                    asyncGetImobLeilao(id_leilao, delay: false);
                                });
                                alert.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                    }
                }, cts.Token).ContinueWith(tsk => { });
            }
        }

        /// <summary>
        /// Sends a bid on a worker thread. It is not tied to the cancellation source, so it runs to
        /// the end after a pause and checks only IsFinishing. It does not reload the auction; the
        /// polling loop brings in the new bid.
        /// </summary>
        public async void asyncSetImobLeilaoLance(int id_empresa, double vr_lance)
        {
            await Task.Run(() =>
            {
                // place bid
                ImobApi client = new ImobApi(new GameApi());
                // Uses the auction id held in the field when the task runs, which the polling loop
                // may have just replaced.
                string response = client.SetImobLeilaoLance(usuario, loginHelper, id_empresa, leilao.id_leilao, vr_lance).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        // get response
                        var definition = new { retorno = "", erro_mesmo_usuario = 0, erro_max_lance = 0, turnos = 0 };
                        var parsedResponse = JsonConvert.DeserializeAnonymousType(response, definition);

                        switch (parsedResponse.retorno)
                        {
                            case "unauthorized":
                                Application.SynchronizationContext.Post(ignored =>
                                {
                                    loginHelper.ClearUsuario();
                                    StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                                }, null);
                                break;
                            // The auction is gone, so the only button closes the screen.
                            case "leilao-invalido":
                                Application.SynchronizationContext.Post(ignored =>
                                {
                                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                    alert.SetTitle("Warning!");
                                    alert.SetCancelable(false);
                                    alert.SetMessage("Auction is no longer available.");
                                    alert.SetNegativeButton("Cancel", (sender, e) =>
                                    {
                                        Finish();
                                    });
                                    alert.Show();
                                }, null);
                                break;
                            // A rejected value only dismisses the alert, so the user can bid again
                            // once polling shows the button.
                            case "lance-invalido":
                                Application.SynchronizationContext.Post(ignored =>
                                {
                                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                    alert.SetTitle("Warning!");
                                    alert.SetCancelable(false);
                                    alert.SetMessage("The bid entered is not valid. Try another bid.");
                                    alert.SetNegativeButton("Cancel", (sender, e) =>
                                    {
                                        ;
                                    });
                                    alert.Show();
                                }, null);
                                break;
                            // Not enough turns also closes the screen.
                            case "turno-insuficiente":
                                Application.SynchronizationContext.Post(ignored =>
                                {
                                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                    alert.SetTitle("Warning!");
                                    alert.SetCancelable(false);
                                    alert.SetMessage("You don't have enough turns.");
                                    alert.SetNegativeButton("Cancel", (sender, e) =>
                                    {
                                        Finish();
                                    });
                                    alert.Show();
                                }, null);
                                break;
                            case "ok":
                                // With status "ok" these flags are checked in order, so if both
                                // are 1, only the consecutive-bid message is shown.
                                if (parsedResponse.erro_mesmo_usuario == 1)
                                {
                                    Application.SynchronizationContext.Post(ignored =>
                                    {
                                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                        alert.SetTitle("Warning!");
                                        alert.SetCancelable(false);
                                        alert.SetMessage("It's not allowed to place consecutive bids by the same user.");
                                        alert.SetNegativeButton("Cancel", (sender, e) =>
                                        {
                                            ;
                                        });
                                        alert.Show();
                                    }, null);
                                }
                                else if (parsedResponse.erro_max_lance == 1)
                                {
                                    Application.SynchronizationContext.Post(ignored =>
                                    {
                                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                        alert.SetTitle("Warning!");
                                        alert.SetCancelable(false);
                                        alert.SetMessage("It's not allowed to place bids above 150% over the last bid or initial bid.");
                                        alert.SetNegativeButton("Cancel", (sender, e) =>
                                        {
                                            ;
                                        });
                                        alert.Show();
                                    }, null);
                                }
                                else
                                {
                                    // Stores the turns count the server returned on the user and
                                    // saves it through the login helper before showing a toast.
                                    Application.SynchronizationContext.Post(ignored =>
                                    {
                                        usuario.personagem.turnos = parsedResponse.turnos;
                                        loginHelper.SetUsuario(usuario, true);

                                        Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                    }, null);
                                }
                                break;
                            default:
                                throw new Exception("Invalid return: " + parsedResponse.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Any parse failure or unknown status lands here. "Try again" resends the
                        // same company id and bid value.
                        Application.SynchronizationContext.Post(ignored =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // get new response
                                asyncSetImobLeilaoLance(id_empresa, vr_lance);
                            });
                            alert.SetNegativeButton("Cancel", (sender, e) =>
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
        /// Result.Ok from any started activity, such as a completed relogin, shows the loader and
        /// asks for a new round. A non-Ok result from the relogin request closes the screen, since
        /// there is no valid user.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                loader.Visibility = ViewStates.Visible;
                asyncGetImobLeilao(leilao.id_leilao);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        /// <summary>
        /// Saves the user as JSON under "savedUsuario" so OnCreate can restore it when the activity
        /// is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                string serializedUser = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", serializedUser);
            }
        }
    }
}
