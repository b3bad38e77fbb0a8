/*
 * Loads a company's buyer-function settings from the game API on a worker thread, then fills a
 * strategy spinner, a minimum-cash field and a per-buyer item list on the UI thread. The logged-in
 * user comes from LoginHelper and is restored from the saved bundle when the activity is
 * recreated; with no user the screen hands off to MainActivity. Confirming checks the cash value,
 * asks for confirmation through PerformOperationFragment, and sends the chosen strategy, the cash
 * value and the adapter's current items through the update method. OnActivityResult ties the login
 * retries and the per-buyer item editor back into this flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using RaltaTor.Helpers;
using AndroidX.AppCompat.App;

namespace PriteMex.Activities
{
    [Activity(Label = "EmployeesBuyerFunctionActivity")]
    public class EmployeesBuyerFunctionActivity : AppCompatActivity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;
        /// <summary>
        /// Created only after a successful load; the update method and the item-editor result both
        /// read their buyer list from it.
        /// </summary>
        private BuyerFunctionItemsListAdapter adapter;

        private ProgressBar loader;
        private LinearLayout divContent;
        private Spinner buyStrategySpinner;
        private TextView buyStrategyDescriptionText;
        private EditText minimumCashEdt;
        private TextView emptyListText;
        private ListView employeesList;
        private Button confirmBtn;

        /// <summary>
        /// Lets the first ItemSelected callback, the one that comes from filling the spinner and
        /// setting its selection, only show the description. Later callbacks come from the user, so
        /// they also enable confirm and show or hide the buyer list.
        /// </summary>
        private bool isLoaded = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_employees_buyer_function);

            loginHelper = new LoginHelper(this);
            // The bundle is filled in OnSaveInstanceState under the same "savedUsuario" key, so a
            // recreated activity gets its user back before GetUsuario is read below.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");

                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            usuario = loginHelper.GetUsuario();
            // Without a user nothing can be loaded, so the login screen is opened and the return
            // stops the view lookups and the fetch.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            divContent = FindViewById<LinearLayout>(Resource.Id.divContent);
            buyStrategySpinner = FindViewById<Spinner>(Resource.Id.buyStrategySpinner);
            buyStrategyDescriptionText = FindViewById<TextView>(Resource.Id.buyStrategyDescriptionText);
            minimumCashEdt = FindViewById<EditText>(Resource.Id.minimumCashEdt);
            emptyListText = FindViewById<TextView>(Resource.Id.emptyListText);
            employeesList = FindViewById<ListView>(Resource.Id.employeesList);
            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                Finish();
            };

            // async void, so OnCreate returns at once while the fetch runs; the screen's contents
            // are filled in later by posted callbacks.
            asyncGetEmpresaFuncaoComprador(usuario.empresa.id_empresa);
        }

        public async void asyncGetEmpresaFuncaoComprador(int id_empresa)
        {
            // The blocking .Result calls run on a thread-pool thread, so the UI thread never waits
            // on the network.
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string result = gameApi.GetEmpresaFuncaoComprador(usuario, loginHelper, id_empresa).Result;

                // If the activity is already closing, the response is dropped and no dialogs or
                // views are touched.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType: its property names must match the
                        // JSON keys, and its values only fix the types.
                        var definition = new
                        {
                            retorno = "",
                            vr_caixa_minimo = 0.0,
                            id_estrategia = 0,
                            estrategias = new List<EstrategiaCompra>(),
                            compradores_itens = new List<FuncaoCompradorItens>()
                        };
                        var response = JsonConvert.DeserializeAnonymousType(result, definition);

                        // On an expired session the user is cleared and login opens with
                        // RESULT_RELOGIN; OnActivityResult reruns this load when login returns Ok.
                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(e =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // View changes must happen on the UI thread, so all of them are posted
                            // to the application's synchronization context.
                            Application.SynchronizationContext.Post(e =>
                            {
                                // Position of the server's current strategy in the list. For ids
                                // [4, 7, 9] and id_estrategia 7 this is 1; an id missing from the
                                // list gives -1.
                                int selected = response.estrategias.FindIndex(x => x.id_estrategia == response.id_estrategia);

                                // The titles come from response.estrategias in the same order, so
                                // a spinner position indexes that list directly.
                                buyStrategySpinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, response.estrategias.Select(x => x.titulo).ToArray());
                                buyStrategySpinner.SetSelection(selected);
                                buyStrategySpinner.ItemSelected += delegate (object s, AdapterView.ItemSelectedEventArgs e)
                                {
                                    // e.Position is the spinner index, which matches the index in
                                    // response.estrategias.
                                    EstrategiaCompra estrategia = response.estrategias[e.Position];
                                    buyStrategyDescriptionText.Text = estrategia.descricao;

                                    if (isLoaded)
                                    {
                                        confirmBtn.Enabled = true;

                                        if (response.compradores_itens.Count == 0)
                                        {
                                            // With no buyers, a custom strategy (personalizado ==
                                            // 1) shows the empty-list text instead of the list.
                                            emptyListText.Visibility = estrategia.personalizado == 1 ? ViewStates.Visible : ViewStates.Gone;
                                        }
                                        else
                                        {
                                            DipConverter dip = new DipConverter(this);
                                            // The list gets a fixed height so every row shows at
                                            // once. For 3 buyers this is 3 × 95 = 285dp, which is
                                            // then converted to pixels.
                                            int height = 95 * response.compradores_itens.Count; // cada item ocupa 95dp de tela -> 85 (container do item) + 10 (margem inferior)

                                            ViewGroup.LayoutParams param = employeesList.LayoutParameters;
                                            param.Height = dip.GetPxFromDp(height);
                                            employeesList.LayoutParameters = param;
                                            employeesList.RequestLayout();

                                            // Only a custom strategy shows the per-buyer list; any
                                            // other strategy hides it.
                                            employeesList.Visibility = estrategia.personalizado == 1 ? ViewStates.Visible : ViewStates.Gone;

                                        }                                        
                                    }

                                    isLoaded = true;
                                };

                                // Valor de caixa minimo
                                minimumCashEdt.Text = response.vr_caixa_minimo.ToString();
                                // Any edit of the cash field enables confirm; the value itself is
                                // checked only on click.
                                minimumCashEdt.AfterTextChanged += delegate (object s, Android.Text.AfterTextChangedEventArgs e)
                                {
                                    confirmBtn.Enabled = true;
                                };

                                // Compradores
                                adapter = new BuyerFunctionItemsListAdapter(this, response.compradores_itens);
                                // Opens the item editor for the clicked buyer with that buyer's
                                // data as JSON. Request code 3 brings the edited items back
                                // through OnActivityResult.
                                adapter.OnRowClicked += delegate (int pos)
                                {
                                    FuncaoCompradorItens item = response.compradores_itens[pos];

                                    Intent i = new Intent(this, typeof(EmployeesBuyerFunctionSelItemsActivity));
                                    i.PutExtra("json", JsonConvert.SerializeObject(item));
                                    StartActivityForResult(i, 3);
                                };
                                employeesList.Adapter = adapter;

                                // Confirm
                                confirmBtn.Click += delegate (object e, EventArgs i)
                                {
                                    confirmBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));

                                    // validando caixa mínimo
                                    int vr_caixa_minimo;
                                    // Only whole numbers pass. Empty text or a value with a
                                    // fraction, such as "12.5", shows the warning and puts focus
                                    // back on the field.
                                    if (!int.TryParse(minimumCashEdt.Text, out vr_caixa_minimo))
                                    {
                                        AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                        builder.SetTitle("Warning!");
                                        builder.SetCancelable(false);
                                        builder.SetMessage("Enter a minimum cash amount. Enter zero for no minimum value.");

                                        builder.SetNegativeButton("OK", delegate (object sender, Android.Content.DialogClickEventArgs y) {
                                            minimumCashEdt.RequestFocus();
                                        });

                                        builder.Show();
                                    }
                                    else
                                    {
                                        // The change is sent only after the fragment raises
                                        // OnConfirm; closing it without confirming leaves the
                                        // screen as it is.
                                        PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Change buy strategy", 1);
                                        fragment.Show(this.SupportFragmentManager, "performOperation");
                                        fragment.OnConfirm += delegate () {
                                            fragment.Dismiss();

                                            // The loader stays up and the content stays hidden
                                            // until the update's result finishes or fails.
                                            loader.Visibility = ViewStates.Visible;
                                            divContent.Visibility = ViewStates.Gone;

                                            // The strategy is read from the spinner when the user
                                            // confirms, so the latest selection is the one saved.
                                            int id_estrategia = response.estrategias[buyStrategySpinner.SelectedItemPosition].id_estrategia;
                                            asyncAtuEmpresaFuncaoComprador(usuario.empresa.id_empresa, id_estrategia, vr_caixa_minimo);
                                        };
                                    }
                                };

                                // Exibe estado de sucesso
                                loader.Visibility = ViewStates.Gone;
                                divContent.Visibility = ViewStates.Visible;

                                // Sets the starting visibility the same way the selection handler
                                // does for later picks; selected >= 0 guards against indexing with
                                // -1.
                                if (selected >= 0 && response.estrategias[selected].personalizado == 1)
                                {
                                    if (response.compradores_itens.Count == 0)
                                    {
                                        emptyListText.Visibility = ViewStates.Visible;
                                    }
                                    else
                                    {
                                        DipConverter dip = new DipConverter(this);
                                        int height = 95 * response.compradores_itens.Count;

                                        ViewGroup.LayoutParams param = employeesList.LayoutParameters;
                                        param.Height = dip.GetPxFromDp(height);
                                        employeesList.LayoutParameters = param;
                                        employeesList.RequestLayout();

                                        employeesList.Visibility = ViewStates.Visible;
                                    }
                                }
                            }, null);
                        }
                        else
                            throw new Exception("Invalid return: " + response.retorno);
                    }
                    catch (Exception ex)
                    {
                        // Reached when the JSON fails to parse or retorno is neither
                        // "unauthorized" nor "ok". "Try Again" reruns the whole load; "Cancel"
                        // closes the screen.
                        Application.SynchronizationContext.Post(e =>
                        {
                            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try Again", delegate (Object sender, Android.Content.DialogClickEventArgs y) {
                                asyncGetEmpresaFuncaoComprador(id_empresa);
                            });
                            builder.SetNegativeButton("Cancel", delegate (Object sender, Android.Content.DialogClickEventArgs y) {
                                Finish();
                            });

                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Sends the strategy, the minimum cash and the adapter's item lists. It is called only
        /// from the confirm flow, after the load has created the adapter.
        /// </summary>
        public async void asyncAtuEmpresaFuncaoComprador(int id_empresa, int id_estrategia, int vr_caixa_minimo)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                // The adapter's items include any edits merged in from the item editor under
                // request code 3.
                string result = gameApi.AtuEmpresaFuncaoComprador(usuario, loginHelper, id_empresa, id_estrategia, vr_caixa_minimo, adapter.GetItems()).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        var definition = new
                        {
                            retorno = "",
                            turnos = 0
                        };
                        var response = JsonConvert.DeserializeAnonymousType(result, definition);

                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(e =>
                            {
                                loginHelper.ClearUsuario();
                                // Request code 2 marks a relogin during saving; on Ok,
                                // OnActivityResult clicks confirm again, which repeats the cash
                                // check and the confirmation.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), 2);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(e =>
                            {
                                // The server returns the character's updated turn count. It is
                                // stored on the user and saved through LoginHelper before the
                                // screen closes.
                                usuario.personagem.turnos = response.turnos;
                                loginHelper.SetUsuario(usuario, true);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                Finish();
                            }, null);
                        }
                        else
                            throw new Exception("Invalid return: " + response.retorno);
                    }
                    catch (Exception ex)
                    {
                        // "Try Again" resends the same strategy and cash values; the item lists
                        // are read from the adapter again when it runs.
                        Application.SynchronizationContext.Post(e =>
                        {
                            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try Again", delegate (Object sender, Android.Content.DialogClickEventArgs y) {
                                asyncAtuEmpresaFuncaoComprador(id_empresa, id_estrategia, vr_caixa_minimo);
                            });
                            builder.SetNegativeButton("Cancel", delegate (Object sender, Android.Content.DialogClickEventArgs y) {

                                Finish();
                            });

                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// The three request-code checks are separate ifs, so each result is matched against all of
        /// them in turn.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            // A successful relogin after an unauthorized load reloads the data; any other result
            // for this code closes the screen.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncGetEmpresaFuncaoComprador(usuario.empresa.id_empresa);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                // Entrou em login, não foi logado e pressionou o botão de voltar
                Finish();
            }

            if (requestCode == 2 && resultCode == Result.Ok)
            {
                // Replays the confirm click, so the save goes through the cash check and the
                // confirmation fragment again.
                confirmBtn.PerformClick();
            }
            else if (requestCode == 2)
            {
                // Entrou em login, não foi logado e pressionou o botão de voltar
                Finish();
            }

            if (requestCode == 3 && resultCode == Result.Ok)
            {
                List<FuncaoCompradorItens> itens = adapter.GetItems();
                // The editor returns one buyer's entry as JSON under "json"; only its itens list
                // is copied in.
                FuncaoCompradorItens updated = JsonConvert.DeserializeObject<FuncaoCompradorItens>(data.GetStringExtra("json"));
                // The matching entry is found by comprador.id_funcionario, and its itens list is
                // replaced with the edited one.
                itens.Find(x => x.comprador.id_funcionario == updated.comprador.id_funcionario).itens = updated.itens;

                adapter.UpdateItems(itens);
                adapter.NotifyDataSetChanged();
                // Edited items count as a change, so the user can save them.
                confirmBtn.Enabled = true;
            }
        }

        /// <summary>
        /// Stores the user as JSON so OnCreate can restore it from the bundle when the activity is
        /// recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Save logged in User
            if (usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
