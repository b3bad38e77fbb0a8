/*
 * Shows a confirmation screen for buying a product offer passed as JSON in the starting intent,
 * lets the player choose a quantity while the total cost updates, and submits the purchase through
 * GameApi on a background task. The current user is restored from saved instance state through
 * LoginHelper, and OnSaveInstanceState writes it back under the same key. Confirming opens a
 * PerformOperationFragment, and its OnConfirm callback calls asyncComprarProduto, which maps each
 * server return code to a dialog, a relogin or a successful finish on the UI thread. After an
 * unauthorized answer, OnActivityResult either repeats the purchase with the stored quantity and
 * showcase area or closes the screen.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Bumptech.Glide;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "PurchaseProductConfirmActivity")]
    public class PurchaseProductConfirmActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// Created in OnCreate before any user lookup; it stores the current user and is cleared or
        /// updated by the purchase results.
        /// </summary>
        private LoginHelper loginHelper;
        /// <summary>
        /// Read by OnStart, the purchase call and OnSaveInstanceState; the success branch writes
        /// the new turns and money into it.
        /// </summary>
        private Usuario usuario;

        private OfertaProduto oferta;
        /// <summary>
        /// Kept as a field so OnActivityResult can repeat exactly the same purchase after a
        /// relogin.
        /// </summary>
        private int quantidade;
        /// <summary>
        /// Stays null unless the intent flags that the purchase adds to a showcase; it is passed to
        /// the API as it is.
        /// </summary>
        private Mostruario showcaseArea;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The shared layout supplies a NestedScrollView, and this screen's own layout is
            // inflated and appended to it, so the FindViewById calls below search both.
            SetContentView(Resource.Layout.activity_main_new);
            var drawer = FindViewById<NestedScrollView>(Resource.Id.activity_main_drawer);
            var content = LayoutInflater.From(this).Inflate(Resource.Layout.activity_purchase_product_confirm, null);

            drawer.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            drawer.AddView(content);

            loginHelper = new LoginHelper(this);

            //carrega o usuario atual pelas saved instances
            if (savedInstanceState != null)
            {
                //recupera o id do usuario armazenado pelo metodo save instance state e recarrega o mesmo
                var savedUsuario = savedInstanceState.GetString("savedUsuario");

                // Restores the JSON written by OnSaveInstanceState and saves it through
                // loginHelper, so GetUsuario below returns the same user after the activity is
                // recreated.
                if (savedUsuario != null)
                {
                    var recoveredUsuario = JsonConvert.DeserializeObject<Usuario>(savedUsuario);
                    loginHelper.SetUsuario(recoveredUsuario, save: true);
                }
            }


            // Read only after the restore above, so a restored user is the one picked up here.
            usuario = loginHelper.GetUsuario();

            //se o usuario for nulo, redireciona para a tela de login (isso nunca deveria acontecer)
            if (usuario == null)
            {
                // Later lines dereference usuario, so setup stops here and the app returns to
                // MainActivity.
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            var productImg = FindViewById<ImageView>(Resource.Id.productImg);
            var productNameTxt = FindViewById<TextView>(Resource.Id.productNameTxt);

            var qualificationTxt = FindViewById<TextView>(Resource.Id.qualificationTxt);
            var rentabilityTxt = FindViewById<TextView>(Resource.Id.rentabilityTxt);
            var dailyRequestTxt = FindViewById<TextView>(Resource.Id.dailyRequestTxt);
            var stockQuantityTxt = FindViewById<TextView>(Resource.Id.stockQuantityTxt);


            var quantityEdt = FindViewById<EditText>(Resource.Id.quantityEdt);
            var totalCostEdt = FindViewById<EditText>(Resource.Id.totalCostEdt);
            var confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            var loader = FindViewById<ProgressBar>(Resource.Id.loader);


            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                Finish();
            };

            //dados da oferta
            string offerJson = Intent.GetStringExtra("offerJson");
            // The offer arrives as a JSON string extra; its id_oferta and valor drive the purchase
            // call and every cost shown.
            oferta = JsonConvert.DeserializeObject<OfertaProduto>(offerJson);


            productNameTxt.Text = oferta.dproduto;

            // N1 gives one decimal place, e.g. a qualidade of 7 shows as 7.0 under a culture that
            // uses a dot.
            qualificationTxt.Text = oferta.qualidade.ToString("N1");
            rentabilityTxt.Text = MaskHelper.ToMoney(oferta.valor, minValueToFormat: 1000, showCents: false);
            dailyRequestTxt.Text = oferta.qtde_estoque.ToString();
            stockQuantityTxt.Text = oferta.qtde_mostruario.ToString();

            // Starting at one unit makes the initial total equal to a single valor.
            quantityEdt.Text = "1";
            totalCostEdt.Text = oferta.valor.ToString("C2");

            // The image is found by appending nome_foto to a fixed base path.
            Glide.With(this).Load("https://uploads.example/products/" + oferta.nome_foto).Into(productImg);




            //atualiza o valor total da compra
            quantityEdt.AfterTextChanged += (e, i) =>
            {
                // Worked example: with valor 12.5 and input " 3 ", the trimmed text parses to 3
                // and the total shows 37.5 as currency with two decimals.
                if (int.TryParse(quantityEdt.Text.Trim(), out int q))
                {
                    totalCostEdt.Text = (oferta.valor * q).ToString("C2");
                }
                else
                {
                    // Empty or non-numeric text shows the literal 0.00 rather than a
                    // currency-formatted value.
                    totalCostEdt.Text = "0.00";
                }
            };

            //confirma operação
            confirmBtn.Click += (e, i) =>
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                //obtem quantidade da compra
                //se a quantidade for invalida, informa o usuario 
                if (!int.TryParse(quantityEdt.Text.Trim(), out quantidade) || quantidade < 1)
                {
                    // TryParse writes into the quantidade field even when it fails, leaving 0.
                    // Inputs such as "0" or "-2" parse but fail the check, so they also land here.
                    var dialog = new AlertDialog.Builder(this);
                    dialog.SetTitle("Warning!");
                    dialog.SetMessage("Enter the number of units you want to buy.");
                    dialog.SetPositiveButton("OK", (s, y) => { quantityEdt.RequestFocus(); });
                    dialog.Show();
                    return;
                }
                //fragmenta o calculo ao inves de abrir uma activity nova, onde ocorreu bastante problema na navegação pelo botao retornar do celular
                var fragment = new PerformOperationFragment(this, usuario, "Buy product", 1, oferta.valor * quantidade, usuario.empresa.dinheiro, "Business Balance", "Legal Person", "Cash");
                // The fragment receives the total cost, oferta.valor * quantidade (e.g. 12.5 * 4 =
                // 50), and the company's current money.
                fragment.Show(SupportFragmentManager, "performOperation");
                // The purchase starts only when the fragment raises OnConfirm; closing it any
                // other way leaves the screen unchanged.
                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();

                    // Swapping the button for the loader stops further taps while the request
                    // runs; nothing later in this activity shows the button again.
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    //verifica se estamos realizando a compra para o mostruario
                    //aqui fica a responsabilidade da inserção do item no mostruario, a classe de produtos só comprou, aqui usamos a mesmo api de compras para associar o produto ao mostruario
                    if (Intent.GetBooleanExtra("isAddingToShowcase", defaultValue: false))
                    {
                        // When the flag is absent, showcaseArea keeps its earlier value, which is
                        // null on a first purchase.
                        showcaseArea = JsonConvert.DeserializeObject<Mostruario>(Intent.GetStringExtra("showcaseAreaJson"));
                    }

                    asyncComprarProduto(usuario.empresa.id_empresa, oferta.id_oferta, quantidade, showcaseArea);
                };
            };


        }

        protected override void OnStart()
        {
            // Runs every time the screen becomes visible, so the InfoBar reflects the in-memory
            // user, including values changed by a purchase.
            base.OnStart();


            //atualiza dados dos cards "InfoBar chip" da tela
            var weekTurnsTxt = FindViewById<TextView>(Resource.Id.weekTurnsTxt);
            var turnsTxt = FindViewById<TextView>(Resource.Id.turnsTxt);
            var moneyTxt = FindViewById<TextView>(Resource.Id.moneyTxt);
            var moneyTypeTxt = FindViewById<TextView>(Resource.Id.moneyTypeTxt);

            weekTurnsTxt.Text = usuario.rodada.ToString();
            turnsTxt.Text = usuario.personagem.turnos.ToString();
            moneyTxt.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, minValueToFormat: 99999, showCents: true);
            moneyTypeTxt.Text = "Business $";
        }


        /// <summary>
        /// Realiza a compra do produto ofertado, opcionalmente associando-o ao mostruario
        /// </summary>
        public async void asyncComprarProduto(int id_empresa, int id_oferta, int quantidade, Mostruario showcaseArea)
        {
            // The network call and parsing run on a thread-pool task. Every UI change is posted
            // back through Application.SynchronizationContext, because Android views must be
            // touched on the main thread.
            await Task.Run(() =>
            {
                //realiza a operação no banco, retorna o resultado da mesma e altera o estado na tela da aplicação
                var api = new GameApi();
                // Blocks only the worker thread until the API returns its raw JSON string.
                string response = api.ComprarProduto(usuario, loginHelper, id_empresa, id_oferta, quantidade, showcaseArea).Result;

                //se a activity tiver sido destruida, a thread ainda pode continuar rodando e abrir uma nova activity no final da operação, 
                //pra evitar isso a gente verifica se a activity ainda esta rodando nesse ponto
                if (!IsFinishing)
                {
                    // Both a parse failure and an unknown return code end in the catch below and
                    // lead to the same retry dialog.
                    try
                    {
                        // The anonymous template sets the field names and types that
                        // DeserializeAnonymousType reads. Fields missing from the response keep
                        // these defaults, e.g. qtde_disponivel stays 0.
                        var definition = new { retorno = "", turnos = 0, dinheiro = 0f, qtde_disponivel = 0, produtoLista = new Produto() };
                        var parsedResponse = JsonConvert.DeserializeAnonymousType(response, definition);

                        if (parsedResponse.retorno == "unauthorized")
                        {
                            // Clears the stored user and opens MainActivity for a RESULT_RELOGIN
                            // result; OnActivityResult then decides whether to retry.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (parsedResponse.retorno == "oferta-invalida")
                        {
                            // Each failure dialog cannot be dismissed by tapping outside it, and
                            // its only button finishes the activity.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                var dialog = new AlertDialog.Builder(this);
                                dialog.SetTitle("Warning!");
                                dialog.SetCancelable(false);
                                dialog.SetMessage("The selected offer is no longer available.");
                                dialog.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                                dialog.Show();

                            }, null);
                        }
                        else if (parsedResponse.retorno == "dinheiro-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                var dialog = new AlertDialog.Builder(this);
                                dialog.SetTitle("Warning!");
                                dialog.SetCancelable(false);
                                dialog.SetMessage("You don't have enough money.");
                                dialog.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                                dialog.Show();

                            }, null);
                        }
                        else if (parsedResponse.retorno == "turno-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                var dialog = new AlertDialog.Builder(this);
                                dialog.SetTitle("Warning!");
                                dialog.SetCancelable(false);
                                dialog.SetMessage("You don't have enough turns.");
                                dialog.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                                dialog.Show();

                            }, null);
                        }
                        else if (parsedResponse.retorno == "qtde-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                var dialog = new AlertDialog.Builder(this);
                                dialog.SetTitle("Warning!");
                                dialog.SetCancelable(false);
                                // qtde_disponivel comes from the response, e.g. 3 produces "...to
                                // stock 3 products at the moment."
                                dialog.SetMessage("You don't have enough stocking capacity. Your ability is to stock " + parsedResponse.qtde_disponivel + " products at the moment.");
                                dialog.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                                dialog.Show();

                            }, null);
                        }
                        else if (parsedResponse.retorno == "ok")
                        {
                            // Only the turns and money from the response are applied to the user;
                            // produtoLista is parsed but not used here.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                //atualiza os dados do usuario atual com as informações do retorno
                                usuario.personagem.turnos = parsedResponse.turnos;
                                usuario.empresa.dinheiro = parsedResponse.dinheiro;
                                // Persisting the user lets other screens that read through
                                // loginHelper see the new balance and turns.
                                loginHelper.SetUsuario(usuario, true);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                //retorna pra activity tem estoque que esse item esta em oferta
                                SetResult(Result.Ok);
                                // SetResult is called before Finish so the calling activity
                                // receives Result.Ok.
                                Finish();

                            }, null);
                        }
                        else
                        {
                            // An unrecognised code is thrown on purpose so the catch handles it
                            // like a failed request.
                            throw new Exception("Invalid return: " + parsedResponse.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var dialog = new AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try Again", (sender, e) =>
                            {
                                // Try Again starts a fresh background run with the same arguments,
                                // and Cancel closes the screen.
                                asyncComprarProduto(id_empresa, id_oferta, quantidade, showcaseArea);
                            });
                            dialog.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                            dialog.Show();

                        }, null);
                    }
                }
            });
        }


        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Saved under "savedUsuario", the key that OnCreate reads when the activity is
            // recreated.
            if (usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // After a successful relogin, the purchase is repeated with the fields set before the
            // first attempt. A failed relogin closes the screen, and other request codes are
            // ignored.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncComprarProduto(usuario.empresa.id_empresa, oferta.id_oferta, quantidade, showcaseArea);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }
    }
}
