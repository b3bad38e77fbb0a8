/*
 * Loads the company's latest sales reports and lists them, opening the report screen when one is
 * tapped. The fetch is started from OnCreateView only when the two-argument constructor supplied
 * the user and login helper. It runs on a worker thread, parses the JSON reply and posts UI work
 * back to the main context. An "unauthorized" reply clears the user and opens MainActivity. An
 * "ok" reply either shows the empty-list text or converts the report times and binds them to the
 * adapter. Anything else shows a retry dialog.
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
	class SalesReportsFragment : AndroidX.Fragment.App.Fragment
	{
		LoginHelper loginHelper;
		Usuario usuario;

		ProgressBar loader;
		TextView emptyListText;
		RecyclerView reportsList;
		SalesReportsListAdapter adapter;

		/// <summary>
		/// Holds the bound reports so a tap can find and mark the report that was touched.
		/// </summary>
		List<RelatorioVenda> mItems;

		/// <summary>
		/// On create default
		/// </summary>
		public SalesReportsFragment() { }

		public SalesReportsFragment(LoginHelper loginHelper, Usuario usuario)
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
			var fragmentView = inflater.Inflate(Resource.Layout.fragment_sales_reports, container, false);

			// setup fragment
			loader = fragmentView.FindViewById<ProgressBar>(Resource.Id.loader);
			emptyListText = fragmentView.FindViewById<TextView>(Resource.Id.empty_list);
			reportsList = fragmentView.FindViewById<RecyclerView>(Resource.Id.reports_list);

			// async get empresa últimos relatórios
			if (usuario != null && loginHelper != null)
				asyncGetEmpresaUltimosRelatorios(usuario.empresa.id_empresa);

			// returns the fragment view
			return fragmentView;
		}

		/// <summary>
		/// Async method to get relatórios
		/// </summary>
		/// <param name="id_empresa"></param>
		public async void asyncGetEmpresaUltimosRelatorios(int id_empresa)
		{
			await Task.Run(() =>
			{
				var resultString = new GameApi().GetEmpresaUltimosRelatorios(usuario, loginHelper, id_empresa).Result;
				// Reads the Activity property once so the null check and the IsFinishing check see
				// the same instance.
				var activity = Activity;
				if (activity != null && !activity.IsFinishing)
				{
					try
					{
						var response = JsonConvert.DeserializeAnonymousType(resultString, new { retorno = "", relatorios = new List<RelatorioVenda>() });

						switch (response.retorno)
						{
							case "unauthorized":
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

									// With no reports only the empty message is shown, and no
									// layout manager or adapter is set on the list.
									if (response.relatorios.Count == 0)
									{
										emptyListText.Visibility = ViewStates.Visible;
									}
									else
									{
										emptyListText.Visibility = ViewStates.Gone;

										// Converts the start and end strings to time-adjusted
										// "HH:mm:ss" text and adjusts datareg before binding, so
										// the adapter receives display-ready values.
										response.relatorios.ForEach(relatorio =>
										{
											relatorio.horario_inicial = DateTimeHelper.AdjustTimeZone(DateTimeHelper.ConvertStrDate(relatorio.horario_inicial)).ToString("HH:mm:ss");
											relatorio.horario_final = DateTimeHelper.AdjustTimeZone(DateTimeHelper.ConvertStrDate(relatorio.horario_final)).ToString("HH:mm:ss");
											relatorio.datareg = DateTimeHelper.AdjustTimeZone(relatorio.datareg);
										});

										mItems = response.relatorios;

										//Set data in Adapter
										adapter = new SalesReportsListAdapter(this.Activity, mItems, usuario.rodada);
										adapter.OnEventClick += (pos) =>
										{
											// The click position is one ahead of the index in
											// mItems, so pos 1 maps to mItems[0], while
											// NotifyItemChanged uses pos unchanged as the adapter
											// position.
											var relatorio = mItems[pos - 1];
											// Marks the report as read locally and redraws its row
											// before the report screen opens.
											relatorio.lido = 1;

											adapter.UpdateItems(mItems);
											adapter.NotifyItemChanged(pos);

											var intent = new Intent(this.Activity, typeof(RealtimeEventsSaleReportActivity));
											// The report screen receives the report id under the
											// "id_relatorio" key.
											intent.PutExtra("id_relatorio", relatorio.id_relatorio);
											StartActivity(intent);
										};
										reportsList.SetLayoutManager(new LinearLayoutManager(this.Activity, 1, false));
										reportsList.SetAdapter(adapter);
									}
								}, null);

								break;

							default:
								// Caught just below, so an unknown status leads to the retry
								// dialog.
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
			// Non-cancelable: "Try Again" refetches for the same company and "Cancel" finishes the
			// host activity.
			AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
			builder.SetTitle("Warning!");
			builder.SetCancelable(false);
			builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
			builder.SetPositiveButton("Try Again", (sender, e) => asyncGetEmpresaUltimosRelatorios(id_empresa));
			builder.SetNegativeButton("Cancel", (sender, e) => this.Activity.Finish());
			builder.Show();
		}
	}
}
