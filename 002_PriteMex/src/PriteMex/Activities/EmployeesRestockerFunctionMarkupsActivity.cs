/*
 * Loads a company's product types and their restocker margin settings from the server, lists them,
 * lets the user edit each type's items in another screen, and sends the whole edited list back.
 * OnCreate restores or reads the logged-in user, opens MainActivity and finishes if there is none,
 * and otherwise starts the fetch. Each server call blocks on a worker thread, and all UI work is
 * posted back through the application's synchronization context. Edited types return through
 * OnActivityResult, which updates the shared tipos_produtos list in place. The confirm button,
 * after a confirmation fragment, sends that list and finishes on success.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using PriteMex.Adapters;
using RaltaTor.Helpers;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views.Animations;
using Android.Graphics;
using Android.Text;
using static Android.Views.ViewGroup;
using Java.Net;
using Android.Media;
using System.Threading;
using AndroidX.Fragment.App;
using System.Threading.Tasks;
using System.Text;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
	[Activity(Label = "EmployeesRestockerFunctionMarkupsActivity")]
	public class EmployeesRestockerFunctionMarkupsActivity : AppCompatActivity
	{
        /// <summary>
        /// Holds the stored user. OnCreate pushes a restored user into it before reading, and the
        /// update call writes the new turn count back through it.
        /// </summary>
        private LoginHelper loginHelper;
        private Usuario usuario;

        private ScrollView scrollView;
        private ProgressBar loader;
        private LinearLayout divContent;

        private ListView categoriesList;
        private Button confirmBtn;

        /// <summary>
        /// Null until the first successful load. OnActivityResult changes it in place, and the
        /// update call sends it as it stands at that moment.
        /// </summary>
        private List<TipoProduto> tipos_produtos;
        /// <summary>
        /// Becomes true once an edited product type comes back. While it is true, leaving the
        /// screen asks whether to save or discard the changes.
        /// </summary>
        private bool isPending = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_employees_restocker_function_markups);

            // GetUsuário
            loginHelper = new LoginHelper(this);

            // SavedInstance
            if (savedInstanceState != null)
            {
                // The JSON is written by OnSaveInstanceState under the same key. Setting it on
                // loginHelper first makes the GetUsuario call below return the restored user.
                String savedUsuarioJson = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJson != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), true);
                }
            }

            usuario = loginHelper.GetUsuario();
            // Não logado
            if (usuario == null)
            {
                // Without a user, returning right after Finish skips the view lookups and the
                // fetch, which both read usuario.
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);

            scrollView = FindViewById<ScrollView>(Resource.Id.scroll);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            divContent = FindViewById<LinearLayout>(Resource.Id.divContent);

            categoriesList = FindViewById<ListView>(Resource.Id.categoriesList);
            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);

            // Routed through OnBackPressed so that pending edits trigger the save-or-discard
            // prompt instead of being dropped silently.
            closeBtn.Click += delegate {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                OnBackPressed();
            };

            asyncGetEmpresaFuncaoRepositorMargens(usuario.empresa.id_empresa);
        }

        /// <summary>
        /// The method is async void, so callers cannot await it. The blocking .Result call runs
        /// inside Task.Run, which keeps it off the UI thread. When the activity is already
        /// finishing, the response is ignored and nothing is posted.
        /// </summary>
        public async void asyncGetEmpresaFuncaoRepositorMargens(int id_empresa)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string json = gameApi.GetEmpresaFuncaoRepositorMargens(this.usuario, loginHelper, id_empresa).Result;
                if (!IsFinishing)
                {
                    try
                    {
                        // Serves only as a shape template for DeserializeAnonymousType. Its
                        // default values are never used.
                        var jsonTypeReference = new
                        {
                            retorno = "",
                            tipos_produtos = new List<TipoProduto>()
                        };
                        var response = JsonConvert.DeserializeAnonymousType(json, jsonTypeReference);
                        // An "unauthorized" reply clears the stored user and opens MainActivity
                        // with request code 1, the same code used for item edits.
                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(e =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), 1);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(e => {

                                DipConverter dipConverter = new DipConverter(this);
                                // The ListView sits inside a ScrollView, so its height is fixed at
                                // 85 dp per row to show every row without inner scrolling. For
                                // example, 4 types give 340 dp, which DipConverter turns into
                                // pixels.
                                int heightInDp = 85 * response.tipos_produtos.Count;
                                ViewGroup.LayoutParams layoutParams = categoriesList.LayoutParameters;
                                layoutParams.Height = dipConverter.GetPxFromDp(heightInDp);
                                categoriesList.LayoutParameters = layoutParams;
                                categoriesList.RequestLayout();

                                // Kept in a field so that OnActivityResult and the update call
                                // work on the same list objects the adapter shows.
                                tipos_produtos = response.tipos_produtos;

                                RestockerFunctionCategoriesListAdapter adapter = new RestockerFunctionCategoriesListAdapter(this, response.tipos_produtos);
                                // The clicked type is passed as a JSON extra "json" with request
                                // code 1. The edited copy comes back in OnActivityResult.
                                adapter.OnRowClicked += (pos) => {
                                    TipoProduto tipo_produto = response.tipos_produtos[pos];

                                    Intent intent = new Intent(this, typeof(EmployeesRestockerFunctionMarkupItemsActivity));
                                    intent.PutExtra("json", JsonConvert.SerializeObject(tipo_produto));
                                    StartActivityForResult(intent, 1);
                                };
                                categoriesList.Adapter = adapter;

                                // This handler is attached only after a successful load, so the
                                // button does nothing before the data arrives.
                                confirmBtn.Click += delegate {
                                    confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                                    // Confirming dismisses the fragment, scrolls to the top, swaps
                                    // the content for the loader and then sends the update.
                                    PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Change replenishment strategy", 1, 0);
                                    fragment.Show(SupportFragmentManager, "performOperation");
                                    fragment.OnConfirm += () => {
                                        fragment.Dismiss();

                                        scrollView.ScrollY = 0;
                                        loader.Visibility = ViewStates.Visible;
                                        divContent.Visibility = ViewStates.Gone;

                                        asyncAtuEmpresaFuncaoRepositorMargens(usuario.empresa.id_empresa);
                                    };
                                };

                                // The loader is swapped for the content only after the list is
                                // bound and the handlers are wired.
                                loader.Visibility = ViewStates.Gone;
                                divContent.Visibility = ViewStates.Visible;

                            }, null);
                        }
                        else
                        {
                            // Any other reply is thrown so that it reaches the same catch block
                            // and retry dialog as a parse failure.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be cancelled, so the user must choose. "Try again"
                        // reruns the fetch for the same company, and "Cancel" closes the screen.
                        Application.SynchronizationContext.Post(e => {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", delegate (object sender, DialogClickEventArgs e) {
                                this.asyncGetEmpresaFuncaoRepositorMargens(id_empresa);
                            });
                            alert.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs e) {
                                Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Sends the full tipos_produtos list, including every edit made since loading. The reply
        /// carries a turn count instead of data for the list.
        /// </summary>
        public async void asyncAtuEmpresaFuncaoRepositorMargens(int id_empresa)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string json = gameApi.AtuEmpresaFuncaoRepositorMargens(this.usuario, loginHelper, id_empresa, tipos_produtos).Result;
                if (!IsFinishing)
                {
                    try
                    {
                        var jsonTypeReference = new
                        {
                            retorno = "",
                            turnos = 0,
                        };
                        var response = JsonConvert.DeserializeAnonymousType(json, jsonTypeReference);
                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(e =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), 1);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(e => {

                                // The turn count returned by the server replaces the one on the
                                // character. The user is then saved again so that the stored copy
                                // carries the new value.
                                usuario.personagem.turnos = response.turnos;
                                loginHelper.SetUsuario(usuario, true);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                // Finish bypasses OnBackPressed, so no unsaved-changes prompt
                                // appears after a successful save.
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
                        // "Try again" resends the current list for the same company. "Cancel"
                        // closes the screen and drops the edits.
                        Application.SynchronizationContext.Post(e => {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", delegate (object sender, DialogClickEventArgs e) {
                                this.asyncAtuEmpresaFuncaoRepositorMargens(id_empresa);
                            });
                            alert.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs e) {
                                Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Stores the user as JSON under "savedUsuario", the key OnCreate reads back when the
        /// activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                String usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }

        public override void OnBackPressed()
        {
            // With pending edits, "Save" simulates a confirm click, which opens the confirmation
            // fragment and then sends the update. "Discard" finishes without sending anything.
            if (isPending)
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle("Warning!");
                alert.SetCancelable(false);
                alert.SetMessage("You have unsaved changes. Do you want to save or discard changes?");
                alert.SetPositiveButton("Save", (sender, e) =>
                {
                    confirmBtn.PerformClick();
                });
                alert.SetNegativeButton("Discard", (sender, e) =>
                {
                    Finish();
                });
                alert.Show();
            }
            else
            {
                Finish();
            }
        }

        /// <summary>
        /// Handles only request code 1 with an OK result. The edited type arrives as JSON in the
        /// "json" extra.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == 1 && resultCode == Result.Ok)
            {
                // Atualiza o Activity
                TipoProduto tipo_produto_editado = JsonConvert.DeserializeObject<TipoProduto>(data.GetStringExtra("json"));
                // The entry is matched by id_tipo_produto, and only its produtos list is replaced.
                // The rest of the type object stays as the server sent it.
                tipos_produtos.Where(x => x.id_tipo_produto == tipo_produto_editado.id_tipo_produto).FirstOrDefault().produtos = tipo_produto_editado.produtos;

                // Enables sending and marks the screen as having unsaved changes for the
                // back-navigation prompt.
                confirmBtn.Enabled = true;
                isPending = true;
            }
        }

    }
}
