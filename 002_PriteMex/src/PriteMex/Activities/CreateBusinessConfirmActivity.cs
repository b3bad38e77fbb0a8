/*
 * Shows the final confirmation step for founding a business: the chosen offer, property and
 * default region arrive as JSON intent extras and fill one of two summary cards. When a specific
 * property was picked and the character owns none, the card also adds the property price to the
 * offer cost. Confirming checks the business name, then opens PerformOperationFragment with that
 * total. On its OnConfirm, asyncFundarEmpresa calls GameApi on a background thread and posts each
 * server answer back to the UI thread. The logged-in Usuario is shared by every lifecycle method.
 * It comes from LoginHelper, after any copy saved in the instance-state bundle has been put back
 * there.
 */
using System;
using System.Threading.Tasks;
using System.Text;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views.Animations;
using Android.Views;
using Newtonsoft.Json;
using PriteMex.Helpers;
using PriteMex.Api;
using PriteMex.Models;
using PriteMex.Adapters;
using AndroidX.CardView.Widget;
using Android.Content;
using Android.Content.Res;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using PriteMex.Fragments;
using AndroidX.AppCompat.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Resource = PriteMex.Resource;

namespace PriteMex.Activities
{
    [Activity(Label = "CreateBusinessConfirmActivity")]
    public class CreateBusinessConfirmActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        LoginHelper loginHelper = null;
        /// <summary>
        /// Set once in OnCreate and read by OnStart, the confirm flow, asyncFundarEmpresa and
        /// OnSaveInstanceState; after a successful founding it is updated in place and stored
        /// again.
        /// </summary>
        Usuario usuario = null;
        EditText businessNameEdt = null;
        Button confirmBtn = null;
        ProgressBar loader = null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.create_business_oferta);

            NestedScrollView container = FindViewById<NestedScrollView>(Resource.Id.containerCreateBusinessOferta);
            // The shared modal header is inflated without a parent and appended to the scroll
            // container, so it appears after whatever the layout already holds there.
            View decoration = ((LayoutInflater)GetSystemService(LayoutInflaterService)).Inflate(Resource.Layout.components_header_modal, null);
            container.AddView(decoration);

            loginHelper = new LoginHelper(this);
            // A user serialized by OnSaveInstanceState is pushed back into LoginHelper before
            // GetUsuario is read, so a recreated activity works from the bundle copy.
            if (savedInstanceState != null)
            {
                string savedUsuarioJson = savedInstanceState.GetString("savedUsuario");

                if (savedUsuarioJson != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), true);
                }
            }
            usuario = loginHelper.GetUsuario();

            // Without a user the screen cannot run, so it hands over to MainActivity; the return
            // stops the view lookups and extra parsing below.
            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            ImageView backBtn = FindViewById<ImageView>(Resource.Id.backButton);
            businessNameEdt = FindViewById<EditText>(Resource.Id.businessNameEdt);

            CardView resumoAreaCard = FindViewById<CardView>(Resource.Id.resumoAreaCard);
            CardView resumoCustoCard = FindViewById<CardView>(Resource.Id.resumoCustoCard);

            TextView cardAreaSegmentoTxt = FindViewById<TextView>(Resource.Id.cardAreaSegmentoTxt);
            TextView cardCustoSegmentoTxt = FindViewById<TextView>(Resource.Id.cardCustoSegmentoTxt);
            TextView cardCustoTipoTxt = FindViewById<TextView>(Resource.Id.cardCustoTipoTxt);

            TextView ofertaPrecoMedioTxt = FindViewById<TextView>(Resource.Id.ofertaPrecoMedioTxt);
            TextView ofertaMargemTxt = FindViewById<TextView>(Resource.Id.ofertaMargemTxt);
            TextView infraFixoTxt = FindViewById<TextView>(Resource.Id.infraFixoTxt);
            TextView infraFixoCustoTxt = FindViewById<TextView>(Resource.Id.infraFixoCustoTxt);
            TextView execFixoTxt = FindViewById<TextView>(Resource.Id.execFixoTxt);
            TextView execFixoCustoTxt = FindViewById<TextView>(Resource.Id.execFixoCustoTxt);
            TextView locacaoTxt = FindViewById<TextView>(Resource.Id.locacaoTxt);
            TextView locacaoCustoTxt = FindViewById<TextView>(Resource.Id.locacaoCustoTxt);
            TextView infraEstoqueTxt = FindViewById<TextView>(Resource.Id.infraEstoqueTxt);
            TextView infraEstoqueCustoTxt = FindViewById<TextView>(Resource.Id.infraEstoqueCustoTxt);
            TextView ctsTxt = FindViewById<TextView>(Resource.Id.ctsTxt);
            TextView ctsCustoTxt = FindViewById<TextView>(Resource.Id.ctsCustoTxt);

            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);

            backBtn.Click += delegate
            {
                backBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                Finish();

            };

            // The three objects are built from JSON extras supplied by the opening screen; a
            // missing propriedadesPersonagem extra reads as 0, which takes the path where the
            // property price is added.
            OfertaEmpresa oferta = JsonConvert.DeserializeObject<OfertaEmpresa>(Intent.GetStringExtra("offerJson"));
            AtivoImobiliario imovel = JsonConvert.DeserializeObject<AtivoImobiliario>(Intent.GetStringExtra("buildingOfferJson"));
            Regiao regiaoPadrao = JsonConvert.DeserializeObject<Regiao>(Intent.GetStringExtra("defaultRegion"));
            int propriedadesPersonagem = Intent.GetIntExtra("propriedadesPersonagem", 0);

            // Segment 1 fills the area summary card; every other segment fills the cost card. Both
            // branches apply the same property and price rules to different views, and only one
            // card is left visible.
            if (oferta.id_segmento == 1)
            {
                cardAreaSegmentoTxt.Text = oferta.dramo_atividade;
                infraFixoTxt.Text = imovel.area_util_total.ToString() + " m²";
                infraEstoqueTxt.Text = imovel.area_util_construida.ToString() + " m²";

                // The minimum and maximum product prices and margins are shown as ranges; margins
                // use N2, so 12.5 and 30 show as "12.50% - 30.00%" (separators follow the current
                // culture).
                ofertaPrecoMedioTxt.Text = MaskHelper.ToMoney(oferta.vr_min_produtos, 100, false, "$ ") + " - " + MaskHelper.ToMoney(oferta.vr_max_produtos, 100, false, "$ ");
                ofertaMargemTxt.Text = oferta.margem_min.ToString("N2") + "% - " + oferta.margem_max.ToString("N2") + "%";

                // An id_ativo above 0 means a specific property was selected. Otherwise the fixed
                // cost reads "Included" and the default region's name is shown instead of the
                // property's.
                if (imovel.id_ativo > 0)
                {
                    if (propriedadesPersonagem == 0)
                    {
                        // Mutating oferta.valor matters beyond display: the same object is
                        // captured by the confirm handler, so the fragment receives the increased
                        // amount. Example: valor 50000 and vr_venda 120000 give 170000 shown and
                        // charged; with propriedadesPersonagem non-zero the price stays 50000 and
                        // the line reads "Paid".
                        oferta.valor += (double)imovel.vr_venda;
                    }

                    execFixoTxt.Text = (propriedadesPersonagem == 0 ? MaskHelper.ToMoney((double)imovel.vr_venda, 100000, false, "$ ") : "Paid");
                    locacaoTxt.Text = imovel.dregiao;
                }
                else
                {
                    execFixoTxt.Text = "Included";
                    locacaoTxt.Text = regiaoPadrao.dregiao;
                }

                // A recurring offer (pagamento_recorrente == 1) is shown as a per-round amount
                // with a "/round" suffix; any other value shows a one-off total.
                ctsTxt.Text = (oferta.pagamento_recorrente == 1 ? MaskHelper.ToMoney(oferta.valor, 9999, false, "$ ")+"/round" : MaskHelper.ToMoney(oferta.valor, 999999, false, "$ "));

                resumoAreaCard.Visibility = ViewStates.Visible;
                resumoCustoCard.Visibility = ViewStates.Gone;
            }
            else
            {
                cardCustoSegmentoTxt.Text = oferta.dramo_atividade;
                cardCustoTipoTxt.Text = oferta.descricao_curta;
                infraFixoCustoTxt.Text = imovel.area_util_total.ToString() + " m²";
                infraEstoqueCustoTxt.Text = imovel.area_util_construida.ToString() + " m²";

                if (imovel.id_ativo > 0)
                {
                    if (propriedadesPersonagem == 0)
                    {
                        oferta.valor += (double)imovel.vr_venda;
                    }

                    execFixoCustoTxt.Text = (propriedadesPersonagem == 0 ? MaskHelper.ToMoney((double)imovel.vr_venda, 100000, false, "$ ") : "Paid");
                    locacaoCustoTxt.Text = imovel.dregiao;
                }
                else
                {
                    execFixoCustoTxt.Text = "Included";
                    locacaoCustoTxt.Text = regiaoPadrao.dregiao;
                }

                ctsCustoTxt.Text = (oferta.pagamento_recorrente == 1 ? MaskHelper.ToMoney(oferta.valor, 9999, false, "$ ") + "/round" : MaskHelper.ToMoney(oferta.valor, 999999, false, "$ "));

                resumoAreaCard.Visibility = ViewStates.Gone;
                resumoCustoCard.Visibility = ViewStates.Visible;
            }

            // The length check uses the trimmed name, so "  Abc " counts as 3 and is rejected,
            // while the text sent to the server at the end of this handler is the untrimmed field
            // value.
            confirmBtn.Click += delegate {
                confirmBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));

                if (businessNameEdt.Text.Trim().Length < 4)
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage("Enter a business name with at least 4 characters.");
                    alert.SetPositiveButton("OK", (s, t) => {
                        businessNameEdt.RequestFocus();
                    });
                    alert.Show();
                    return;
                }

                // The fragment is given the total cost and the character's current cash; its
                // OnConfirm handler is attached after Show, which works because confirmation needs
                // a later user tap.
                PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Found business", 1, oferta.valor, usuario.personagem.dinheiro, "Safe Box", "Personal", "Cash");
                fragment.Show(SupportFragmentManager, "performOperation");
                fragment.OnConfirm += delegate {
                    fragment.Dismiss();
                    // Swapping the button for the loader stops a second submit while the request
                    // runs. Only the "nome-fantasia-existe" answer turns the button back on.
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;
                    asyncFundarEmpresa(oferta.id_oferta, imovel.id_ativo, businessNameEdt.Text, regiaoPadrao.id_regiao);
                };
            };
        }

        /// <summary>
        /// Runs each time the screen becomes visible, so the header's round, turns and money
        /// reflect the latest usuario, including values changed after a successful founding.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView dinheiroDisponivelTxt = FindViewById<TextView>(Resource.Id.dinheiroDisponivelTxt);
            TextView rodadaAtualTxt = FindViewById<TextView>(Resource.Id.rodadaAtualTxt);
            TextView rodadaTurnoTxt = FindViewById<TextView>(Resource.Id.rodadaTurnoTxt);

            rodadaAtualTxt.Text = usuario.rodada.ToString();
            rodadaTurnoTxt.Text = usuario.personagem.turnos.ToString();
            dinheiroDisponivelTxt.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, 99999, false, "$ ");
        }

        /// <summary>
        /// async void so click handlers can fire it and forget. The blocking .Result wait happens
        /// inside Task.Run on a pool thread, and every view or dialog change is posted to
        /// Application.SynchronizationContext because UI objects must be touched on the main
        /// thread.
        /// </summary>
        public async void asyncFundarEmpresa(int id_oferta, int id_imovel, string nome_fantasia, int id_regiao_padrao)
        {
            await Task.Run(() => {
                GameApi gameApi = new GameApi();
                string fundarEmpresaJson = gameApi.FundarEmpresa(usuario, loginHelper, id_oferta, id_imovel, nome_fantasia, id_regiao_padrao).Result;

                // If the activity is already closing, the server answer is dropped and no dialog
                // is raised.
                if (!IsFinishing)
                {
                    try
                    {
                        // The anonymous object only gives DeserializeAnonymousType the expected
                        // shape: a status string, the new Empresa, the remaining money and the
                        // remaining turns.
                        var defEntity = new { retorno = "", empresa = new Empresa(), dinheiro = 0f, turnos = 0 };
                        var response = JsonConvert.DeserializeAnonymousType(fundarEmpresaJson, defEntity);

                        // An unauthorized answer wipes the stored user and sends the player to log
                        // in again through MainActivity with the relogin request code.
                        if (response.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "oferta-invalida")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("The selected offer is no longer available.");
                                alert.SetNegativeButton("Cancel", (s, t) => {
                                    SetResult(Result.Canceled);
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "imovel-invalido")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("The selected property is no longer available. Choose another property for your business.");
                                alert.SetNegativeButton("Cancel", (s, t) => {
                                    SetResult(Result.Canceled);
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "dinheiro-insuficiente")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough money.");
                                alert.SetNegativeButton("Cancel", (s, t) => {
                                    SetResult(Result.Canceled);
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough turns.");
                                alert.SetNegativeButton("Cancel", (s, t) => {
                                    SetResult(Result.Canceled);
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "nome-fantasia-existe")
                        {
                            // A duplicate name is the one failure the user can fix in place, so
                            // its dialog restores the confirm button, hides the loader and
                            // refocuses the name field for another attempt.
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("The business name you entered is already being used by another business.");
                                alert.SetNegativeButton("OK", (s, t) => {
                                    confirmBtn.Visibility = ViewStates.Visible;
                                    loader.Visibility = ViewStates.Gone;
                                    businessNameEdt.RequestFocus();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // On success the server's money, turns and new business replace the
                            // local values and are persisted through LoginHelper. The player is
                            // then sent to an initial deposit in FinancesTransferActivity, while
                            // this activity stays open underneath.
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                usuario.personagem.dinheiro = response.dinheiro;
                                usuario.personagem.turnos = response.turnos;
                                usuario.empresa = response.empresa;
                                loginHelper.SetUsuario(usuario, true);
                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                Intent intent = new Intent(this, typeof(FinancesTransferActivity));
                                intent.PutExtra("isDeposit", true);
                                intent.PutExtra("isInitialDeposit", true);

                                StartActivity(intent);
                            }, null); 
                        }
                        else
                        {
                            // An unrecognised status is thrown so it lands in the same catch as a
                            // parse failure and gets the retry dialog.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception e)
                    {
                        // "Try Again" repeats the request with the original arguments while the
                        // loader is still showing; "Cancel" closes the screen without setting a
                        // result.
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try Again", (s, t) => {
                                asyncFundarEmpresa(id_oferta, id_imovel, nome_fantasia, id_regiao_padrao);
                            });
                            alert.SetNegativeButton("Cancel", (s, t) => {
                                Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Stores the current user as JSON under "savedUsuario", the key OnCreate looks for when
        /// the activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                var usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }
    }
}
