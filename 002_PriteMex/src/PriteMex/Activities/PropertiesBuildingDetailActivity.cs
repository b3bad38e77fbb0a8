/*
 * Shows one property, received as JSON in the "buildingJson" intent extra, and lets the player
 * create or remove a sale offer for it. OnCreate loads the user through LoginHelper, falling back
 * to the saved bundle copy, and fills the static details. It also wires buttons that open a
 * PerformOperationFragment confirmation. On confirm, the matching async method calls GameApi on a
 * thread-pool thread, parses the reply and posts every view change back to the UI thread. The
 * fields usuario and imovel are the shared state: a successful reply updates turns and replaces
 * imovel, then UpdateOffer and UpdateFloatingBar redraw the screen from them.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using System;
using System.Threading.Tasks;
using Android.OS;
using Newtonsoft.Json;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using Android.Views;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    /// <summary>
    /// AdjustPan makes the soft keyboard pan the window instead of resizing it.
    /// </summary>
    [Activity(Label = "PropertiesBuildingDetailActivity", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class PropertiesBuildingDetailActivity : AppCompatActivity
    {
        /// <summary>
        /// Holds the logged-in user; it is read once in OnCreate and written back after each
        /// successful operation so other screens see the new turn count.
        /// </summary>
        private LoginHelper loginHelper;
        /// <summary>
        /// User shown in the floating bar; its personagem.turnos is overwritten by each successful
        /// server reply.
        /// </summary>
        private Usuario usuario;
        /// <summary>
        /// Property being shown, first taken from the intent extra and later replaced by the
        /// server's copy after a successful operation, so UpdateOffer always renders the latest
        /// offer state.
        /// </summary>
        private AtivoImobiliario imovel;

        // Elementos
        private AndroidX.CardView.Widget.CardView offerCard;
        /// <summary>
        /// Form for a new offer, visible only when the property has no offer and no company
        /// allocation.
        /// </summary>
        private LinearLayout setOfferDiv;

        /// <summary>
        /// Shown instead of any offer controls when the property is allocated to a company.
        /// </summary>
        private TextView cannotSellText;
        private TextView sellPriceText;
        private TextView sellDateText;
        /// <summary>
        /// Starts with the property's base value.
        /// </summary>
        private TextView previewText;

        private Button confirmBtn;
        /// <summary>
        /// Made visible when a request starts and hidden again only in the "ok" branch of either
        /// async method.
        /// </summary>
        private ProgressBar loader;

        /// <summary>
        /// The four fields below belong to the floating bar and are filled by UpdateFloatingBar.
        /// </summary>
        private TextView roundText;
        private TextView turnsText;
        private TextView balanceText;
        private TextView accTypeText;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // activity_page is a shell holding a NestedScrollView, and the detail layout is
            // inflated separately and placed inside it.
            SetContentView(Resource.Layout.activity_page);

            var scrollView = FindViewById<AndroidX.Core.Widget.NestedScrollView>(Resource.Id.scrollView);
            // Inflated with no parent, then attached by AddView below.
            View view = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.activity_properties_building_detail, null);

            scrollView.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            // The detail view must be in the activity's hierarchy before the FindViewById calls
            // that follow, or they would not find its views.
            scrollView.AddView(view);

            this.loginHelper = new LoginHelper(this);

            // After the process is recreated, the user is restored from the bundle into
            // LoginHelper first, so the GetUsuario call below returns it.
            if (savedInstanceState != null)
            {
                var savedUsuarioJson = savedInstanceState.GetString("savedUsuario");

                if (savedUsuarioJson != null)
                {
                    this.loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), true);
                }
            }

            this.usuario = this.loginHelper.GetUsuario();

            // Without a user the screen cannot work, so it goes back to MainActivity; the return
            // stops the view binding and the uses of usuario further down.
            if (this.usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            var closeBtn = this.FindViewById<ImageView>(Resource.Id.closeBtn);
            var selectedIdText = this.FindViewById<TextView>(Resource.Id.selectedId);
            var areaUtilTotalText = this.FindViewById<TextView>(Resource.Id.areaUtilTotalText);
            var areaUtilTextText = this.FindViewById<TextView>(Resource.Id.areaUtilTextText);
            var areaUtilConstructedText = this.FindViewById<TextView>(Resource.Id.areaUtilConstructedText);
            var baseValueText = this.FindViewById<TextView>(Resource.Id.baseValueText);

            var removeOfferBtn = this.FindViewById<Button>(Resource.Id.removeOfferBtn);

            var structuresList = this.FindViewById<RecyclerView>(Resource.Id.structuresList);

            this.cannotSellText = this.FindViewById<TextView>(Resource.Id.cannotSellText);
            this.sellPriceText = this.FindViewById<TextView>(Resource.Id.sellPriceText);
            this.sellDateText = this.FindViewById<TextView>(Resource.Id.sellDateText);
            this.previewText = this.FindViewById<TextView>(Resource.Id.previewText);
            this.offerCard = this.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.offerCard);
            this.setOfferDiv = this.FindViewById<LinearLayout>(Resource.Id.setOfferDiv);
            this.confirmBtn = this.FindViewById<Button>(Resource.Id.confirmBtn);
            this.loader = this.FindViewById<ProgressBar>(Resource.Id.loader);

            this.roundText = this.FindViewById<TextView>(Resource.Id.roundText);
            this.turnsText = this.FindViewById<TextView>(Resource.Id.turnsText);
            this.balanceText = this.FindViewById<TextView>(Resource.Id.balanceText);
            this.accTypeText = this.FindViewById<TextView>(Resource.Id.accTypeText);

            // The close button fades slightly as press feedback and then finishes the activity at
            // once.
            closeBtn.Click += (object e, EventArgs i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                this.Finish();
            };

            // Callers must put the property as JSON in the "buildingJson" extra; every detail
            // below is read from it.
            this.imovel = JsonConvert.DeserializeObject<AtivoImobiliario>(this.Intent.GetStringExtra("buildingJson"));

            // Pads the id to five digits, e.g. id 42 gives "Property #00042"; ids with more digits
            // are left unchanged.
            selectedIdText.Text = "Property #" + this.imovel.id_ativo.ToString().PadLeft(5, '0');
            // Shortens the region text, e.g. "North Zone" becomes "North Zn".
            areaUtilTotalText.Text = this.imovel.dregiao.Replace("Zone", "Zn");
            areaUtilTextText.Text = this.imovel.area_util_total.ToString() + " m²";
            areaUtilConstructedText.Text = this.imovel.area_util_construida.ToString() + " m²";
            baseValueText.Text = MaskHelper.ToMoney(this.imovel.vr_base, 100000.0);
            
            this.previewText.Text = MaskHelper.ToMoney(this.imovel.vr_base, 100000.0);

            var buildingsListAdapter = new BuildingsStructuresListAdapter(this, this.imovel.estruturas);
            // Lays the property's structures out in a two-column grid.
            structuresList.SetLayoutManager(new GridLayoutManager(this, 2));
            structuresList.SetAdapter(buildingsListAdapter);

            // Removing an offer first asks for confirmation in PerformOperationFragment; the
            // request is sent only from its OnConfirm handler.
            removeOfferBtn.Click += (object e, EventArgs i) =>
            {
                removeOfferBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                var fragment = new PerformOperationFragment(this, this.usuario, "Remove property offer", 1, 0.0);
                fragment.Show(this.SupportFragmentManager, "performOperation");
                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();

                    // Hides the offer card and shows the loader while the removal request runs;
                    // UpdateOffer picks the panel again after success.
                    this.offerCard.Visibility = ViewStates.Gone;
                    this.loader.Visibility = ViewStates.Visible;

                    asyncRemoverImobOfertaVenda();
                };
            };

            // Creating an offer follows the same confirmation flow as removal, but calls
            // asyncSetImobOfertaVenda.
            this.confirmBtn.Click += (object e, EventArgs i) =>
            {
                this.confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                var fragment = new PerformOperationFragment(this, this.usuario, "Create property offer", 1, 0.0);
                fragment.Show(this.SupportFragmentManager, "performOperation");
                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();

                    // Hides the confirm button and shows the loader while the request runs.
                    this.confirmBtn.Visibility = ViewStates.Gone;
                    this.loader.Visibility = ViewStates.Visible;

                    asyncSetImobOfertaVenda();
                };
            };

            // Chooses the first panel from the property as received in the intent.
            this.UpdateOffer();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Redraws the floating bar each time the activity becomes visible, including after
            // returning from another screen, since usuario may have changed.
            this.UpdateFloatingBar();
        }

        /// <summary>
        /// Reads only this.usuario, so it shows whatever turn count the last successful reply
        /// stored there.
        /// </summary>
        public void UpdateFloatingBar()
        {
            // atualiza a barra flutuante
            this.roundText.Text = this.usuario.rodada.ToString();
            this.turnsText.Text = this.usuario.personagem.turnos.ToString();
            this.balanceText.Text = MaskHelper.ToMoney(this.usuario.personagem.dinheiro, 99999.0);
            this.accTypeText.Text = "Personal $";
        }

        /// <summary>
        /// Exactly one of three states is shown, checked in priority order. First, a company
        /// allocation shows only cannotSellText. Otherwise an existing offer shows only the offer
        /// card. Otherwise the new-offer form and confirm button are shown.
        /// </summary>
        public void UpdateOffer()
        {
            // bloqueia a possibilidade de venda se o imovel estiver em alocação de uma empresa
            if (this.imovel.dempresa != null)
            {
                this.cannotSellText.Visibility = ViewStates.Visible;
                this.offerCard.Visibility = ViewStates.Gone;
                this.setOfferDiv.Visibility = ViewStates.Gone;
                this.confirmBtn.Visibility = ViewStates.Gone;

                return;
            }

            // caso tenha oferta de venda, exibe o card de oferta
            if (this.imovel.vr_venda != null)
            {
                this.cannotSellText.Visibility = ViewStates.Gone;
                this.offerCard.Visibility = ViewStates.Visible;
                this.setOfferDiv.Visibility = ViewStates.Gone;
                this.confirmBtn.Visibility = ViewStates.Gone;

                // preenche o card de oferta
                sellPriceText.Text = MaskHelper.ToMoney((double)this.imovel.vr_venda.Value, 100000.0);
                // Expects dt_venda to be set whenever vr_venda is; the date is shown as
                // month/day/year with two-digit month and day.
                sellDateText.Text = this.imovel.dt_venda.Value.ToString("MM/dd/yyyy");

                return;
            }

            // exibe o form de nova oferta de venda
            this.cannotSellText.Visibility = ViewStates.Gone;
            this.offerCard.Visibility = ViewStates.Gone;
            this.setOfferDiv.Visibility = ViewStates.Visible;
            this.confirmBtn.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// async void, so callers cannot await it. The blocking .Result wait runs inside Task.Run,
        /// off the UI thread, and every view change is posted back through
        /// Application.SynchronizationContext.
        /// </summary>
        public async void asyncSetImobOfertaVenda()
        {
            await Task.Run(() =>
            {
                var gameApi = new GameApi();

                var responseJson = gameApi.SetOfertaVendaPropriedadePersonagem(
                    this.usuario,
                    this.loginHelper,
                    this.imovel.id_ativo
                ).Result;

                // Skips all handling when the activity is already finishing, e.g. the user closed
                // it while the request was in flight.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // The anonymous object only gives the expected reply shape (retorno,
                        // turnos, ativo) to DeserializeAnonymousType; its values are not used.
                        var responseObject = new
                        {
                            retorno = "",
                            turnos = 0,
                            ativo = new AtivoImobiliario()
                        };

                        var response = JsonConvert.DeserializeAnonymousType(responseJson, responseObject);

                        // Four outcomes: "unauthorized", "turno-insuficiente", "ok", and any other
                        // value, which throws into the catch below and shows the connection
                        // dialog.
                        switch (response.retorno)
                        {
                            case "unauthorized":
                                // Clears the stored user and opens MainActivity for a new login;
                                // OnActivityResult decides what happens after it returns.
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    this.loginHelper.ClearUsuario();

                                    this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                                }, null);
                                break;
                            // Non-cancelable dialog whose only button closes the activity; the
                            // loader stays visible until then.
                            case "turno-insuficiente":
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    var builder = new AlertDialog.Builder(this);
                                    builder.SetTitle("Warning!");
                                    builder.SetCancelable(false);
                                    builder.SetMessage("You don't have enough turns.");
                                    builder.SetNegativeButton("Cancel", (sender, s) =>
                                    {
                                        this.Finish();
                                    });
                                    builder.Show();
                                }, null);
                                break;
                            case "ok":
                                // Turns and imovel are updated before UpdateOffer and
                                // UpdateFloatingBar run, because both redraw from these fields;
                                // SetUsuario keeps LoginHelper's copy in step.
                                Application.SynchronizationContext.Post(arg =>
                                {
                                    // atualiza usuario
                                    this.usuario.personagem.turnos = response.turnos;

                                    // atualiza o imovel
                                    this.imovel = response.ativo;

                                    // atualiza usuario no helper
                                    this.loginHelper.SetUsuario(this.usuario);

                                    Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                    this.loader.Visibility = ViewStates.Gone;

                                    // atualiza oferta
                                    this.UpdateOffer();

                                    // floating bar
                                    this.UpdateFloatingBar();
                                }, null);
                                break;
                            default:
                                // Caught by the catch below, so an unknown reply is treated the
                                // same as a reply that could not be parsed.
                                throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // "Try again" sends a brand-new request by calling this method again;
                        // "Cancel" closes the activity.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Could not get data. Please check your Internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try again", (sender, s) =>
                            {
                                this.asyncSetImobOfertaVenda();
                            });
                            builder.SetNegativeButton("Cancel", (sender, x) =>
                            {
                                this.Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Same flow as asyncSetImobOfertaVenda but calls the removal endpoint; after "ok",
        /// UpdateOffer picks the panel from whatever property the server returned.
        /// </summary>
        public async void asyncRemoverImobOfertaVenda()
        {
            await Task.Run(() =>
            {
                var gameApi = new GameApi();

                var responseJson = gameApi.RemoverOfertaVendaPropriedadePersonagem(
                    this.usuario,
                    this.loginHelper,
                    this.imovel.id_ativo
                ).Result;

                // Leaves the response unhandled when the activity is already finishing.
                if (!this.IsFinishing)
                {
                    try
                    {
                        var responseObject = new
                        {
                            retorno = "",
                            turnos = 0,
                            ativo = new AtivoImobiliario()
                        };

                        var response = JsonConvert.DeserializeAnonymousType(responseJson, responseObject);

                        // Same four outcomes as in asyncSetImobOfertaVenda.
                        switch (response.retorno)
                        {
                            case "unauthorized":
                                // Clears the user and starts the login screen with RESULT_RELOGIN.
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    this.loginHelper.ClearUsuario();

                                    this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                                }, null);
                                break;
                            case "turno-insuficiente":
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    var builder = new AlertDialog.Builder(this);
                                    builder.SetTitle("Warning!");
                                    builder.SetCancelable(false);
                                    builder.SetMessage("You don't have enough turnss.");
                                    builder.SetNegativeButton("Cancel", (sender, s) =>
                                    {
                                        this.Finish();
                                    });
                                    builder.Show();
                                }, null);
                                break;
                            case "ok":
                                // Stores the new turn count and the server's property, then
                                // redraws both the offer panel and the floating bar.
                                Application.SynchronizationContext.Post(arg =>
                                {
                                    // atualiza usuario
                                    this.usuario.personagem.turnos = response.turnos;

                                    // atualiza o imovel
                                    this.imovel = response.ativo;

                                    // atualiza usuario no helper
                                    this.loginHelper.SetUsuario(this.usuario);

                                    Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                    this.loader.Visibility = ViewStates.Gone;

                                    // atualiza oferta
                                    this.UpdateOffer();

                                    // floating bar
                                    this.UpdateFloatingBar();
                                }, null);
                                break;
                            default:
                                // Goes to the catch below, which offers a retry of the removal.
                                throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // The retry button calls this removal method again; cancel finishes the
                        // activity.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Could not get data. Please check your Internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try again", (sender, s) =>
                            {
                                this.asyncRemoverImobOfertaVenda();
                            });
                            builder.SetNegativeButton("Cancel", (sender, x) =>
                            {
                                this.Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Only the user is saved; on recreation OnCreate reads imovel again from the
        /// "buildingJson" extra.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (this.usuario != null)
            {
                // Serialize Usuario to JSON
                var usuarioJson = JsonConvert.SerializeObject(this.usuario);

                // Save Usuario JSON in Bundle
                outState.PutString("savedUsuario", usuarioJson);
            }
        }

        /// <summary>
        /// Handles only the relogin request code. A successful login re-runs
        /// asyncSetImobOfertaVenda, and any other result for that code closes the activity.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                this.asyncSetImobOfertaVenda();
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                this.Finish();
            }
        }
    }
}
