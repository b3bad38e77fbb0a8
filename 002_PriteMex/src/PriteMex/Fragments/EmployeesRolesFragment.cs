/*
 * Loads the company's job roles for the signed-in user and lists them, opening a function screen
 * when a row is tapped. OnCreateView finds the views and starts asyncGetEmpresaCargos only when
 * the user and login helper were passed through the two-argument constructor. The fetch runs on a
 * worker thread, parses the JSON reply and posts every UI change back through
 * Application.SynchronizationContext. An "unauthorized" reply clears the stored user and opens
 * MainActivity for re-login. Any other reply than "ok", or a parse failure, shows a blocking
 * dialog whose retry repeats the fetch with the same company id.
 */
using System;
using System.Collections.Generic;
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
	class EmployeesRolesFragment : AndroidX.Fragment.App.Fragment
	{
		LoginHelper loginHelper;
		Usuario usuario;

		ProgressBar loader;
		RecyclerView rolesList;
		EmployeesRolesAdapter adapter;

		/// <summary>
		/// On create default
		/// </summary>
		public EmployeesRolesFragment() { }

		/// <summary>
		/// Stores the two fields the fetch depends on; with the parameterless constructor both stay
		/// null, OnCreateView skips loading and the loader is never hidden.
		/// </summary>
		public EmployeesRolesFragment(LoginHelper loginHelper, Usuario usuario)
		{
			this.loginHelper = loginHelper;
			this.usuario = usuario;
		}

		/// <summary>
		/// On create action
		/// </summary>
		/// <param name="inflater"></param>
		/// <param name="container"></param>
		/// <param name="savedInstanceState"></param>
		/// <returns></returns>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// creates the fragment
			var fragmentView = inflater.Inflate(Resource.Layout.fragment_employees_roles, container, false);

			// setup fragment
			loader = fragmentView.FindViewById<ProgressBar>(Resource.Id.loader);
			// Kept in fields because the callback posted after the fetch hides the loader and
			// fills this list.
			rolesList = fragmentView.FindViewById<RecyclerView>(Resource.Id.roles_list);

			// async get empresa cargos
			if (usuario != null && loginHelper != null)
				asyncGetEmpresaCargos(usuario.empresa.id_empresa);

			// returns the fragment view
			return fragmentView;
		}

		/// <summary>
		/// Async method to get cargos
		/// </summary>
		/// <param name="id_empresa"></param>
		public async void asyncGetEmpresaCargos(int id_empresa)
		{
			// The API result is read with a blocking .Result, so the whole call is wrapped in
			// Task.Run to keep that wait off the UI thread.
			await Task.Run(() =>
			{
				var resultString = new GameApi().GetEmpresaCargos(usuario, loginHelper, id_empresa).Result;
				// Drops the reply when the fragment is no longer visible or its activity is
				// finishing, so no dialog or list update targets a screen that is going away.
				if (IsVisible && !Activity.IsFinishing)
				{
					try
					{
						var response = JsonConvert.DeserializeAnonymousType(resultString, new { retorno = "", cargos = new List<Cargo>() });

						switch (response.retorno)
						{
							case "unauthorized":
								// This code runs on the worker thread, so the re-login steps are
								// posted to the main thread's context.
								Application.SynchronizationContext.Post((e) =>
								{
									this.loginHelper.ClearUsuario();
									this.StartActivityForResult(new Intent(this.Activity, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
								}, null);

								break;

							case "ok":
								Application.SynchronizationContext.Post((e) =>
								{
									// stops the loader
									loader.Visibility = ViewStates.Gone;

									//Set data in Adapter
									adapter = new EmployeesRolesAdapter(this.Activity, response.cargos);
									// Only the first function of the tapped role picks the screen:
									// id 1 opens the buyer screen, 2 the restocker screen and 10
									// the bank manager screen, and any other id does nothing.
									adapter.OnRowClick += (pos) =>
									{
										var funcao = response.cargos[pos].funcoes[0];
										if (funcao.id_funcao == 1)
										{
											var intent = new Intent(this.Activity, typeof(EmployeesBuyerFunctionActivity));
											StartActivity(intent);
										}
										else if (funcao.id_funcao == 2)
										{
											var intent = new Intent(this.Activity, typeof(EmployeesRestockerFunctionActivity));
											StartActivity(intent);
										}
										else if (funcao.id_funcao == 10)
										{
											var intent = new Intent(this.Activity, typeof(EmployeesBankManagerFunctionActivity));
											StartActivity(intent);
										}
									};
									// The value 1 is the vertical orientation constant for both
									// the layout manager and the divider decoration.
									rolesList.SetLayoutManager(new LinearLayoutManager(this.Activity, 1, false));
									rolesList.AddItemDecoration(new DividerItemDecoration(this.Activity, 1));
									rolesList.SetAdapter(adapter);
								}, null);

								break;

							default:
								// Thrown inside the try, so an unexpected status ends in the same
								// error dialog as a parse failure.
								throw new Exception("Invalid return: " + response.retorno);
						}
					}
					catch (Exception) { Application.SynchronizationContext.Post((e) => showErrorDialog(id_empresa), null); }
				}
			});
		}

		/// <summary>
		/// Method that shows an error dialog.
		/// </summary>
		private void showErrorDialog(int id_empresa)
		{
			// Non-cancelable, so the user must choose: "Try Again" reruns the fetch and "Cancel"
			// finishes the host activity.
			AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
			builder.SetTitle("Warning!");
			builder.SetCancelable(false);
			builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
			builder.SetPositiveButton("Try Again", (sender, e) => asyncGetEmpresaCargos(id_empresa));
			builder.SetNegativeButton("Cancel", (sender, e) => this.Activity.Finish());
			builder.Show();
		}
	}
}
