/*
 * Lets a logged-in user view and change a company's restocker strategy settings. OnCreate restores
 * or checks the session, wires the views and starts asyncGetEmpresaFuncaoRepositorEstrategias.
 * That method fetches the current settings on a worker thread and posts back to the UI thread to
 * fill four strategy spinners, the base-strategy spinner and a per-employee item list. Confirming
 * through PerformOperationFragment sends the chosen strategy ids and the adapter's employee items
 * through asyncAtuEmpresaFuncaoRepositorEstrategias, which stores the user's new turnos and closes
 * the screen. Row taps open a child activity under request code 3, and OnActivityResult merges its
 * edited items back and marks changes pending. An "unauthorized" reply clears the session and
 * opens MainActivity for re-login, whose result repeats the load or the confirm step, or closes
 * the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using RaltaTor.Helpers;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "EmployeesRestockerFunctionStrategiesActivity")]
    public class EmployeesRestockerFunctionStrategiesActivity : AppCompatActivity
    {
        /// <summary>
        /// Session store; usuario is the logged-in user read from it in OnCreate, passed to every
        /// API call and written back after a successful update.
        /// </summary>
        LoginHelper loginHelper;
        Usuario usuario;

        ScrollView scrollView;
        ProgressBar loader;
        Spinner baseStrategySpinner;
        /// <summary>
        /// Base position 0 shows divSpinnersContent with the four strategy spinners; position 1
        /// shows divEmployeesContent with the employee list.
        /// </summary>
        LinearLayout divSpinnersContent, divEmployeesContent;
        Spinner restockStrategySpinner1, restockStrategySpinner2,
            restockStrategySpinner3, restockStrategySpinner4;
        ListView employeesList;
        TextView emptyListText;
        /// <summary>
        /// Created only after a successful load; its items are what the update sends and what
        /// OnActivityResult edits, so confirming and request code 3 rely on it being set.
        /// </summary>
        RestockerFunctionStrategyItemsListAdapter adapter;
        Button confirmBtn;

        /// <summary>
        /// Stays false until restockStrategySpinner4's ItemSelected handler has run once, so the
        /// selections applied while loading do not enable the confirm button; later spinner changes
        /// do.
        /// </summary>
        bool isLoaded = false;
        /// <summary>
        /// Set only when an employee's items come back edited from the child activity; makes
        /// OnBackPressed ask whether to save or discard.
        /// </summary>
        bool isPending = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_employees_restocker_function_strategies);

            loginHelper = new LoginHelper(this);

            // After the process is recreated the session may be gone, so the user serialized by
            // OnSaveInstanceState is put back into loginHelper before it is read.
            if (savedInstanceState != null)
            {
                String savedJson = savedInstanceState.GetString("savedUsuario", null);

                if (savedJson != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedJson), true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // No session: send the user to MainActivity and return, so nothing below touches a
            // null usuario.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.close_view_btn);
            scrollView = FindViewById<ScrollView>(Resource.Id.scroll_view);
            loader = FindViewById<ProgressBar>(Resource.Id.strategies_loader);
            baseStrategySpinner = FindViewById<Spinner>(Resource.Id.base_strategy_spinner);
            divSpinnersContent = FindViewById<LinearLayout>(Resource.Id.spinners_content);
            divEmployeesContent = FindViewById<LinearLayout>(Resource.Id.employees_content);
            restockStrategySpinner1 = FindViewById<Spinner>(Resource.Id.replenishment_spinner_1);
            restockStrategySpinner2 = FindViewById<Spinner>(Resource.Id.replenishment_spinner_2);
            restockStrategySpinner3 = FindViewById<Spinner>(Resource.Id.replenishment_spinner_3);
            restockStrategySpinner4 = FindViewById<Spinner>(Resource.Id.replenishment_spinner_4);
            employeesList = FindViewById<ListView>(Resource.Id.list);
            emptyListText = FindViewById<TextView>(Resource.Id.empty_list_text);           
            confirmBtn = FindViewById<Button>(Resource.Id.confirm_btn);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                OnBackPressed();
            };

            // Order matters: positions 0 and 1 are what the base ItemSelected handler tests and
            // what is sent as estrategia_base, and the server's estrategia_base is applied as a
            // position in this list.
            var strategyOptions = new List<string>();
            strategyOptions.Add("By Sales Area");
            strategyOptions.Add("By Restocker");

            baseStrategySpinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, strategyOptions);

            asyncGetEmpresaFuncaoRepositorEstrategias(usuario.empresa.id_empresa);
        }

        /// <summary>
        /// Runs the blocking API call on a thread-pool thread, and every view change is posted to
        /// the UI thread through Application.SynchronizationContext. Retrying after an error or a
        /// re-login calls this method again from the start.
        /// </summary>
        public async void asyncGetEmpresaFuncaoRepositorEstrategias(int id_empresa)
        {
            await Task.Run(() =>
            {
                var api = new GameApi();
                // .Result blocks this worker thread until the request finishes, which is why the
                // whole call sits inside Task.Run.
                String result = api.GetEmpresaFuncaoRepositorEstrategias(usuario, loginHelper, id_empresa).Result;

                // Skips all handling once the activity is finishing, so no dialog or view update
                // targets a screen the user has left.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType: its property names and types
                        // define the shape read from the JSON reply; the values are only defaults.
                        var anonymous = new
                        {
                            retorno = "",
                            id_estrategia_1 = 0,
                            id_estrategia_2 = 0,
                            id_estrategia_3 = 0,
                            id_estrategia_4 = 0,
                            estrategia_base = 0,
                            estrategias = new List<EstrategiaCompra>(),
                            repositores_itens = new List<FuncaoRepositorItens>()
                        };

                        var response = JsonConvert.DeserializeAnonymousType(result, anonymous);

                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                // RESULT_RELOGIN brings control back to OnActivityResult, which
                                // repeats this load after a good login or closes the screen
                                // otherwise.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                // Each spinner lists all strategy titles in server order, so a
                                // spinner position is also an index into response.estrategias. The
                                // selection is the index of the matching id: for example, ids [4,
                                // 7, 9] with id_estrategia_1 = 7 select position 1.
                                restockStrategySpinner1.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, response.estrategias.Select(x => x.titulo).ToArray());
                                restockStrategySpinner1.SetSelection(response.estrategias.FindIndex(x => x.id_estrategia == response.id_estrategia_1));
                                restockStrategySpinner2.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, response.estrategias.Select(x => x.titulo).ToArray());
                                restockStrategySpinner2.SetSelection(response.estrategias.FindIndex(x => x.id_estrategia == response.id_estrategia_2));
                                restockStrategySpinner3.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, response.estrategias.Select(x => x.titulo).ToArray());
                                restockStrategySpinner3.SetSelection(response.estrategias.FindIndex(x => x.id_estrategia == response.id_estrategia_3));
                                restockStrategySpinner4.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, response.estrategias.Select(x => x.titulo).ToArray());
                                restockStrategySpinner4.SetSelection(response.estrategias.FindIndex(x => x.id_estrategia == response.id_estrategia_4));

                                // Handlers are attached after SetSelection; isLoaded keeps them
                                // from enabling confirm until spinner 4's handler has run once.
                                restockStrategySpinner1.ItemSelected += (object s, AdapterView.ItemSelectedEventArgs e) =>
                                {
                                    if (isLoaded)
                                    {
                                        confirmBtn.Enabled = true;
                                    }
                                };

                                restockStrategySpinner2.ItemSelected += (object s, AdapterView.ItemSelectedEventArgs e) =>
                                {
                                    if (isLoaded)
                                    {
                                        confirmBtn.Enabled = true;
                                    }
                                };

                                restockStrategySpinner3.ItemSelected += (object s, AdapterView.ItemSelectedEventArgs e) =>
                                {
                                    if (isLoaded)
                                    {
                                        confirmBtn.Enabled = true;
                                    }
                                };

                                restockStrategySpinner4.ItemSelected += (object s, AdapterView.ItemSelectedEventArgs e) =>
                                {
                                    if (isLoaded)
                                    {
                                        confirmBtn.Enabled = true;
                                    }

                                    // Set after the check, so the first call of this handler never
                                    // enables confirm itself.
                                    isLoaded = true;
                                };

                                // estrategia_base is used directly as a position: 0 for By Sales
                                // Area, 1 for By Restocker.
                                baseStrategySpinner.SetSelection(response.estrategia_base);

                                baseStrategySpinner.ItemSelected += (object s, AdapterView.ItemSelectedEventArgs e) =>
                                {
                                    // Switching the base strategy counts as a change: position 0
                                    // always enables confirm, and position 1 enables it only when
                                    // there are employees to show.
                                    if (baseStrategySpinner.SelectedItemPosition == 0)
                                    {
                                        divSpinnersContent.Visibility = ViewStates.Visible;
                                        divEmployeesContent.Visibility = ViewStates.Gone;
                                        emptyListText.Visibility = ViewStates.Gone;
                                        confirmBtn.Enabled = true;
                                    }
                                    else
                                    {
                                        divSpinnersContent.Visibility = ViewStates.Gone;
                                        divEmployeesContent.Visibility = ViewStates.Visible;

                                        // With no employees only the empty-list text is shown, and
                                        // confirm is left as it was.
                                        if (response.repositores_itens.Count == 0)
                                        {
                                            emptyListText.Visibility = ViewStates.Visible;
                                        }
                                        else
                                        {
                                            // A ListView inside a ScrollView does not size itself
                                            // to its rows, so its height is set to 95 dp per
                                            // employee. For example, 4 employees give 380 dp,
                                            // converted to pixels for the screen density.
                                            var dip = new DipConverter(this);

                                            var itemHeight = 95;
                                            var itemsCount = response.repositores_itens.Count;

                                            var newH = itemHeight * itemsCount;
                                            var layoutParams = employeesList.LayoutParameters;
                                            layoutParams.Height = dip.GetPxFromDp(newH);
                                            employeesList.LayoutParameters = layoutParams;
                                            employeesList.RequestLayout();

                                            employeesList.Visibility = ViewStates.Visible;
                                            confirmBtn.Enabled = true;
                                        }
                                    }
                                };

                                adapter = new RestockerFunctionStrategyItemsListAdapter(this, response.repositores_itens);

                                // pos indexes response.repositores_itens, the list the adapter was
                                // built from. The child activity gets that employee's entry as
                                // JSON and answers under request code 3.
                                adapter.OnRowClicked += pos =>
                                {                                    
                                    var item = response.repositores_itens[pos];

                                    var intent = new Intent(this, typeof(EmployeesRestockerFunctionSelItemsActivity));
                                    intent.PutExtra("json", JsonConvert.SerializeObject(item));
                                    StartActivityForResult(intent, 3);
                                };

                                employeesList.Adapter = adapter;

                                confirmBtn.Click += (e, i) =>
                                {
                                    confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                                    // The confirmation fragment gates the update; its OnConfirm
                                    // handler, not this click, collects the values and starts the
                                    // call.
                                    var fragment = new PerformOperationFragment(this, usuario, "Change replenishment strategy", 1, 0);
                                    fragment.Show(SupportFragmentManager, "performOperation");

                                    fragment.OnConfirm += () =>
                                    {
                                        fragment.Dismiss();
                                        scrollView.ScrollTo(0, 0);
                                        loader.Visibility = ViewStates.Visible;
                                        divSpinnersContent.Visibility = ViewStates.Gone;

                                        // Each spinner position is mapped back to a strategy id
                                        // through response.estrategias, which lines up because the
                                        // spinners were filled from that list in order.
                                        int estrategia_base = baseStrategySpinner.SelectedItemPosition;
                                        int id_estrategia_1 = response.estrategias[restockStrategySpinner1.SelectedItemPosition].id_estrategia;
                                        int id_estrategia_2 = response.estrategias[restockStrategySpinner2.SelectedItemPosition].id_estrategia;
                                        int id_estrategia_3 = response.estrategias[restockStrategySpinner3.SelectedItemPosition].id_estrategia;
                                        int id_estrategia_4 = response.estrategias[restockStrategySpinner4.SelectedItemPosition].id_estrategia;

                                        asyncAtuEmpresaFuncaoRepositorEstrategias(usuario.empresa.id_empresa, estrategia_base, id_estrategia_1,
                                            id_estrategia_2, id_estrategia_3, id_estrategia_4);
                                    };
                                };

                                // Shows the form only once everything is bound; the base spinner's
                                // handler switches sections when it reports a selection.
                                loader.Visibility = ViewStates.Gone;
                                divSpinnersContent.Visibility = ViewStates.Visible;
                            }, null);
                        }
                        else
                        {
                            // Any reply other than ok or unauthorized goes to the catch below, as
                            // does a reply that fails to deserialize.
                            throw new Exception("Invalid return: " + response.retorno);
                        }                                                
                    }
                    catch (Exception)
                    {
                        // Cancelable is off so the user must choose: retry the whole load with the
                        // same company id, or close the screen.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");

                            builder.SetPositiveButton("Try again", (sender, e) =>
                            {
                                asyncGetEmpresaFuncaoRepositorEstrategias(id_empresa);
                            });

                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });

                            builder.Show();
                        }, null);
                    }                    
                }
            });
        }

        /// <summary>
        /// Sends the base strategy, the four strategy ids and the adapter's current employee items
        /// in one call; it handles the reply the same way as the load method.
        /// </summary>
        public async void asyncAtuEmpresaFuncaoRepositorEstrategias(int id_empresa, int estrategia_base, 
            int id_estrategia_1, int id_estrategia_2, int id_estrategia_3, int id_estrategia_4)
        {
            await Task.Run(() =>
            {
                var api = new GameApi();
                String result = api.AtuEmpresaFuncaoRepositorEstrategias(usuario, loginHelper,
                    id_empresa, estrategia_base, id_estrategia_1, id_estrategia_2, 
                    id_estrategia_3, id_estrategia_4, adapter.GetItems()).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        var anonymous = new
                        {
                            retorno = "",
                            turnos = 0,
                        };

                        var response = JsonConvert.DeserializeAnonymousType(result, anonymous);

                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                // Request code 2 makes OnActivityResult click confirm again after
                                // a good re-login, so the user confirms once more and the values
                                // are read from the spinners anew.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), 2);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                // The reply carries the user's new turnos; storing the user again
                                // keeps the saved session in step before the screen closes.
                                usuario.personagem.turnos = response.turnos;
                                loginHelper.SetUsuario(usuario, true);
                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                Finish();
                            }, null);
                        }
                        else
                        {
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");

                            // Retry resends the values captured when the user confirmed, not the
                            // spinners' current state.
                            builder.SetPositiveButton("Try again", (sender, e) =>
                            {
                                asyncAtuEmpresaFuncaoRepositorEstrategias(id_empresa, estrategia_base, 
                            id_estrategia_1, id_estrategia_2, id_estrategia_3, id_estrategia_4);
                            });

                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });

                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Pairs with the restore at the start of OnCreate under the same savedUsuario key.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                var serializedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", serializedUsuario);
            }
        }

        /// <summary>
        /// With pending item edits, Save goes through confirmBtn.PerformClick, which opens the same
        /// confirmation fragment as a tap; Discard closes without sending.
        /// </summary>
        public override void OnBackPressed()
        {
            if (isPending)
            {
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle("Warning!");
                builder.SetCancelable(false);
                builder.SetMessage("You have unsaved changes. Do you want to save or discard changes?");

                builder.SetPositiveButton("Save", (sender, e) =>
                {
                    confirmBtn.PerformClick();
                });

                builder.SetNegativeButton("Discard", (sender, e) =>
                {
                    Finish();
                });

                builder.Show();
            }
            else
            {
                Finish();
            }
        }

        /// <summary>
        /// The three request codes are checked independently. RESULT_RELOGIN comes from a load, 2
        /// from an update and 3 from the item editor, and a failed re-login in either login case
        /// closes the screen.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncGetEmpresaFuncaoRepositorEstrategias(usuario.empresa.id_empresa);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }

            if (requestCode == 2 && resultCode == Result.Ok)
            {
                confirmBtn.PerformClick();
            }
            else if (requestCode == 2)
            {
                Finish();
            }

            if (requestCode == 3 && resultCode == Result.Ok)
            {
                var items = adapter.GetItems();

                // The edited entry is matched to the adapter's list by the restocker's
                // id_funcionario, only its itens are replaced, and then the list is redrawn.
                var updated = JsonConvert.DeserializeObject<FuncaoRepositorItens>(data.GetStringExtra("json"));
                items.Find(x => x.repositor.id_funcionario == updated.repositor.id_funcionario).itens = updated.itens;

                adapter.UpdateItems(items);
                adapter.NotifyDataSetChanged();

                // Edits enable confirm and set isPending, so leaving the screen prompts to save.
                confirmBtn.Enabled = true;
                isPending = true;
            }
        }
    }
}
