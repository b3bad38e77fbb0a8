/*
 * Shows the signed-in player's news alerts in a RecyclerView with pull-to-refresh. OnCreate
 * restores or loads the user and calls asyncGetNews, which fetches inside Task.Run and posts
 * results or errors back through Application.SynchronizationContext. A pull on the refresher
 * repeats the same call. An "unauthorized" reply clears the login and starts MainActivity for a
 * result, and OnActivityResult then reloads or closes the screen.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using System;
using System.Collections.Generic;
using AlertDialog = Android.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "NewsActivity")]
    public class NewsActivity : Activity
    {
        LoginHelper loginHelper;
        Usuario usuario;
        ProgressBar loader;
        SwipeRefreshLayout refresher;
        RecyclerView recyclerView;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_news);

            loginHelper = new LoginHelper(this);
            // Restoring the saved JSON into LoginHelper before GetUsuario means a recreated screen
            // uses the saved user.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario", null);
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(Newtonsoft.Json.JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();
            // With no user, MainActivity takes over and nothing below is wired.
            if (usuario == null)
            {
                Intent intent = new Intent(this, typeof(MainActivity));
                StartActivity(intent);
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            TextView headerTitle = FindViewById<TextView>(Resource.Id.activityTitle);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            closeBtn.Click += delegate
                 {
                     closeBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                     Finish();
                 };

            headerTitle.Text = "News";

            // Each pull calls asyncGetNews again. The refresh spinner is turned off only in the
            // "ok" branch.
            refresher.Refresh += delegate (object s, EventArgs e)
            {
                asyncGetNews(usuario.personagem.id_personagem);
            };

            asyncGetNews(usuario.personagem.id_personagem);

        }

        /// <summary>
        /// Fetches the alert list for the given character. The blocking .Result call runs inside
        /// Task.Run, and nothing is applied once the activity is finishing.
        /// </summary>
        public async void asyncGetNews(int id_personagem)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                GameApi api = new GameApi();
                string httpResponse = api.GetNovidades(usuario, loginHelper, id_personagem).Result;

                if (!IsFinishing)
                {
                    try
                    {
                       
                        // Only the types in this template matter to the deserializer. A reply
                        // without retorno yields null, which falls through to the exception branch
                        // and the retry dialog.
                        var defAnonType = new { retorno = "", alertas = new List<Alerta>() };
                        var response = Newtonsoft.Json.JsonConvert.DeserializeAnonymousType(httpResponse, defAnonType);
                        
                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                
                                loader.Visibility = ViewStates.Gone;
                                refresher.Refreshing = false;

                                // Each alert's datareg goes through DateTimeHelper.AdjustTimeZone
                                // on the UI thread before binding, so the adapter receives times
                                // that are already converted.
                                response.alertas.ForEach(alerta =>
                                {
                                    alerta.datareg = DateTimeHelper.AdjustTimeZone(alerta.datareg);
                                });

                                // Every successful load sets a new adapter and layout manager,
                                // which replaces the previous list rather than adding to it.
                                AlertsAdapter adapter = new AlertsAdapter(this, response.alertas);
                                recyclerView.SetLayoutManager(new LinearLayoutManager(this, RecyclerView.Vertical, false));
                                recyclerView.SetAdapter(adapter);

                            }, null);

                        }
                        else
                        {
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                        
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be cancelled. Retry calls asyncGetNews with the same
                        // id, and cancel closes the screen.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var dialog = new AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", delegate (object sender, DialogClickEventArgs e)
                            {
                                asyncGetNews(id_personagem);
                            });
                            dialog.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs e)
                            {
                                Finish();
                            });
                            dialog.Show();

                        }, null);
                    }
                }

            });
        }

        /// <summary>
        /// A re-login that ends Ok, or request code 2 with any result, shows the spinner and
        /// reloads. A re-login that does not end Ok closes the screen. Other request codes are
        /// ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if ((requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) || requestCode == 2)
            {
                refresher.Refreshing = true;
                asyncGetNews(usuario.personagem.id_personagem);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        /// <summary>
        /// Saves the user as JSON under the savedUsuario key that OnCreate reads back.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                var serializedUsuario = Newtonsoft.Json.JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", serializedUsuario);
            }
        }
    }
}
