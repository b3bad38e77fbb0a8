/*
 * Lists the logged-in user's characters and lets the user pick, delete or go on to create one.
 * OnCreate checks for a cached user and starts asyncGetPersonagens, which fetches the characters
 * on a worker thread. On the main thread it then builds the adapter and wires its back, add,
 * delete and card events. Picking a card stores that character in the cached user and opens
 * HomeActivity. Deleting goes through a confirmation fragment and asyncDelCharacter, which reloads
 * the list afterwards. An unauthorized reply sends the user to MainActivity, and leaving is
 * refused while the user has no character.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Content;
using Android.Widget;
using Android.App;
using Android.Text;
using Android.Provider;
using Android.Text.Style;
using Android.Text.Method;

using Android.Graphics;
using Newtonsoft.Json;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;

using Microsoft.AppCenter.Crashes;

using PriteMex.Api;
using PriteMex.Models;
using PriteMex.Helpers;
using PriteMex.Fragments;
using PriteMex.Adapters;


using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "ChooseCharacterActivity")]
    public class ChooseCharacterActivity : AndroidX.AppCompat.App.AppCompatActivity
    {

        Usuario usuario;
        LinearLayout loaderLayout;
        RecyclerView recyclerView;
        LoginHelper loginHelper;
        /// <summary>
        /// Read from the "showChooseCharacterBtns" extra, defaulting to false, and passed straight
        /// to the adapter.
        /// </summary>
        bool showBtns;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_choose_character);

            loginHelper = new LoginHelper(this);

            loaderLayout = FindViewById<LinearLayout>(Resource.Id.loader_layout);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.characters_list);
            showBtns = Intent.GetBooleanExtra("showChooseCharacterBtns", false);

            usuario = loginHelper.GetUsuario();
            // Without a logged-in user there is nothing to list, so control goes to MainActivity.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            asyncGetPersonagens();
        }

        protected override void OnStart()
        {
            base.OnStart();

            LinearLayout copyrigth = FindViewById<LinearLayout>(Resource.Id.copyrigth);

            copyrigth.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Fetches the user's characters and replaces the list's adapter with a new one each time
        /// it runs.
        /// </summary>
        public async void asyncGetPersonagens()
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                // Result blocks only the Task.Run worker thread, not the UI thread.
                var response = api.GetPersonagens(usuario, loginHelper).Result;

                // If the screen is closing, the reply is ignored.
                if (!IsFinishing)
                {
                    try
                    {
                        var definition = new { retorno = "", personagens = new List<Personagem>() };
                        var json = JsonConvert.DeserializeAnonymousType(response, definition);

                        // Clears the cached user and opens the login screen for a result.
                        if (json.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                            return;
                        }

                        // Any status other than "ok" is thrown into the catch below, which offers
                        // a retry.
                        if (json.retorno != "ok")
                        {
                            throw new Exception("Invalid return: " + json.retorno);
                        }

                        Application.SynchronizationContext.Post(_ =>
                        {
                            loaderLayout.Visibility = ViewStates.Gone;

                            // The event closures read json.personagens from this load, so a
                            // position always refers to the list the adapter was built with.
                            var adapter = new ChooseCharacterAdapter(this, json.personagens, showBtns);
                            adapter.OnBackBtnClick += GoBack;
                            adapter.OnAddBtnClick += OpenCreateCharacter;
                            adapter.OnDelBtnClick += delegate (int position)
                            {
                                var personagem = json.personagens[position];

                                // The fragment shows the full name; the delete request starts only
                                // on confirm, with the loader covering the list meanwhile.
                                var fragment = new ConfirmCharacterDeletionFragment(personagem.nome + " " + personagem.sobrenome);
                                fragment.Show(SupportFragmentManager, "confirmCharacterDeletion");
                                fragment.OnConfirm += delegate
                                {
                                    fragment.Dismiss();

                                    loaderLayout.Visibility = ViewStates.Visible;
                                    asyncDelCharacter(personagem.id_personagem);
                                };
                            };
                            // The chosen character is persisted before HomeActivity opens; this
                            // activity stays on the back stack.
                            adapter.OnCardClick += delegate (int position)
                            {
                                usuario.personagem = json.personagens[position];
                                loginHelper.SetUsuario(usuario, true);

                                Intent intent = new Intent(this, typeof(HomeActivity));
                                StartActivity(intent);
                            };

                            // Orientation 1 is vertical and false keeps the normal top-to-bottom
                            // order.
                            recyclerView.SetLayoutManager(new LinearLayoutManager(this, 1, false));
                            recyclerView.SetAdapter(adapter);
                        }, null);
                    }
                    catch (Exception ex)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (s, e) => { asyncGetPersonagens(); });
                            alert.SetNegativeButton("Cancel", (s, e) => { Finish(); });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Deletes one character on the server, then reloads the list.
        /// </summary>
        public async void asyncDelCharacter(int id_personagem)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                string response = api.DeletarPersonagem(usuario, loginHelper, id_personagem).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        var definition = new { retorno = "" };
                        var json = JsonConvert.DeserializeAnonymousType(response, definition);

                        if (json.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                            return;
                        }

                        if (json.retorno != "ok")
                        {
                            throw new Exception("Invalid return: " + json.retorno);
                        }

                        Application.SynchronizationContext.Post(_ =>
                        {
                            // The cached character is cleared only when it is the one just
                            // deleted, which makes OnBackPressed refuse to leave until another is
                            // picked.
                            if(usuario.personagem != null && usuario.personagem.id_personagem == id_personagem)
                            {
                                usuario.personagem = null;
                                loginHelper.SetUsuario(usuario, true);
                            }

                            Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                            asyncGetPersonagens();
                        }, null);
                    }
                    catch (Exception ex)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            // Retry repeats the delete with the same id; Cancel closes the screen.
                            alert.SetPositiveButton("Try again", (s, e) => { asyncDelCharacter(id_personagem); });
                            alert.SetNegativeButton("Cancel", (s, e) => { Finish(); });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Base is not called. The screen closes only once a character is chosen, and the adapter's
        /// back button goes through the same rule via GoBack.
        /// </summary>
        public override void OnBackPressed()
        {
            if (usuario.personagem == null)
            {
                Toast.MakeText(this, "Select a character.", ToastLength.Short).Show();
            }
            else
            {
                Finish();
            }
        }

        void GoBack()
        {
            OnBackPressed();
        }

        /// <summary>
        /// Opens character creation on top of this screen.
        /// </summary>
        void OpenCreateCharacter()
        {
            Intent intent = new Intent(this, typeof(CreateCharacterActivity));
            StartActivity(intent);
        }
    }
}
