/*
 * Main game hub. It shows the character's name, round, turns and money in a bar, lists their
 * chains and businesses, and opens the other screens from its buttons. OnCreate sends the player
 * to MainActivity without a session, or to ChooseCharacterActivity without a character, then wires
 * the buttons. OnStart redraws the bar from the cached user and starts two independent fetches:
 * UpdateUserData refreshes the character and may offer retirement, and
 * asyncGetPersonagemRedesEmpresas fills the list. Both request on a worker thread, then parse and
 * update views on the main thread. Failures show a retry dialog, and unauthorized restarts the
 * task at MainActivity.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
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
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "HomeActivity")]
    public class HomeActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;
        AdRewardHelper adRewardHelper;
        /// <summary>
        /// Set once the retirement fragment is shown, so repeated UpdateUserData runs (every
        /// OnStart and after rewards) do not stack it. It only resets with a new activity instance.
        /// </summary>
        bool retirementShown;

        ProgressBar loader;
        RecyclerView recyclerView;
        TextView nameText, roundText, turnsText, balanceText;

        List<RedeEmpresa> redes;
        BusinessListAdapter adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_home);

            loginHelper = new LoginHelper(this);

            // The user JSON written by OnSaveInstanceState is restored into LoginHelper, so
            // GetUsuario below returns it.
            if (savedInstanceState != null && savedInstanceState.GetString("savedUsuario") != null)
            {
                loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedInstanceState.GetString("savedUsuario")), true);
            }

            usuario = loginHelper.GetUsuario();
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            // Sem personagem (conta nova ou personagem aposentado): escolher ou criar um
            if (usuario.personagem == null)
            {
                // ChooseCharacterActivity gets the showChooseCharacterBtns extra. Finish removes
                // this hub so it is not left behind a character-less user.
                Intent intent = new Intent(this, typeof(ChooseCharacterActivity));
                intent.PutExtra("showChooseCharacterBtns", true);
                StartActivity(intent);
                Finish();
                return;
            }

            // Created only after both guards, so it is built with a user who has a character.
            adRewardHelper = new AdRewardHelper(this, loginHelper);

            loader = FindViewById<ProgressBar>(Resource.Id.home_loader);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.home_list);
            nameText = FindViewById<TextView>(Resource.Id.home_name_text);
            roundText = FindViewById<TextView>(Resource.Id.home_round_text);
            turnsText = FindViewById<TextView>(Resource.Id.home_turns_text);
            balanceText = FindViewById<TextView>(Resource.Id.home_balance_text);

            // Each of these buttons just opens its activity on top of the hub; see OpenOnClick.
            OpenOnClick(FindViewById<ImageView>(Resource.Id.home_menu_btn), typeof(MenuActivity));
            OpenOnClick(FindViewById<ImageView>(Resource.Id.home_store_btn), typeof(StoreActivity));
            OpenOnClick(FindViewById<ImageView>(Resource.Id.home_news_btn), typeof(NewsActivity));
            OpenOnClick(FindViewById<ImageView>(Resource.Id.home_email_btn), typeof(EmailListActivity));
            OpenOnClick(FindViewById<ImageView>(Resource.Id.home_alerts_btn), typeof(CharacterAlertsActivity));
            OpenOnClick(FindViewById<Button>(Resource.Id.home_business_types_btn), typeof(BusinessTypesActivity));
            OpenOnClick(FindViewById<Button>(Resource.Id.home_vip_pix_btn), typeof(BecomeVipPixActivity));

            Button chainPaymentsBtn = FindViewById<Button>(Resource.Id.home_chain_payments_btn);
            chainPaymentsBtn.Click += (e, i) =>
            {
                chainPaymentsBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));

                // redes stays null until the list fetch succeeds, so an early tap gets the toast.
                // Otherwise the first entry with id_rede above 0 is used. For example, entries
                // with ids 0, 0, 7 pick the one with 7.
                RedeEmpresa rede = redes?.Find(x => x.id_rede > 0);
                if (rede == null)
                {
                    Toast.MakeText(this, "You don't have a chain yet.", ToastLength.Short).Show();
                    return;
                }

                usuario.rede = rede;
                // The selected chain is written to LoginHelper before the payments screen opens.
                loginHelper.SetUsuario(usuario, true);
                StartActivity(new Intent(this, typeof(ChainFinancesPaymentsViewerActivity)));
            };

            ImageView turnsAddBtn = FindViewById<ImageView>(Resource.Id.home_turns_add_btn);
            turnsAddBtn.Click += (e, i) =>
            {
                turnsAddBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                adRewardHelper.ShowNoTurnsLeftDialog();
            };

            ImageView cashAddBtn = FindViewById<ImageView>(Resource.Id.home_cash_add_btn);
            cashAddBtn.Click += (e, i) =>
            {
                cashAddBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                adRewardHelper.ShowGetCashDialog();
            };
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Returns early when the activity is finishing, before the bar or the fetches touch
            // views or usuario.
            if (IsFinishing)
                return;

            // The bar first shows the cached user. UpdateUserData redraws it once the server
            // answers.
            UpdateFloatingBar();

            UpdateUserData();
            asyncGetPersonagemRedesEmpresas();
        }

        void OpenOnClick(View btn, Type activity)
        {
            // Each button fades briefly and opens its activity on top. The hub stays in the back
            // stack, and its OnStart refreshes everything on return.
            btn.Click += (e, i) =>
            {
                btn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                StartActivity(new Intent(this, activity));
            };
        }

        void UpdateFloatingBar()
        {
            nameText.Text = usuario.personagem.nome + " " + usuario.personagem.sobrenome;
            roundText.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            balanceText.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, 99999, false, "$ ");
        }

        void OnUnauthorized()
        {
            loginHelper.ClearUsuario();
            Intent intent = new Intent(this, typeof(MainActivity));
            // ClearTask together with NewTask replaces the whole task, so MainActivity becomes its
            // only activity and back cannot return here.
            intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
        }

        // Relê o personagem (turnos, dinheiro, rodada); chamado também pelo AdRewardHelper após uma recompensa
        public async void UpdateUserData()
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                // Blocks on the task's Result on the pool thread. Only after that is the reply
                // handed to the main thread.
                string response = api.GetDadosPersonagem(usuario, loginHelper).Result;

                if (!IsFinishing)
                {
                    // Unlike the list screens, parsing happens inside the posted callback. Both
                    // JSON errors and the thrown "Invalid return" are caught on the main thread,
                    // where the dialog is built.
                    Application.SynchronizationContext.Post(_ =>
                    {
                        try
                        {
                            var definition = new { retorno = "", rodada = 0, acesso_antecipado = 0, personagem = new Personagem() };
                            var parsedResponse = JsonConvert.DeserializeAnonymousType(response, definition);

                            if (parsedResponse.retorno == "unauthorized")
                            {
                                OnUnauthorized();
                            }
                            else if (parsedResponse.retorno == "ok")
                            {
                                // Only these three fields are copied onto the cached user.
                                // Everything else on it, such as empresa and rede, is kept, and
                                // the result is saved back to LoginHelper.
                                usuario.rodada = parsedResponse.rodada;
                                usuario.acesso_antecipado = parsedResponse.acesso_antecipado;
                                usuario.personagem = parsedResponse.personagem;
                                loginHelper.SetUsuario(usuario, true);

                                UpdateFloatingBar();

                                // Oferta de aposentadoria pendente (0 = recusada)
                                if (usuario.personagem.aposentadoria != null && usuario.personagem.aposentadoria.aceite != 0 && !retirementShown)
                                {
                                    retirementShown = true;
                                    new CharacterRetirementFragment(this, loginHelper).Show(SupportFragmentManager, "characterRetirement");
                                }
                            }
                            else
                            {
                                throw new Exception("Invalid return: " + parsedResponse.retorno);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The message is logged before the retry dialog, which is not
                            // cancelable.
                            Android.Util.Log.WriteLine(Android.Util.LogPriority.Error, "error", ex.Message);
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                UpdateUserData();
                            });
                            // Cancel only dismisses the dialog. The bar keeps its cached values
                            // until the next OnStart.
                            alert.SetNegativeButton("Cancel", (sender, e) =>
                            {
                            });
                            alert.Show();
                        }
                    }, null);
                }
            });
        }

        public async void asyncGetPersonagemRedesEmpresas()
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                // Passes 1 where ChainsListActivity passes 0 to the same call.
                string response = api.GetPersonagemRedesEmpresas(usuario, loginHelper, 1).Result;

                if (!IsFinishing)
                {
                    Application.SynchronizationContext.Post(_ =>
                    {
                        try
                        {
                            var definition = new { retorno = "", redes = new List<RedeEmpresa>() };
                            var parsedResponse = JsonConvert.DeserializeAnonymousType(response, definition);

                            if (parsedResponse.retorno == "unauthorized")
                            {
                                OnUnauthorized();
                            }
                            else if (parsedResponse.retorno == "ok")
                            {
                                // The loader is hidden only on success. After a failure it keeps
                                // spinning until a retry works.
                                loader.Visibility = ViewStates.Gone;

                                redes = parsedResponse.redes;

                                if (adapter == null)
                                {
                                    // Handlers are attached once, to the first adapter. Later
                                    // loads reuse it through UpdateItems.
                                    adapter = new BusinessListAdapter(this, redes);
                                    adapter.OnBackBtnClick += () => Finish();
                                    adapter.OnAddBtnClick += () => StartActivity(new Intent(this, typeof(CreateBusinessActivity)));
                                    adapter.OnCardClick += (int position) =>
                                    {
                                        // Positions run one ahead of redes, so position 1 is
                                        // redes[0]. The business opened is the chain's entry at
                                        // empresa_ativa_idx; an index of 2, for example, picks its
                                        // third business.
                                        RedeEmpresa redeSel = redes[position - 1];
                                        usuario.empresa = redeSel.empresas[redeSel.empresa_ativa_idx];
                                        // The chosen business is saved in LoginHelper before
                                        // ManageBusinessActivity starts.
                                        loginHelper.SetUsuario(usuario);

                                        StartActivity(new Intent(this, typeof(ManageBusinessActivity)));
                                    };

                                    recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                    recyclerView.SetAdapter(adapter);
                                }
                                else
                                {
                                    adapter.UpdateItems(redes);
                                    adapter.NotifyDataSetChanged();
                                }
                            }
                            else
                            {
                                throw new Exception("Invalid return: " + parsedResponse.retorno);
                            }
                        }
                        catch (Exception ex)
                        {
                            Android.Util.Log.WriteLine(Android.Util.LogPriority.Error, "error", ex.Message);
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                asyncGetPersonagemRedesEmpresas();
                            });
                            // Cancel leaves the list as it was and the loader still showing.
                            alert.SetNegativeButton("Cancel", (sender, e) =>
                            {
                            });
                            alert.Show();
                        }
                    }, null);
                }
            });
        }

        // Chamado pelo CharacterRetirementFragment quando o personagem se aposenta
        public void MyRestart()
        {
            // A new HomeActivity on a cleared task runs OnCreate again. It rereads the user from
            // LoginHelper, and the session and character guards apply afresh.
            Intent intent = new Intent(this, typeof(HomeActivity));
            intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Only a loaded user is written. OnCreate checks the key for null before restoring.
            if (usuario != null)
            {
                var serialized = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", serialized);
            }
        }
    }
}
