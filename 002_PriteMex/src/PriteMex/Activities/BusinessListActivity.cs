/*
 * Shows the signed-in player's business networks in a list and sends taps on to other screens.
 * OnCreate puts any saved Usuario back into LoginHelper and leaves for MainActivity when there is
 * no user. OnStart fills the round, turns and money header and starts
 * asyncGetPersonagemRedesEmpresas. That method fetches the networks on a worker thread and posts
 * every view change back to the UI thread. The adapter is built on the first successful load and
 * refreshed on later ones, and a card tap stores the chosen company on usuario before
 * ManageBusinessActivity opens.
 */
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
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriteMex.Activities
{
	[Activity(Label = "BusinessListActivity")]
	public class BusinessListActivity : Activity
	{
		private LoginHelper loginHelper;
		private Usuario usuario;

		private LinearLayout loaderLayout;
		private RecyclerView recyclerView;

		/// <summary>
		/// Last list received from the server; onCardClick indexes into it, so it must stay the
		/// same list the adapter was last given.
		/// </summary>
		private List<RedeEmpresa> redes;
		private BusinessListAdapter adapter;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.business_list);

			loginHelper = new LoginHelper(this);

			// After the process is recreated, the JSON written by OnSaveInstanceState is pushed
			// back into LoginHelper before GetUsuario reads it.
			if (savedInstanceState != null)
			{
				string savedUsuario = savedInstanceState.GetString("savedUsuario");
				if (savedUsuario != null)
					loginHelper.SetUsuario(Newtonsoft.Json.JsonConvert.DeserializeObject<Usuario>(savedUsuario));
			}

			usuario = loginHelper.GetUsuario();
			if (usuario == null)
			{
				StartActivity(new Intent(this, typeof(MainActivity)));
				// Finishing inside OnCreate makes the platform skip OnStart, which would otherwise
				// dereference the null usuario.
				Finish();
				return;
			}

			loaderLayout = FindViewById<LinearLayout>(Resource.Id.loaderLayout);
			recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
		}

		protected override void OnStart()
		{
			base.OnStart();

			// OnStart runs each time the screen becomes visible again, so returning from a child
			// screen reloads the list.
			asyncGetPersonagemRedesEmpresas();

			TextView rodadaTv = FindViewById<TextView>(Resource.Id.rodada_txt);
			TextView turnosTv = FindViewById<TextView>(Resource.Id.turnos_txt);
			TextView dinheiroTv = FindViewById<TextView>(Resource.Id.dinheiro_txt);

			rodadaTv.Text = usuario.rodada.ToString();
			turnosTv.Text = usuario.personagem.turnos.ToString();
			dinheiroTv.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, showCents: false);
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			if (usuario != null)
			{
				var savedUsuario = Newtonsoft.Json.JsonConvert.SerializeObject(usuario);
				outState.PutString("savedUsuario", savedUsuario);
			}
		}

		/// <summary>
		/// async void, so callers cannot await it or see its failures; the Try Again button simply
		/// calls it again.
		/// </summary>
		public async void asyncGetPersonagemRedesEmpresas()
		{
			await Task.Run(() =>
			{
				GameApi gameApi = new GameApi();

				// Blocks the worker thread until the request completes; the UI thread stays free
				// because this runs inside Task.Run.
				var jsonRetorno = gameApi.GetPersonagemRedesEmpresas(usuario, loginHelper, 1).Result;

				// The activity may have been closed while the request was running; in that case
				// nothing is touched.
				if (!IsFinishing)
				{
					try
					{
						var definition = new { retorno = "", redes = new List<RedeEmpresa>() };
						var response = Newtonsoft.Json.JsonConvert.DeserializeAnonymousType(jsonRetorno, definition);

						if (response.retorno == "unauthorized")
						{
							// Views may only be changed on the UI thread, so the logout and
							// relaunch are posted to the application's synchronization context.
							Application.SynchronizationContext.Post(_ =>
							{
								loginHelper.ClearUsuario();
								StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
							}, null);
						}
						else if (response.retorno != "ok")
						{
							// Any reply other than ok becomes an exception, so it reaches the same
							// retry dialog as a malformed JSON body.
							throw new Exception("Invalid return: " + response.retorno);
						}
						else
						{
							Application.SynchronizationContext.Post(_ =>
							{
								loaderLayout.Visibility = ViewStates.Gone;

								redes = response.redes;

								// The first success creates and wires the adapter; later reloads
								// only swap its items.
								if (adapter == null)
								{
									adapter = new BusinessListAdapter(this, redes);
									adapter.OnBackBtnClick += onBackBtnClick;
									adapter.OnAddBtnClick += onAddBtnClick;
									adapter.OnCardClick += onCardClick;

									recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
									recyclerView.SetAdapter(adapter);
								}
								else
								{
									adapter.UpdateItems(redes);
									adapter.NotifyDataSetChanged();
								}
							}, null);
						}
					}
					catch (Exception)
					{
						Application.SynchronizationContext.Post(_ =>
						{
							var builderDialog = new AlertDialog.Builder(this);
							builderDialog.SetTitle("Warning!");
							builderDialog.SetCancelable(false);
							builderDialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
							builderDialog.SetPositiveButton("Try Again", (sender, s) => {
								asyncGetPersonagemRedesEmpresas();
							});
							builderDialog.SetNegativeButton("Cancel", (sender, x) => {
								Finish();
							});
							builderDialog.Show();
						}, null);
					}
				}
			});
		}

		#region Events 

		private void onBackBtnClick()
		{
			Finish();
		}

		private void onAddBtnClick()
		{
			StartActivity(new Intent(this, typeof(CreateBusinessOffersActivity)));
		}

		private void onCardClick(int postion)
		{
			// The adapter position is shifted down by one before indexing, so position 1 selects
			// redes[0]; the company taken is the one at that network's empresa_ativa_idx.
			RedeEmpresa redeSel = redes[postion - 1];
			Empresa empresaSel = redeSel.empresas[redeSel.empresa_ativa_idx];

			usuario.empresa = empresaSel;
			// Writes the selection through LoginHelper so it is stored with the user before the
			// next screen starts.
			loginHelper.SetUsuario(usuario);

			var manageBusinessActivity = new Intent(this, typeof(ManageBusinessActivity));
			StartActivity(manageBusinessActivity);
		}

		#endregion
	}
}
