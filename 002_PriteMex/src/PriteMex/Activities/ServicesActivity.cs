/*
 * Loads the company's services from GameApi on a background task and lists them, with a horizontal
 * bar of service-type filters above the list. The JSON reply is parsed into an anonymous shape.
 * "unauthorized" clears the user and opens the login screen; any other result that is not "ok",
 * and any parse error, shows a retry dialog. Every view change is posted to the application's
 * synchronization context. The first successful load builds the filters and both adapters. Later
 * loads, triggered by an Ok result from a child screen, keep the chosen filter and apply it to the
 * fresh data. The full list, the visible subset and the chosen filter live in fields shared by
 * these handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Text;
using Android.Util;
using Android.Views.Animations;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.CardView.Widget;

using Newtonsoft.Json;

using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using PriteMex.Adapters;

using AndroidX.RecyclerView.Widget;
using System.Security.Cryptography;

namespace PriteMex.Activities
{
    [Activity(Label = "ServicesActivity")]
    public class ServicesActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;

        RecyclerView filterList;
        ListView servicesList;
        ServicesAdapter adapter;

        /// <summary>
        /// Full list from the last load, while items holds the subset currently shown, so card
        /// positions index into items.
        /// </summary>
        List<Servico> servicos;
        List<Servico> items;

        Filtro selected;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_services);

            loginHelper = new LoginHelper(this);
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.close_btn);
            var addBtn = FindViewById<LinearLayout>(Resource.Id.add_btn);

            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            filterList = FindViewById<RecyclerView>(Resource.Id.filter_list);
            servicesList = FindViewById<ListView>(Resource.Id.services_list);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            addBtn.Click += delegate
            {
                addBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                StartActivity(new Intent(this, typeof(GetServiceOffersActivity)));
            };

            asyncGetEmpresaServicos(usuario.empresa.id_empresa);
        }

        /// <summary>
        /// The API task is waited on with Result inside Task.Run, so the wait happens off the UI
        /// thread. The same method is the entry point for the first load, for retries from the
        /// dialog and for reloads from OnActivityResult.
        /// </summary>
        public async void asyncGetEmpresaServicos(int id_empresa)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                var json = gameApi.GetEmpresaServicos(usuario, loginHelper, id_empresa).Result;

                // Skips parsing and any UI work when the activity is already closing.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // Template that gives DeserializeAnonymousType the expected reply shape;
                        // its values are only placeholders.
                        var @default = new { retorno = "", servicos = new List<Servico>(), assistente_marketing = false };
                        var response = JsonConvert.DeserializeAnonymousType(json, @default);

                        if (response.retorno == "unauthorized")
                        {
                            // Posted to the UI thread because it starts an activity; the return
                            // skips rendering the list.
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                            return;
                        }

                        else if (response.retorno != "ok")
                        {
                            // Thrown on purpose so the catch below shows the retry dialog.
                            throw new Exception("Invalid return: " + response.retorno);
                        }

                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            loader.Visibility = ViewStates.Gone;
                            servicesList.DividerHeight = 0;

                            servicos = response.servicos;

                            // A null adapter means this is the first successful load, so the
                            // filters, adapters and click handlers are created only once.
                            if (adapter == null)
                            {
                                List<Filtro> filters = new List<Filtro>();
                                // Filter id 0 means "All". Because of that, the code filters only
                                // when id_filtro is greater than 0.
                                selected = new Filtro { id_filtro = 0, dfiltro = "All" };
                                filters.Add(selected);

                                // Adds one filter per distinct id_tipo_servico, in order of first
                                // appearance. For example, services of types 3, 5, 3 give the
                                // filters All, 3, 5.
                                response.servicos.ForEach(x =>
                                {
                                    if (!filters.Any(y => x.id_tipo_servico == y.id_filtro))
                                    {
                                        filters.Add(new Filtro { id_filtro = x.id_tipo_servico, dfiltro = x.dtipo_servico });
                                    }
                                });

                                FilterListAdapter filtersListAdapter = new FilterListAdapter(this, filters, selected);
                                filtersListAdapter.ItemClick += (s, pos) => 
                                {
                                    selected = filters[pos];
                                    filtersListAdapter.UpdateSelected(selected);
                                    filtersListAdapter.NotifyDataSetChanged();

                                    // Scrolls to the chip before the tapped one so its left
                                    // neighbour stays in view. Position 3 scrolls to 2, while
                                    // position 0 stays at 0.
                                    int newPos = pos - 1 > -1 ? pos - 1 : pos;
                                    filterList.SmoothScrollToPosition(newPos);

                                    items = new List<Servico>();
                                    if (selected.id_filtro > 0)
                                    {
                                        items = servicos.Where(x => x.id_tipo_servico == selected.id_filtro).ToList();
                                    }
                                    else 
                                    {
                                        // With "All", items refers to the servicos list itself
                                        // rather than a copy.
                                        items = servicos;
                                    }

                                    // items and the adapter's data are updated together because
                                    // the card click handler looks up items[pos].
                                    adapter.UpdateItems(items);
                                    adapter.NotifyDataSetChanged();
                                };

                                filterList.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
                                filterList.SetAdapter(filtersListAdapter);

                                items = servicos;
                                adapter = new ServicesAdapter(this, items, response.assistente_marketing);
                                servicesList.Adapter = adapter;

                                adapter.CardAssitantClick += delegate
                                {
                                    Intent intent = new Intent(this, typeof(MarketingAssistantActivity));
                                    // Request code 2 makes OnActivityResult reload the services
                                    // when this screen returns Ok.
                                    StartActivityForResult(intent, 2);
                                };

                                adapter.OnCardClickListener += delegate (int pos)
                                {
                                    var service = items[pos];

                                    // The checks run in order: a loan proposal comes first, then a
                                    // loan contract, then the generic service detail. Only the
                                    // proposal screen is started for a result, so only it can
                                    // trigger a reload.
                                    if (service.proposta_emprestimo != null)
                                    {
                                        Intent intent = new Intent(this, typeof(ServicesLoanProposalDetailActivity));
                                        intent.PutExtra("proposalJson", JsonConvert.SerializeObject(service.proposta_emprestimo));
                                        StartActivityForResult(intent, 2);
                                    }
                                    else if (service.contrato_emprestimo != null)
                                    {
                                        Intent intent = new Intent(this, typeof(ServicesLoanDetailActivity));
                                        intent.PutExtra("contractJson", JsonConvert.SerializeObject(service.contrato_emprestimo));
                                        StartActivity(intent);
                                    }
                                    else
                                    {
                                        Intent intent = new Intent(this, typeof(ServiceDetailActivity));
                                        intent.PutExtra("serviceJson", JsonConvert.SerializeObject(service));
                                        StartActivity(intent);
                                    }
                                };
                            }
                            else
                            {
                                // On a reload, the filter chosen earlier is kept and applied to
                                // the new data; the filter bar itself is not rebuilt, so new
                                // service types get no chip.
                                if (selected.id_filtro > 0)
                                {
                                    items = servicos.Where(x => x.id_tipo_servico == selected.id_filtro).ToList();
                                }
                                else
                                {
                                    items = servicos;
                                }

                                adapter.UpdateItems(items);
                                adapter.NotifyDataSetChanged();
                            }
                        }, null);
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be dismissed without a choice: Try Again repeats the
                        // whole load, and Cancel closes this screen.
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try Again", delegate
                            {
                                asyncGetEmpresaServicos(id_empresa);
                            });
                            alert.SetNegativeButton("Cancel", delegate
                            {
                                Finish();
                            });
                            alert.Show();
                        }, null);
                        return;
                    }
                }
            });
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                var jsonUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", jsonUsuario);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // An Ok result from the login screen or from a screen started with code 2 reloads the
            // list.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN || requestCode == 2)
            {
                if (resultCode == Result.Ok)
                {
                    asyncGetEmpresaServicos(usuario.empresa.id_empresa);
                    return;
                }
            }

            // If the login screen does not return Ok, there is no valid user, so this screen
            // closes.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }
    }
}
