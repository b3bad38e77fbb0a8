/*
 * Shows a property for sale, read from the "json" intent extra, and lets the user buy it with the
 * company's cash. OnCreate restores the user, fills the labels and a two-column structures grid,
 * and wires the confirm button to a PerformOperationFragment. That fragment's OnConfirm handler
 * hides the button, shows the loader and starts the purchase. The purchase calls ImobApi on a
 * background thread and posts each server reply back to the UI: relogin, a turns or cash warning,
 * an error dialog with retry, or saving the new turns and balance and finishing with Result.Ok.
 * OnSaveInstanceState serializes the user so a recreated activity can reinstate it before reading
 * it.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "RealestateBuyPropertyActivity", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class RealestateBuyPropertyActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.realestate_buy);

            var scrollView = FindViewById<AndroidX.Core.Widget.NestedScrollView>(Resource.Id.nestedScrollView);

            var inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            var activityContents = inflater.Inflate(Resource.Layout.adv_realestate_buy_sell_rent, null);
            scrollView.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            // AddView runs before the FindViewById calls below, so views in the inflated layout
            // are already in the activity's hierarchy when they are looked up.
            scrollView.AddView(activityContents);

            loginHelper = new LoginHelper(this);
            // The saved user is reinstated before GetUsuario, so a recreated activity reads the
            // copy written in OnSaveInstanceState.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }
            usuario = loginHelper.GetUsuario();
            // With no user, control goes to MainActivity and the return stops OnCreate, because
            // everything after it dereferences usuario.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.regionSelect_toolbarCloseImg);

            var idText = FindViewById<TextView>(Resource.Id.popRealEstate_propertyNameText);
            var regionText = FindViewById<TextView>(Resource.Id.popRealEstate_regionText);
            var areaText = FindViewById<TextView>(Resource.Id.popRealEstate_areaText);
            var areaConstructedText = FindViewById<TextView>(Resource.Id.popRealEstate_areaConstructedText);
            var sellerText = FindViewById<TextView>(Resource.Id.popRealEstate_sellerText);
            var priceText = FindViewById<TextView>(Resource.Id.popRealEstate_priceText);
            var dateText = FindViewById<TextView>(Resource.Id.popRealEstate_dateText);
            var structuresList = FindViewById<RecyclerView>(Resource.Id.popRealEstate_structList);

            confirmBtn = FindViewById<Button>(Resource.Id.popRealEstate_confirmBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.popRealEstate_loader);

            roundText = FindViewById<TextView>(Resource.Id.floatingInfoBar_roundText);
            turnsText = FindViewById<TextView>(Resource.Id.floatingInfoBar_yourTurnsText);
            balanceText = FindViewById<TextView>(Resource.Id.floatingInfoBar_balanceText);
            accTypeText = FindViewById<TextView>(Resource.Id.floatingInfoBar_accTypeText);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            imovel = JsonConvert.DeserializeObject<AtivoImobiliarioLeilao>(Intent.GetStringExtra("json"));

            // The id is zero-padded to five digits, so 42 shows as "Property #00042"; longer ids
            // are kept whole.
            idText.Text = "Property #" + imovel.id_ativo.ToString().PadLeft(5, '0');
            // Every occurrence of "Zone" in the region name is shortened to "Zn".
            regionText.Text = imovel.dregiao.Replace("Zone", "Zn");
            areaText.Text = imovel.area_util_total.ToString() + " m²";
            areaConstructedText.Text = imovel.area_util_construida.ToString() + " m²";
            sellerText.Text = imovel.dvendedor;
            priceText.Text = MaskHelper.ToMoney((double)imovel.vr_venda, 100000, false, "$ ");
            // Value requires dt_venda to hold a date; the format puts the month first and uses a
            // four-digit year.
            dateText.Text = imovel.dt_venda.Value.ToString("MM/dd/yyyy");

            var adapter = new BuildingsStructuresListAdapter(this, imovel.estruturas);
            // The structures grid uses two columns.
            structuresList.SetLayoutManager(new GridLayoutManager(this, 2));
            structuresList.SetAdapter(adapter);

            confirmBtn.Click += delegate
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                // The sale price is passed as the amount and the company's current cash as the
                // balance to draw from.
                var fragment = new PerformOperationFragment(this, usuario, "Buy property", 1, (double)imovel.vr_venda, usuario.empresa.dinheiro, "Business Balance", "Legal Person", "Cash");
                fragment.Show(SupportFragmentManager, "performOperation");
                // Each click builds a new fragment and subscribes a new OnConfirm handler to it.
                fragment.OnConfirm += delegate
                {
                    fragment.Dismiss();

                    // Hiding the button keeps a second purchase from starting while this request
                    // runs; the loader shows progress instead.
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    asyncImobComprarPropriedadePersonagem();
                };
            };
        }

        protected override void OnStart()
        {
            base.OnStart();

            // The bar is refreshed each time the activity becomes visible, so turns or cash
            // changed on another screen show up here.
            UpdateFloatingBar();
        }

        /// <summary>
        /// Reads only the cached usuario and makes no network call.
        /// </summary>
        public void UpdateFloatingBar()
        {
            roundText.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            balanceText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            accTypeText.Text = "Business $";
        }

        /// <summary>
        /// Starts from the confirm dialog, from the error dialog's "Try again" and from
        /// OnActivityResult after a successful relogin.
        /// </summary>
        public async void asyncImobComprarPropriedadePersonagem()
        {
            await Task.Run(() =>
            {
                var gameApi = new GameApi();
                var client = new ImobApi(gameApi);
                // Result blocks, but only on the Task.Run worker thread, not on the UI thread.
                string content = client.ImobComprarPropriedadePersonagem(usuario, loginHelper, usuario.empresa.id_empresa, imovel.id_ativo).Result;

                // If the activity is already finishing, the reply is dropped and no dialog or
                // state change follows.
                if (!IsFinishing)
                {
                    try
                    {
                        // The anonymous object is only a shape for deserialization; fields missing
                        // from the reply keep these defaults ("" , 0, 0.0).
                        var definition = new { retorno = "", turnos = 0, dinheiro = 0.0 };
                        var response = JsonConvert.DeserializeAnonymousType(content, definition);

                        if (response.retorno == "unauthorized")
                        {
                            // This callback runs on a worker thread, so all UI work is posted to
                            // the application's main-thread context.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                // The relogin result comes back through OnActivityResult, which
                                // decides whether to retry.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            // The dialog cannot be dismissed; its only button closes the screen
                            // without buying.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                var builder = new AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("You don't have enough turns.");
                                builder.SetNegativeButton("Cancel", delegate
                                {
                                    Finish();
                                });
                                builder.Show();
                            }, null);
                        }
                        else if (response.retorno == "dinheiro-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                var builder = new AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("You don't have enough cash on hand.");
                                builder.SetNegativeButton("Cancel", delegate
                                {
                                    Finish();
                                });
                                builder.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(e =>
                            {
                                // The server's new turns and balance overwrite the cached user and
                                // are stored through SetUsuario, so later screens see the updated
                                // values.
                                usuario.personagem.turnos = response.turnos;
                                usuario.empresa.dinheiro = response.dinheiro;
                                loginHelper.SetUsuario(usuario, true);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                // Result.Ok tells the launching activity the purchase went
                                // through.
                                SetResult(Result.Ok);
                                Finish();
                            }, null);
                        }
                        else
                        {
                            // An unrecognized status is thrown into the catch below, so it gets
                            // the same retry dialog as a reply that fails to parse.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // "Try again" calls the purchase again with the loader still visible;
                        // "Cancel" closes the screen.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Could not get data. Please check your Internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try again", delegate
                            {
                                asyncImobComprarPropriedadePersonagem();
                            });
                            builder.SetNegativeButton("Cancel", delegate
                            {
                                Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // usuario is null only when OnCreate sent the user to MainActivity, and then nothing
            // is saved.
            if (usuario != null)
            {
                var usuarioSerialized = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioSerialized);
            }
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            // A successful relogin retries the purchase, and any other relogin outcome closes the
            // screen; other request codes are ignored.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncImobComprarPropriedadePersonagem();
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        /// <summary>
        /// These fields are set in OnCreate and shared with the floating bar, the purchase method
        /// and its posted callbacks.
        /// </summary>
        private LoginHelper loginHelper;
        private Usuario usuario;
        private AtivoImobiliarioLeilao imovel;
        private Button confirmBtn;
        private ProgressBar loader;
        private TextView roundText;
        private TextView turnsText;
        private TextView balanceText;
        private TextView accTypeText;
    }
}
