/*
 * Shows one business's modules in a list, a header with round, turns and balance, and buttons that
 * open the related screens. OnCreate restores or loads the logged-in user and leaves for
 * MainActivity when there is none. OnStart fills the header from cached values and starts
 * asyncGetEmpresaModulos, which calls the API on a worker thread and posts every UI change back to
 * the main thread. The first successful response builds the adapter and wires its events; later
 * responses only refresh the items. Each successful response writes the server's round, turns and
 * balance into the shared user and persists it through loginHelper. An "unauthorized" reply sends
 * the user to log in, and OnActivityResult then refetches or closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "ManageBusinessActivity")]
    public class ManageBusinessActivity : Activity
    {
        /// <summary>
        /// Holds and persists the current user; every change to usuario that must survive is
        /// written back through it.
        /// </summary>
        LoginHelper loginHelper;
        /// <summary>
        /// In-memory copy of the logged-in user; server responses and chain selections change it
        /// before it is saved again.
        /// </summary>
        Usuario usuario;
        /// <summary>
        /// Visible from creation until the first successful response, and shown again while a
        /// different chain business is loading.
        /// </summary>
        LinearLayout loaderLayout;
        RecyclerView recyclerView;
        TextView roundText;
        TextView turnsText;
        TextView balanceText;
        /// <summary>
        /// Null until the first successful response; after that it is reused so the event handlers
        /// are attached only once.
        /// </summary>
        ManageBusinessAdapter adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            SetContentView(Resource.Layout.activity_manage_business);

            loginHelper = new LoginHelper(this);

            // Only a recreated activity has saved state; the user serialized in
            // OnSaveInstanceState is pushed into loginHelper so the next read returns it instead
            // of older stored data.
            if(savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");

                if(savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario));
            }


            usuario = loginHelper.GetUsuario();

            // Without a user the screen cannot work, so it hands over to MainActivity. Calling
            // Finish inside OnCreate skips OnStart, which would otherwise dereference the null
            // user; the return also skips the view lookups.
            if(usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            this.loaderLayout = FindViewById<LinearLayout>(Resource.Id.loaderLayout);
            this.recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            this.loaderLayout.Visibility = Android.Views.ViewStates.Visible;
        }

        /// <summary>
        /// Runs each time the screen becomes visible, so data is refetched when the user returns
        /// from any child screen. The header first shows cached values, which the response
        /// overwrites. The fetch is started before the text views are looked up, but its UI work is
        /// posted to the main thread, which runs it only after OnStart returns, so the fields are
        /// set by then.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            asyncGetEmpresaModulos(usuario.empresa.id_empresa);

            this.roundText = FindViewById<TextView>(Resource.Id.roundText);
            this.turnsText = FindViewById<TextView>(Resource.Id.turnsText);
            this.balanceText = FindViewById<TextView>(Resource.Id.balanceText);
            var businessNameText = FindViewById<TextView>(Resource.Id.businessNameText);

            this.roundText.Text = usuario.rodada.ToString();
            this.turnsText.Text = usuario.personagem.turnos.ToString();
            this.balanceText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro);
            businessNameText.Text = "Business $";

        }

        /// <summary>
        /// Callers do not wait for this: OnStart, the chain business click, the retry button and a
        /// successful relogin all start it. Parsing happens on the worker thread and every view
        /// change is posted to the main thread. id_empresa is captured so the retry button repeats
        /// the same request.
        /// </summary>
        public async void asyncGetEmpresaModulos(int id_empresa) 
        {
            await Task.Run(() => {
                GameApi ceogApi = new GameApi();

                // Blocking on Result only holds the worker thread from Task.Run, not the UI
                // thread.
                string response = ceogApi.GetEmpresaModulos(this.usuario, this.loginHelper, id_empresa).Result;

                // If the activity is already finishing, the response is dropped and no UI is
                // touched.
                if(this.IsFinishing == false)
                {
                    try
                    {
                        // The anonymous object only gives DeserializeAnonymousType the shape to
                        // map JSON fields onto; its values are not returned. A missing relatorio
                        // therefore comes back null, which the check further down relies on.
                        var def = new { retorno = "", modulos = new List<ModuloEmpresa>(), dinheiro = 0d, rodada = 0, turnos = 0, relatorio = new RelatorioVenda() };
                        var responseObj = JsonConvert.DeserializeAnonymousType(response, def);
        
                        if(responseObj.retorno == "unauthorized")
                        {
                            // Redireciona para login
                            Application.SynchronizationContext.Post(_ => {
                                // The stored user is cleared before login opens. The result comes
                                // back through OnActivityResult with RESULT_RELOGIN.
                                this.loginHelper.ClearUsuario();
                                this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if(responseObj.retorno == "ok")
                        {
                            // All view and activity calls must run on the main thread, so the
                            // whole success handling is posted there.
                            Application.SynchronizationContext.Post(_ => 
                            {   
                                this.loaderLayout.Visibility = Android.Views.ViewStates.Gone;

                                // This branch is taken on refetches from OnStart or after a chain
                                // business switch; it reuses the existing handlers.
                                if(this.adapter != null)
                                {
                                    this.adapter.UpdateItems(responseObj.modulos);
                                    this.adapter.NotifyDataSetChanged();
                                }
                                else 
                                {
                                    this.adapter = new ManageBusinessAdapter(this, responseObj.modulos);

                                    // The back button inside the list takes the same path as the
                                    // system back key, including the shouldRefresh check.
                                    this.adapter.OnBackBtnClick += () => 
                                    {
                                        OnBackPressed();
                                    };

                                    this.adapter.OnSettingsBtnClick += () => 
                                    {
                                        Intent intent = new Intent(this, typeof(BusinessSettingsActivity));
                                        StartActivity(intent);
                                    };

                                    this.adapter.OnAlertsBtnClick += () => 
                                    {
                                        Intent intent = new Intent(this, typeof(BusinessAlertsActivity));
                                        StartActivity(intent);
                                    };

                                    this.adapter.OnPaymentsBtnClick += () => 
                                    {
                                        Intent intent = new Intent(this, typeof(PaymentsActivity));
                                        StartActivity(intent);
                                    };

                                    this.adapter.OnRealtimeEventsBtnClick +=() =>
                                    {
                                        Intent intent = new Intent(this, typeof(RealtimeEventsActivity));
                                        StartActivity(intent);
                                    };

                                    // Switching to another business in the chain replaces the
                                    // user's business in memory and refetches for its id. The
                                    // switch is persisted only when that fetch succeeds and the
                                    // success branch saves the user.
                                    this.adapter.OnChainBusinessClick += (Empresa empresa) => 
                                    {
                                        this.loaderLayout.Visibility = Android.Views.ViewStates.Visible;
                                        this.usuario.empresa = empresa;
                                        this.asyncGetEmpresaModulos(empresa.id_empresa);
                                    };

                                    // The chosen chain is saved through loginHelper before
                                    // ManageChainActivity starts, so the stored user already
                                    // carries it.
                                    this.adapter.OnManageChainClick += (RedeEmpresa rede) => 
                                    {
                                        this.usuario.rede = rede;
                                        this.loginHelper.SetUsuario(this.usuario);
                                        Intent intent = new Intent(this, typeof(ManageChainActivity));
                                        StartActivity(intent);
                                    };

                                    // The target screen depends on the view type of the clicked
                                    // card; view types not listed here do nothing.
                                    this.adapter.OnCardClick += (int pos) => 
                                    {
                                        var itemViewType = this.adapter.GetItemViewType(pos);

                                        if(itemViewType == ManageBusinessAdapter.SHOWCASE_VIEW)
                                        {
                                            Intent intent = new Intent(this, typeof(ShowcaseAreasListActivity));
                                            StartActivity(intent);
                                        }
                                        else if(itemViewType == ManageBusinessAdapter.STORAGE_VIEW)
                                        {
                                            Intent intent = new Intent(this, typeof(StorageCategoriesListActivity));
                                            StartActivity(intent);
                                        }
                                        else if(itemViewType == ManageBusinessAdapter.EMPLOYEES_VIEW)
                                        {
                                            Intent intent = new Intent(this, typeof(EmployeesActivity));
                                            StartActivity(intent);
                                        }
                                        else if(itemViewType == ManageBusinessAdapter.SERVICES_VIEW)
                                        {
                                            Intent intent = new Intent(this, typeof(ServicesActivity));
                                            StartActivity(intent);
                                        }
                                        else if(itemViewType == ManageBusinessAdapter.STRUCTURE_VIEW)
                                        {
                                            Intent intent = new Intent(this, typeof(StructuresActivity));
                                            StartActivity(intent);
                                        }
                                        else if(itemViewType == ManageBusinessAdapter.FINANCES_VIEW)
                                        {
                                            Intent intent = new Intent(this, typeof(FinancesActivity));
                                            StartActivity(intent);
                                        }
                                        else if(itemViewType == ManageBusinessAdapter.REALESTATE_ASSETS_VIEW)
                                        {
                                            Intent intent = new Intent(this, typeof(RealestateAssetsActivity));
                                            StartActivity(intent);
                                        }
                                        else if(itemViewType == ManageBusinessAdapter.REALESTATE_OFFERS_VIEW)
                                        {
                                            Intent intent = new Intent(this, typeof(RealestateOffersActivity));
                                            StartActivity(intent);
                                        }
                                        else if(itemViewType == ManageBusinessAdapter.BANK_LOANS_VIEW)
                                        {
                                            Intent intent = new Intent(this, typeof(BankLoansActivity));
                                            StartActivity(intent);
                                        }
                                    };

                                    // The layout manager and adapter are attached once, together
                                    // with the handlers above.
                                    this.recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                    this.recyclerView.SetAdapter(this.adapter);
                                }

                                // Server values replace the cached round, turns and balance, are
                                // persisted, and then shown. This happens on every successful
                                // response, not just the first.
                                this.usuario.rodada = responseObj.rodada;
                                this.usuario.personagem.turnos = responseObj.turnos;
                                this.usuario.empresa.dinheiro = responseObj.dinheiro;

                                this.loginHelper.SetUsuario(this.usuario);

                                roundText.Text = this.usuario.rodada.ToString();
                                turnsText.Text = this.usuario.personagem.turnos.ToString();
                                balanceText.Text = MaskHelper.ToMoney(this.usuario.empresa.dinheiro);

                                // Any successful response that includes a report opens the sales
                                // summary on top of the list.
                                if(responseObj.relatorio != null)
                                    this.ShowSalesSummaryDialog(responseObj.relatorio);
                            }, null);
                        }
                        else
                        {
                            // Any reply other than "ok" or "unauthorized" is sent to the same
                            // retry dialog as a parse or deserialization error.
                            throw new Exception("Invalid return: " + responseObj.retorno);
                        }
                    }
                    catch(Exception)
                    {
                        // Erro na chamada da api, usar mensagem padrão para tentar novamente
                         Application.SynchronizationContext.Post(_ => {
                            // The dialog cannot be dismissed by tapping outside it. The user
                            // either retries with the same business id or cancels, which closes
                            // this screen.
                            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this);

                            dialogBuilder.SetTitle("Warning!");
                            dialogBuilder.SetCancelable(false);
                            dialogBuilder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialogBuilder.SetPositiveButton("Try Again", (sender, e) => {
                                this.asyncGetEmpresaModulos(id_empresa);
                            });
                            
                            dialogBuilder.SetNegativeButton("Cancel", delegate {
                                this.Finish();
                            });
                            dialogBuilder.Show();
                        }, null);
                    }
                }

            });
            
        }

        /// <summary>
        /// base.OnBackPressed finishes this activity. With the shouldRefresh extra, only its
        /// presence counts, not its value. ClearTop with SingleTop brings an existing
        /// BusinessListActivity forward, removing the activities above it and handing it the intent
        /// instead of creating a new instance.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();

            if(this.Intent.HasExtra("shouldRefresh"))
            {
                Intent intent = new Intent(this, typeof(BusinessListActivity));
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// The user is stored as JSON so OnCreate can restore it into loginHelper after the
        /// activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if(this.usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        /// <summary>
        /// Only relogin results are handled. Success refetches with the business id of the
        /// in-memory user; any other result code means login was cancelled, so the screen closes.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if(requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                this.asyncGetEmpresaModulos(this.usuario.empresa.id_empresa);
            }
            else if(requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                // Usuario cancelou ação de login
                Finish();
            }
        }

        /// <summary>
        /// Builds the sales summary dialog, fills its values, and fades the sections in one after
        /// another.
        /// </summary>
        private void ShowSalesSummaryDialog(RelatorioVenda relatorio)
        {
            Dialog dialog = new Dialog(this);
            dialog.RequestWindowFeature(1);
            // The transparent window background means only the layout's own drawing is visible
            // around the content.
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
            dialog.SetContentView(Resource.Layout.dialog_sales_summary);
            dialog.SetCancelable(true);
            dialog.Show();

            var mainLinearLayout = dialog.FindViewById<LinearLayout>(Resource.Id.mainLinearLayout);
            var productsLinearLayout = dialog.FindViewById<LinearLayout>(Resource.Id.productsLinearLayout);
            var clientsLinearLayout = dialog.FindViewById<LinearLayout>(Resource.Id.clientsLinearLayout);
            var cashLinearLayout = dialog.FindViewById<LinearLayout>(Resource.Id.cashLinearLayout);
            var installmentLinearLayout = dialog.FindViewById<LinearLayout>(Resource.Id.installmentLinearLayout);
            var totalSalesLinearLayout = dialog.FindViewById<LinearLayout>(Resource.Id.totalSalesLinearLayout);
            var totalVisitorsLinearLayout = dialog.FindViewById<LinearLayout>(Resource.Id.totalVisitorsLinearLayout);
            var profitMarginLinearLayout = dialog.FindViewById<LinearLayout>(Resource.Id.profitMarginLinearLayout);
            var totalProfitLinearLayout = dialog.FindViewById<LinearLayout>(Resource.Id.totalProfitLinearLayout);
            var roundText = dialog.FindViewById<TextView>(Resource.Id.roundText);
            var productsText = dialog.FindViewById<TextView>(Resource.Id.productsText);
            var clientsText = dialog.FindViewById<TextView>(Resource.Id.clientsText);
            var cashText = dialog.FindViewById<TextView>(Resource.Id.cashText);
            var installmentText = dialog.FindViewById<TextView>(Resource.Id.installmentText);
            var totalSalesText = dialog.FindViewById<TextView>(Resource.Id.totalSalesText);
            var totalVisitorsText = dialog.FindViewById<TextView>(Resource.Id.totalVisitorsText);
            var profitMarginText = dialog.FindViewById<TextView>(Resource.Id.profitMarginText);
            var totalProfitText = dialog.FindViewById<TextView>(Resource.Id.totalProfitText);

            var margemLucro = (double)0;
            var lucro = (double)0;

            // Profit and margin stay 0 unless there were sales. Margin is taken over cost, not
            // over sales. For example, sales 150 and cost 100 give a profit of 50 and a margin of
            // 50 / 100 * 100, shown as "50.00%".
            if(relatorio.vr_total_venda > 0)
            {
                lucro = relatorio.vr_total_venda - relatorio.vr_total_custo;
                margemLucro = lucro/relatorio.vr_total_custo * 100;
            }

            // Substring(0, 5) keeps the hours and minutes, so "14:30:00" becomes "14:30". A time
            // string shorter than five characters throws ArgumentOutOfRangeException.
            roundText.Text = $"Round {relatorio.rodada} from {relatorio.horario_inicial.Substring(0, 5)} to {relatorio.horario_final.Substring(0, 5)} hrs";
            productsText.Text = relatorio.qtde_produtos_vendidos.ToString();
            clientsText.Text = relatorio.qtde_compradores.ToString();
            cashText.Text = MaskHelper.ToMoney(relatorio.vr_total_a_vista, 999999);
            installmentText.Text = MaskHelper.ToMoney(relatorio.vr_total_a_prazo, 999999);
            // The total shown here is cash plus installments, while the profit above uses
            // vr_total_venda.
            totalSalesText.Text = MaskHelper.ToMoney(relatorio.vr_total_a_prazo + relatorio.vr_total_a_vista, 999999);
            totalVisitorsText.Text = relatorio.qtde_visitantes.ToString();
            profitMarginText.Text = margemLucro.ToString("N2") + "%";
            totalProfitText.Text = MaskHelper.ToMoney(lucro, 999999);

            // The container fades in over 500 ms while its rows start fully transparent. The rows
            // are revealed one by one below.
            mainLinearLayout.Alpha = 0;
            Android.Animation.ObjectAnimator mainAnimator = Android.Animation.ObjectAnimator.OfFloat(mainLinearLayout, "alpha", 0, 1);
            mainAnimator.SetDuration(500);
            mainAnimator.Start();

            productsLinearLayout.Alpha = 0;
            clientsLinearLayout.Alpha = 0;
            cashLinearLayout.Alpha = 0;
            installmentLinearLayout.Alpha = 0;
            totalSalesLinearLayout.Alpha = 0;
            totalVisitorsLinearLayout.Alpha = 0;
            profitMarginLinearLayout.Alpha = 0;
            totalProfitLinearLayout.Alpha = 0;
            Android.Animation.ObjectAnimator productsAnimator = Android.Animation.ObjectAnimator.OfFloat(productsLinearLayout, "alpha", 0, 1);
            productsAnimator.SetDuration(750);
            Android.Animation.ObjectAnimator clientsAnimator = Android.Animation.ObjectAnimator.OfFloat(clientsLinearLayout, "alpha", 0, 1);
            clientsAnimator.SetDuration(750);
            Android.Animation.ObjectAnimator cashAnimator = Android.Animation.ObjectAnimator.OfFloat(cashLinearLayout, "alpha", 0, 1);
            cashAnimator.SetDuration(750);
            Android.Animation.ObjectAnimator installmentAnimator = Android.Animation.ObjectAnimator.OfFloat(installmentLinearLayout, "alpha", 0, 1);
            installmentAnimator.SetDuration(750);
            Android.Animation.ObjectAnimator totalSalesAnimator = Android.Animation.ObjectAnimator.OfFloat(totalSalesLinearLayout, "alpha", 0, 1);
            totalSalesAnimator.SetDuration(750);
            Android.Animation.ObjectAnimator totalVisitorsAnimator = Android.Animation.ObjectAnimator.OfFloat(totalVisitorsLinearLayout, "alpha", 0, 1);
            totalVisitorsAnimator.SetDuration(750);
            Android.Animation.ObjectAnimator profitMarginAnimator = Android.Animation.ObjectAnimator.OfFloat(profitMarginLinearLayout, "alpha", 0, 1);
            profitMarginAnimator.SetDuration(750);
            Android.Animation.ObjectAnimator totalProfitAnimator = Android.Animation.ObjectAnimator.OfFloat(totalProfitLinearLayout, "alpha", 0, 1);
            totalProfitAnimator.SetDuration(750);

            // The eight row fades play one after another at 750 ms each, so the last row becomes
            // fully visible about 6 seconds after the dialog opens.
            Android.Animation.AnimatorSet animatorSet = new Android.Animation.AnimatorSet();
            animatorSet.PlaySequentially(
                productsAnimator,
                clientsAnimator,
                cashAnimator,
                installmentAnimator,
                totalSalesAnimator,
                totalVisitorsAnimator,
                profitMarginAnimator,
                totalProfitAnimator
            );

            animatorSet.Start();
        }
    }
}
