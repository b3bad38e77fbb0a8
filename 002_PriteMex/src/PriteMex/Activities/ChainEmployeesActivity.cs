/*
 * Shows the staff positions of the user's chain in a list, fetched from GameApi on a background
 * thread and bound to a RecyclerView once the server answers "ok". OnCreate restores the user from
 * the saved bundle into LoginHelper, sends the user to MainActivity when none is logged in, and
 * starts the fetch with the chain id. An "unauthorized" answer clears the stored user and opens
 * MainActivity for a result; OnActivityResult then refetches or closes the screen. Any other
 * answer or a parse failure shows a blocking retry dialog. List buttons open hire offers, employee
 * details or a manager screen for the position.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Java.Util;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "ChainEmployeesActivity")]
    public class ChainEmployeesActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        RecyclerView employeesList;
        
        ChainEmployeesListAdapter adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_chain_employees);

            loginHelper = new LoginHelper(this);
            // The bundle is non-null only when the activity is re-created; the JSON written by
            // OnSaveInstanceState is pushed back into LoginHelper before GetUsuario runs, so the
            // restored user is the one read below.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario", null);
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // Without a user there is no chain to query; the return keeps the views from being
            // wired and the fetch from starting after Finish.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            employeesList = FindViewById<RecyclerView>(Resource.Id.employeesList);

            closeBtn.Click += delegate
            {
                // The fade to 80% opacity is started, but Finish follows immediately.
                closeBtn.StartAnimation(new AlphaAnimation(1f, .8f));
                Finish();
            };

            asyncGetRedeCargosFuncionarios(usuario.rede.id_rede);
        }

        /// <summary>
        /// Runs the request inside Task.Run so that blocking on the API task with .Result stays off
        /// the UI thread; every view change is posted back through
        /// Application.SynchronizationContext.
        /// </summary>
        public async void asyncGetRedeCargosFuncionarios(int id_rede)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                string result = api.GetRedeCargosFuncionarios(usuario, loginHelper, id_rede).Result;

                // If the screen is closing when the answer arrives, the result is dropped and
                // nothing is posted to the UI.
                if (!IsFinishing)
                {
                    try
                    {
                        // The anonymous template tells DeserializeAnonymousType the expected
                        // shape: a string "retorno" and a list of CargoRede under "cargos".
                        var anonType = new { retorno = "", cargos = new List<CargoRede>() };
                        var response = JsonConvert.DeserializeAnonymousType(result, anonType);

                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                // The RESULT_RELOGIN request code is how OnActivityResult
                                // recognises the return from the login screen.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);

                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loader.Visibility = ViewStates.Gone;

                                adapter = new ChainEmployeesListAdapter(this, response.cargos);

                                // Each handler indexes response.cargos by the adapter position, so
                                // it relies on the adapter showing the same list in the same
                                // order.
                                adapter.OnHireBtnClick += (int pos) =>
                                {
                                    CargoRede item = response.cargos[pos];

                                    var intent = new Intent(this, typeof(ChainHireEmployeeOffersActivity));
                                    intent.PutExtra("id_cargo", item.id_cargo);
                                    this.StartActivity(intent);
                                };

                                adapter.OnManageEmployeeBtnClick += (int pos) =>
                                {
                                    Funcionario item = response.cargos[pos].funcionario;

                                    Intent intent = new Intent(this, typeof(ChainEmployeeDetailActivity));
                                    // The employee is passed to the detail screen as a JSON string
                                    // extra under "employeeJson".
                                    intent.PutExtra("employeeJson", JsonConvert.SerializeObject(item));
                                    this.StartActivity(intent);
                                };

                                adapter.OnEmployeeFunctionBtnClick += (int pos) =>
                                {
                                    CargoRede cargo = response.cargos[pos];

                                    // Only position ids 1 and 2 have a manager screen; a click for
                                    // any other id does nothing.
                                    if (cargo.id_cargo == 1)
                                    {
                                        Intent intent = new Intent(this, typeof(ChainFinancesPayableManagerActivity));
                                        this.StartActivity(intent);
                                    }
                                    else if (cargo.id_cargo == 2)
                                    {
                                        Intent intent = new Intent(this, typeof(ChainMarketingManagerActivity));
                                        this.StartActivity(intent);
                                    }
                                };

                                employeesList.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                employeesList.SetAdapter(adapter);
                            }, null);
                        }
                        else
                        {
                            // Throwing sends an unknown "retorno" value down the same path as a
                            // parse failure, the warning dialog below.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be dismissed by tapping outside it, so the user must
                        // either retry, which starts a fresh request with the same chain id, or
                        // close the screen.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                asyncGetRedeCargosFuncionarios(id_rede);
                            });
                            alert.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Stores the user as JSON under "savedUsuario", the key OnCreate reads back on
        /// re-creation.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                string usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only the relogin request is handled: an Ok result repeats the fetch with the chain
            // id of the usuario field, and any other result from the login screen closes this
            // activity.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncGetRedeCargosFuncionarios(usuario.rede.id_rede);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }
    }
}
