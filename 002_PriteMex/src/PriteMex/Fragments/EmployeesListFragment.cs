/*
 * Fetches the company's employees on a background task and shows them as a list, with a horizontal
 * row of filter chips built from their job roles. The JSON reply carries a retorno status and the
 * employee list. "unauthorized" clears the stored user and reopens MainActivity for a result. "ok"
 * updates the views on the UI thread. Anything else, including bad JSON, ends in a retry dialog.
 * State is kept in four fields. funcionarios holds the full list and items holds the shown subset.
 * selected is the active filter and adapter is the list adapter. The first successful load builds
 * the adapters; later loads reapply the current filter to the new data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Activities;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Fragments
{
	class EmployeesListFragment : AndroidX.Fragment.App.Fragment
	{
		LoginHelper loginHelper;
		Usuario usuario;
		ProgressBar loader;

		RecyclerView filterList, employeesList;

		EmployeesListAdapter adapter;

		/// <summary>
		/// Full employee list from the most recent successful response.
		/// </summary>
		List<Funcionario> funcionarios;

		/// <summary>
		/// Subset currently handed to the adapter. Row clicks index into it, so it must match what
		/// the list shows.
		/// </summary>
		List<Funcionario> items;

		/// <summary>
		/// Active filter, where id_filtro 0 means "All". It is assigned only when a first load
		/// returns at least one employee.
		/// </summary>
		Filtro selected;

		public EmployeesListFragment() { }

		public EmployeesListFragment(LoginHelper loginHelper, Usuario usuario)
		{
			this.loginHelper = loginHelper;
			this.usuario = usuario;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.employees_list_fragment, container, false);

			loader = view.FindViewById<ProgressBar>(Resource.Id.loader);

			filterList = view.FindViewById<RecyclerView>(Resource.Id.filterList);

			employeesList = view.FindViewById<RecyclerView>(Resource.Id.employeesList);

			// The parameterless constructor leaves both fields null, so a fragment built that way
			// never loads anything.
			if (usuario != null && loginHelper != null)
				asyncGetEmpresaFuncionarios(usuario.empresa.id_empresa);

			return view;
		}

		public async void asyncGetEmpresaFuncionarios(int id_empresa)
		{
			await Task.Run(() =>
			{
				GameApi api = new GameApi();
				// Blocks the worker thread, not the UI thread, until the request finishes.
				string j = api.GetEmpresaFuncionarios(usuario, loginHelper, id_empresa).Result;

				// Results are dropped if the fragment is no longer visible or its activity is
				// closing.
				if (IsVisible && !Activity.IsFinishing)
				{
					try
					{
						// Template for DeserializeAnonymousType; only retorno and funcionarios are
						// read.
						var anonType = new { retorno = "", funcionarios = new List<Funcionario>() };
						var response = JsonConvert.DeserializeAnonymousType(j, anonType);

						if (response.retorno == "unauthorized")
						{
							Application.SynchronizationContext.Post(_ =>
							{
								loginHelper.ClearUsuario();
								// Started for a result, tagged with RESULT_RELOGIN, so the login
								// outcome can be told apart from other results.
								StartActivityForResult(new Intent(Activity, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
							}, null);
						}
						else if (response.retorno != "ok")
						{
							// Sends unexpected statuses to the catch below, which shows the retry
							// dialog.
							throw new Exception("Invalid return: " + response.retorno);
						}
						else
						{
							// View changes must run on the UI thread, so they are posted through
							// the application's synchronization context.
							Application.SynchronizationContext.Post(_ =>
							{
								loader.Visibility = ViewStates.Gone;
								funcionarios = response.funcionarios;

								// A null adapter marks the first successful load, so views and
								// click handlers are built only once.
								if (adapter == null)
								{
									if (funcionarios.Count > 0)
									{
										List<Filtro> filters = new List<Filtro>();
										selected = new Filtro { id_filtro = 0, dfiltro = "All" };
										filters.Add(selected);

										// Adds one chip per distinct role id, in order of first
										// appearance. For example, roles 3, 5, 3 give the chips
										// All, 3, 5.
										response.funcionarios.ForEach(x => {
											if (!filters.Any(y => x.cargo.id_cargo == y.id_filtro))
											{
												filters.Add(new Filtro { id_filtro = x.cargo.id_cargo, dfiltro = x.cargo.dcargo });
											}
										});

										FilterListAdapter filtersListAdapter = new FilterListAdapter(Activity, filters, selected);
										filtersListAdapter.ItemClick += (s, pos) => {
											selected = filters[pos];
											filtersListAdapter.UpdateSelected(selected);
											filtersListAdapter.NotifyDataSetChanged();
											// Scrolls to the chip just before the tapped one so a
											// neighbour stays in view. Tapping position 2 scrolls
											// to 1, while position 0 stays 0.
											int scrollPos = pos - 1 > -1 ? pos - 1 : pos;
											filterList.SmoothScrollToPosition(scrollPos);

											items = new List<Funcionario>();
											// A positive id keeps only that role; the "All" entry
											// (0) shows the full list itself.
											if (selected.id_filtro > 0)
											{
												items = funcionarios.Where(x => x.cargo.id_cargo == selected.id_filtro).ToList();
											}
											else
											{

												items = funcionarios;
											}
											adapter.UpdateItems(items);
											adapter.NotifyDataSetChanged();
										};

										filterList.SetLayoutManager(new LinearLayoutManager(Activity, RecyclerView.Horizontal, false));
										filterList.SetAdapter(filtersListAdapter);
									}
									// The list adapter is built even when the response is empty;
									// the filter row is only set up when there are employees.
									items = funcionarios;
									adapter = new EmployeesListAdapter(Activity, items);
									adapter.OnHireBtnClick += delegate
									{
										StartActivity(new Intent(Activity, typeof(HireEmployeeOffersActivity)));
									};
									adapter.OnRowClick += (pos) => {
										// pos refers to the filtered items list, not funcionarios.
										Funcionario funcionario = items[pos];
										Intent intent = new Intent(Activity, typeof(EmployeeDetailActivity));
										// The chosen employee travels to the detail screen as JSON
										// under the "employeeJson" extra.
										intent.PutExtra("employeeJson", JsonConvert.SerializeObject(funcionario));
										StartActivity(intent);
									};

									employeesList.SetLayoutManager(new LinearLayoutManager(Activity, RecyclerView.Vertical, false));
									employeesList.SetAdapter(adapter);
								}
								else
								{
									// On a later load, the current filter is reapplied to the
									// fresh data so the user's selection is kept.
									if (selected.id_filtro > 0)
									{
										items = funcionarios.Where(x => x.cargo.id_cargo == selected.id_filtro).ToList();
									}
									else
									{
										items = funcionarios;
									}
									adapter.UpdateItems(items);
									adapter.NotifyDataSetChanged();
								}
							}, null);
						}
					}
					catch (Exception)
					{
						Application.SynchronizationContext.Post(_ =>
						{
							AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
							alert.SetTitle("Warning!");
							alert.SetCancelable(false);
							alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
							// Try Again reruns the whole fetch for the same company, while Cancel
							// closes the host activity.
							alert.SetPositiveButton("Try Again", (sender, e) => { asyncGetEmpresaFuncionarios(id_empresa); });
							alert.SetNegativeButton("Cancel", (sender, e) => { Activity.Finish(); });
							alert.Show();
						}, null);
					}
				}
			});
		}

	}
}
