/*
 * Loads and shows the alerts of the logged-in user's character in a pull-to-refresh list. OnCreate
 * restores or checks the user, wires the close button and the refresher, then starts the first
 * fetch; every later reload goes through the same fetch method. That method calls the game API on
 * a pool thread and reads the "retorno" field of the JSON reply. All view work is posted back to
 * the main thread: a new list on "ok", a re-login screen on "unauthorized", and a retry dialog for
 * any other answer or error. After re-login or a restart of the activity the list is fetched
 * again, and the user is kept across restarts as JSON in the saved state.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PriteMex.Activities;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using System.Collections.Generic;

namespace PriteMex.Activities
{
    [Activity(Label = "CharacterAlertsActivity")]
    public class CharacterAlertsActivity : Activity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;
        private ProgressBar loader;
        private SwipeRefreshLayout refresher;
        private RecyclerView recyclerView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.character_alerts_layout);
            loginHelper = new LoginHelper(this);

            // Restore state
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");

                if (savedUsuario is not null)
                {
                    // The saved user is handed to loginHelper before GetUsuario is read below, so
                    // a recreated activity finds the user it had before.
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            // Validate logged in state
            usuario = loginHelper.GetUsuario();

            // With no user there is nothing to load, so control goes to MainActivity. The return
            // stops OnCreate before the views and events are wired.
            if (usuario is null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            // Components
            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.character_alerts_close_btn);
            loader = FindViewById<ProgressBar>(Resource.Id.character_alerts_loader);
            refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.character_alerts_refresher);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.character_alerts_recyclerview);

            // Events
            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };
            // Pull-to-refresh reuses the normal fetch. The spinner is only turned off in the "ok"
            // branch of that fetch.
            refresher.Refresh += (s, e) =>
            {
                asyncGetPersonagemAlertas(usuario.personagem.id_personagem);
            };

            asyncGetPersonagemAlertas(usuario.personagem.id_personagem);
        }

        /// <summary>
        /// Runs the API call and the parsing on a pool thread, so the blocking .Result below does
        /// not stop the UI thread; each outcome is posted to the main thread. Views are touched
        /// only inside those posts.
        /// </summary>
        public async void asyncGetPersonagemAlertas(int id_personagem)
        {
            await Task.Run(() =>
            {
                var gameApi = new GameApi();
                string json = gameApi.GetPersonagemAlertas(usuario, loginHelper, id_personagem).Result;

                // Once the activity is closing, the reply is dropped with no parsing and no UI
                // work.
                if (!IsFinishing)
                {
                    try
                    {
                        var anonTypeResponse = new { retorno = "", alertas = new List<Alerta>() };
                        var response = JsonConvert.DeserializeAnonymousType(json, anonTypeResponse);

                        if (response.retorno == "unauthorized")
                        {
                            // Clears the stored user and opens MainActivity for a result;
                            // OnActivityResult then reloads the list or closes the screen.
                            Android.App.Application.SynchronizationContext.Post(e =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // The post is needed because loader, refresher and recyclerView may
                            // only be changed on the main thread, and this code runs on a pool
                            // thread.
                            Android.App.Application.SynchronizationContext.Post(e =>
                            {
                                loader.Visibility = ViewStates.Gone;
                                refresher.Refreshing = false;

                                // convert datetime to local timezone
                                response.alertas.ForEach(alerta =>
                                {
                                    // Each alert's datareg is replaced in place before the adapter
                                    // is built, so the list shows the adjusted time.
                                    alerta.datareg = DateTimeHelper.AdjustTimeZone(alerta.datareg);
                                });

                                // Each successful load builds a new adapter and layout manager,
                                // which replace the previous list.
                                var adapter = new AlertsAdapter(this, response.alertas);
                                recyclerView.SetLayoutManager(new LinearLayoutManager(this));
                                recyclerView.SetAdapter(adapter);
                            }, null);
                        }
                        else
                        {
                            // Thrown inside the try so that an unknown retorno gets the same retry
                            // dialog as a network or parse error.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        Android.App.Application.SynchronizationContext.Post(e =>
                        {
                            Android.App.AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            // "Try again" restarts the whole fetch with the same character id, and
                            // "Cancel" closes the activity; the dialog cannot be dismissed any
                            // other way.
                            alert.SetPositiveButton("Try again", (sender, e) => { asyncGetPersonagemAlertas(id_personagem); });
                            alert.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// A re-login that returns Ok (-1), or request code 2, turns on the spinner and reloads. A
        /// re-login that returns anything else closes the screen, and all other results are
        /// ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Character updated event
            if ((requestCode == RequestActivityResults.RESULT_RELOGIN && (int)resultCode == -1) || requestCode == 2)
            {
                refresher.Refreshing = true;
                asyncGetPersonagemAlertas(usuario.personagem.id_personagem);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // usuario is null only when OnCreate gave up early, and then nothing is saved.
            if (usuario is not null)
            {
                // Save usuario
                var usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }
    }
}
