/*
 * Lists a company's recent activity events and keeps them fresh by polling the game API every ten
 * seconds while the fragment is attached. OnAttach creates the cancellation source that every
 * request and delay uses, and OnDetach cancels and clears it, which ends the polling. Each poll
 * fetches and deserializes on a worker thread, then posts UI work to the main thread. An
 * unauthorized reply clears the stored login and opens MainActivity for relogin; an ok reply fills
 * or refreshes the adapter and schedules the next poll; a failure while reading the reply shows a
 * retry dialog. Tapping an event opens a visit or sale detail screen, passing the item as JSON.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using PriteMex.Activities;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Fragments
{
    internal class RealtimeEventsFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Passed to the API call and cleared when the server answers unauthorized.
        /// </summary>
        private LoginHelper loginHelper;
        private Usuario usuario;

        private ProgressBar loader;
        private TextView emptyListText;
        private RecyclerView eventsList;
        private RealtimeEventsListAdapter adapter;

        /// <summary>
        /// Shared by the delay, the worker task and the request; it is null between OnDetach and
        /// the next OnAttach.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// Holds the latest polled list; the click handler reads it at tap time, so taps always
        /// resolve against the newest data.
        /// </summary>
        private List<AtividadeEmpresa> mItems;

        /// <summary>
        /// Leaves usuario and loginHelper null, so OnCreateView only inflates the layout and never
        /// starts polling.
        /// </summary>
        public RealtimeEventsFragment()
        {
        }

        public RealtimeEventsFragment(LoginHelper loginHelper, Usuario usuario)
        {
            this.loginHelper = loginHelper;
            this.usuario = usuario;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.layout_realtime_events_list, container, false);

            loader = view.FindViewById<ProgressBar>(Resource.Id.loader);
            emptyListText = view.FindViewById<TextView>(Resource.Id.empty_list_text);
            eventsList = view.FindViewById<RecyclerView>(Resource.Id.events_list);

            // Starts the first load with no delay; later loads chain themselves from the ok
            // branch.
            if (usuario != null && loginHelper != null)
                asyncGetEmpresaUltimasAtividades(usuario.empresa.id_empresa);

            return view;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // Created here because OnAttach runs before OnCreateView starts the first request.
            this.cts = new CancellationTokenSource();
        }

        public override void OnDetach()
        {
            base.OnDetach();

            // Cancelling makes a pending delay or task throw, which ends the polling loop in the
            // outer catch.
            this.cts.Cancel();
            this.cts = null;
        }

        /// <summary>
        /// Async void, so no caller can observe its exceptions; the empty catch at the end absorbs
        /// cancellation. With delay true it waits 10000 ms before fetching.
        /// </summary>
        public async void asyncGetEmpresaUltimasAtividades(int id_empresa, bool delay = false)
        {
            try
            {
                if (delay)
                {
                    await Task.Delay(10000, cts.Token);
                }

                // The fetch and parse run on a thread-pool thread, so every view change below is
                // posted back through the application's SynchronizationContext.
                await Task.Run(() =>
                {
                    // Blocks this worker thread until the reply arrives. An exception here is
                    // thrown outside the inner try, so it ends in the outer catch and no dialog is
                    // shown.
                    var responseJson = new GameApi().GetEmpresaUltimasAtividades(cts, this.usuario, loginHelper, id_empresa).Result;

                    try
                    {
                        // Used only as a shape template for DeserializeAnonymousType: a status
                        // string, the event items and the boosts passed to the adapter.
                        var modelDefinition = new
                        {
                            retorno = "",
                            itens = new List<AtividadeEmpresa>(),
                            boosts = new List<Boost>()
                        };

                        var response = JsonConvert.DeserializeAnonymousType(responseJson, modelDefinition);

                        if (this.cts != null && !Activity.IsFinishing) // this finishing verification is to solve "you can only instantiate IHandler on a looper thread" error when performing a close operation
                        {
                            if (response.retorno == "unauthorized")
                            {
                                Android.App.Application.SynchronizationContext.Post(_ =>
                                {
                                    loginHelper.ClearUsuario();
                                    // The relogin result code lets the host handle the user's
                                    // return after signing in again.
                                    StartActivityForResult(new Intent(Activity, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                                }, null);
                            }
                            else if (response.retorno == "ok")
                            {
                                Android.App.Application.SynchronizationContext.Post(_ =>
                                {
                                    loader.Visibility = ViewStates.Gone;

                                    if (response.itens.Count == 0)
                                    {
                                        emptyListText.Visibility = ViewStates.Visible;
                                    }
                                    else
                                    {
                                        emptyListText.Visibility = ViewStates.Gone;

                                        response.itens.ForEach(item =>
                                        {
                                            // Shifts each timestamp with DateTimeHelper before
                                            // display; this happens on the main thread, just
                                            // before the list is stored.
                                            item.datareg = DateTimeHelper.AdjustTimeZone(item.datareg);
                                        });
                                        mItems = response.itens;

                                        // The first ok reply builds the adapter and layout
                                        // manager; later polls reuse that adapter and only swap
                                        // its data.
                                        if (adapter == null)
                                        {
                                            adapter = new RealtimeEventsListAdapter(this.Activity, mItems, response.boosts, usuario.rodada);
                                            adapter.OnEventClick += pos =>
                                            {
                                                // Treats the adapter's position as one greater than
                                                // the list index, so pos 1 maps to mItems[0].
                                                AtividadeEmpresa item = mItems[pos - 1];

                                                // A visit takes precedence over a sale; an item with
                                                // neither does nothing when tapped.
                                                if (item.visita != null)
                                                {
                                                    Intent intent = new Intent(Activity, typeof(RealtimeEventsVisitDatailActivity));

                                                    intent.PutExtra("visitJson", JsonConvert.SerializeObject(item.visita));

                                                    StartActivity(intent);
                                                }
                                                else if (item.venda != null)
                                                {
                                                    Intent intent = new Intent(Activity, typeof(RealtimeEventsSaleDatailActivity));

                                                    intent.PutExtra("saleJson", JsonConvert.SerializeObject(item.venda));

                                                    StartActivity(intent);
                                                }
                                            };
                                            eventsList.SetLayoutManager(new LinearLayoutManager(Activity, RecyclerView.Vertical, false));
                                            eventsList.SetAdapter(adapter);
                                        }
                                        else
                                        {
                                            adapter.UpdateItems(mItems, response.boosts, usuario.rodada);
                                            adapter.NotifyDataSetChanged();
                                        }
                                    }

                                    // Schedules the next poll only after this one has been
                                    // applied, so polls never overlap and each one starts ten
                                    // seconds after the last finished.
                                    asyncGetEmpresaUltimasAtividades(id_empresa, true);
                                }, null);
                            }
                            else
                            {
                                // Any other status is sent to the catch below, so it surfaces as
                                // the retry dialog.
                                throw new Exception("Invalid return: " + response.retorno);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(Activity);
                            alert.SetTitle("Warning!");
                            // Not cancelable, so the user must choose between retrying and leaving
                            // the screen.
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try Again", (sender, e) =>
                            {
                                // Retries at once, without the ten-second delay; on success this
                                // restarts the polling chain.
                                asyncGetEmpresaUltimasAtividades(id_empresa);
                            });
                            alert.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                // Closes the hosting activity, which detaches the fragment and
                                // cancels any pending work.
                                Activity.Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }, cts.Token);
            }
            catch
            {
            }
        }
    }
}
