/*
 * Loads the character ranking by cash on a background task and shows it in a list that also
 * includes the current user's own entry. OnCreateView starts the fetch as soon as the view is
 * inflated. The JSON reply is checked in three ways. "unauthorized" clears the stored user and
 * opens MainActivity. "ok" builds the ranking adapter on the UI thread. Any other status, or any
 * parse error, raises a dialog offering a retry or closing the activity. Tapping a row opens a
 * profile dialog for that character.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Fragments
{
	class RankingCashListFragment : AndroidX.Fragment.App.Fragment
	{
		LoginHelper loginHelper;
		Usuario usuario;
        /// <summary>
        /// Progress indicator; hidden once a successful response is shown.
        /// </summary>
        ProgressBar loader;

        RecyclerView rankingList;

		public RankingCashListFragment() { }

		public RankingCashListFragment(LoginHelper loginHelper, Usuario usuario)
		{
			this.loginHelper = loginHelper;
			this.usuario = usuario;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.list_fragment, container, false);

            loader = view.FindViewById<ProgressBar>(Resource.Id.loader);

            rankingList = view.FindViewById<RecyclerView>(Resource.Id.itemsList);

			// The fetch starts on every view creation, and no fields are checked first.
			asyncGetCashRankings();

			return view;
		}

		public async void asyncGetCashRankings()
		{
			await Task.Run(() =>
			{
				GameApi api = new GameApi();
                // "dinheiro" selects the cash ranking; the request waits here on the worker
                // thread.
                string j = api.GetRankingsPersonagens(usuario, loginHelper, "dinheiro").Result;

                // Results are ignored when the fragment is hidden or the activity is finishing.
                if (IsVisible && !Activity.IsFinishing)
                {
                    try
                    {
                        // rank_personagem is the user's own position and is handed to the adapter
                        // alongside the list.
                        var anonType = new { retorno = "", personagens = new List<Personagem>(), rank_personagem = 0 };
                        var response = JsonConvert.DeserializeAnonymousType(j, anonType);

                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                // Unlike the employees list, MainActivity is started without
                                // requesting a result.
                                StartActivity(new Intent(Activity, typeof(MainActivity)));
                            }, null);
                        }
                        else if (response.retorno != "ok")
                        {
                            // Routes unknown statuses into the catch, so they get the same retry
                            // dialog as network or JSON failures.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                        else
                        {
                            // Adapter creation and view changes happen on the UI thread through
                            // the application's synchronization context.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loader.Visibility = ViewStates.Gone;

                                // Copies the username onto the user's own character, because the
                                // profile dialog below reads personagem.usuario for whichever row
                                // was tapped.
                                usuario.personagem.usuario = usuario.usuario;

                                RankingsListAdapter adapter = new RankingsListAdapter(Activity, response.personagens, usuario, response.rank_personagem);
                                adapter.OnRowClick += (pos) => {
                                    // Position -1 stands for the user's own row and maps to
                                    // usuario.personagem. Any other position indexes the response
                                    // list.
                                    Personagem personagem = pos == -1 ? usuario.personagem : response.personagens[pos];
                                    // The profile title is first name and surname joined by a
                                    // space, for example "Ana" and "Lima" give "Ana Lima".
                                    new CharacterProfileFragment(Activity, personagem.id_personagem, personagem.nome + " " + personagem.sobrenome, personagem.usuario, loginHelper).Show(Activity.SupportFragmentManager, "characterProfileFragment");
                                };

                                rankingList.SetLayoutManager(new LinearLayoutManager(Activity, RecyclerView.Vertical, false));
                                rankingList.SetAdapter(adapter);

                            }, null);
                        }
                    }
                    catch (Exception e)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            // Try again repeats the whole request, while Cancel finishes the host
                            // activity.
                            alert.SetPositiveButton("Try again", (sender, s) => { asyncGetCashRankings(); });
                            alert.SetNegativeButton("Cancel", (sender, x) => { Activity.Finish(); });
                            alert.Show();
                        }, null);
                    }
                }
            });
		}
	}
}
