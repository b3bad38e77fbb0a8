/*
 * Loads a property's structures from the game API and lets the player raise or lower each
 * structure's level. It keeps a running restructuring cost and a count of levels left to
 * distribute. OnCreate restores the user, sends the player to MainActivity if there is none, reads
 * the property from the "json" extra and starts the fetch. The fetch runs on a background task and
 * posts all view work back to the UI thread. Adapter buttons edit the shared estruturas list
 * through UpgradeStructure and DowngradeStructure, and confirming validates, checks money and
 * returns the edited list to the calling activity.
 */
using Android.OS;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;
using PriteMex.Api;
using PriteMex.Models;
using PriteMex.Helpers;
using System.Threading.Tasks;
using System.Threading;
using Object = Java.Lang.Object;
using Android.Views.Animations;
using Android.App;
using Android.Animation;
using Android.Net;
using PriteMex.Fragments;
using PriteMex.Adapters;
using AndroidX.RecyclerView.Widget;

namespace PriteMex.Activities
{
    [Activity(Label = "RestructureBuildingActivity")]
    public class RestructureBuildingActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;
        ProgressBar loader;
        RecyclerView structuresList;
        RestructureBuildingListAdapter adapter;
        List<Estrutura> estruturas;
        AtivoImobiliario imovel;
        /// <summary>
        /// Levels left to hand out; starts at zero, each upgrade lowers it and each downgrade
        /// raises it, and confirming is refused while it is above zero.
        /// </summary>
        int niveis_disponiveis;
        /// <summary>
        /// Extra cost of the level changes, kept in step by UpgradeStructure and DowngradeStructure
        /// and added to vr_base when paying.
        /// </summary>
        double vr_reestruturacao;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_restructure_building);

            loginHelper = new LoginHelper(this);

            // A recreated activity gets the user back from the JSON that OnSaveInstanceState wrote
            // under "savedUsuario".
            if (savedInstanceState != null)
            {
                string savedUser = savedInstanceState.GetString("savedUsuario");
                if (savedUser != null)
                {
                    Usuario savedUsuario = JsonConvert.DeserializeObject<Usuario>(savedUser);
                    loginHelper.SetUsuario(savedUsuario, true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // Without a user nothing below can run, so the player is sent to MainActivity and the
            // return stops OnCreate before usuario is dereferenced.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            string imovelStr = Intent.GetStringExtra("json");
            imovel = JsonConvert.DeserializeObject<AtivoImobiliario>(imovelStr);

            var closeBtn = FindViewById<ImageView>(Resource.Id.restrucutureBuilding_imgBack);
            loader = FindViewById<ProgressBar>(Resource.Id.restrucutureBuilding_progressBarLoader);
            structuresList = FindViewById<RecyclerView>(Resource.Id.restructureBuilding_structuresList);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                OnBackPressed();
            };

            // The structure list appears only once this fetch succeeds; until then the loader
            // stays visible.
            asyncGetReestruturacaoImovel(imovel.id_ativo);
        }

        public async void asyncGetReestruturacaoImovel(int id_imovel)
        {
            await Task.Run(() =>
            {
                var api = new GameApi();
                // Blocking on Result here ties up only the worker thread from Task.Run, not the UI
                // thread.
                string str = api.GetReestruturacaoImovel(usuario, loginHelper, id_imovel, usuario.empresa.id_empresa).Result;

                // If the activity is already closing, the response is dropped and no dialogs or
                // views are touched.
                if (!IsFinishing)
                {
                    try
                    {
                        // Shape passed to DeserializeAnonymousType; fields missing from the JSON
                        // keep these defaults, so vr_base falls back to 0.0.
                        var responseStub = new { retorno = "", estruturas = new List<Estrutura>(), vr_base = 0.0 };
                        var response = JsonConvert.DeserializeAnonymousType(str, responseStub);

                        if (response.retorno == "unauthorized")
                        {
                            // The user is cleared and a relogin is started; OnActivityResult
                            // fetches again when that activity returns Ok.
                            Application.SynchronizationContext.Post(e =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // Views may only be changed on the UI thread, so the result is posted
                            // there.
                            Application.SynchronizationContext.Post(e =>
                            {
                                loader.Visibility = ViewStates.Gone;
                                structuresList.Visibility = ViewStates.Visible;
                                // Save user
                                loginHelper.SetUsuario(usuario, true);

                                estruturas = response.estruturas;
                                adapter = new RestructureBuildingListAdapter(this, estruturas, response.vr_base);


                                // pos indexes the estruturas field, which is the same list just
                                // handed to the adapter.
                                adapter.OnUpgradeBtnClick += (int pos) =>
                                {
                                    var item = estruturas[pos];
                                    UpgradeStructure(item);
                                };

                                adapter.OnDowngradeBtnClick += (int pos) =>
                                {
                                    var item = estruturas[pos];
                                    DowngradeStructure(item);
                                };

                                // Checks run in order: adapter errors, then undistributed levels,
                                // then an unchanged personal property; only when all pass does
                                // payment start.
                                adapter.OnConfirmBtnClick += () =>
                                {
                                    if (adapter.HasErrors)
                                    {
                                        var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

                                        dialog.SetTitle("Warning!");
                                        dialog.SetMessage("The selected building is no longer available. Choose another property for your company. Check and try again.");
                                        dialog.SetNegativeButton("Cancel", delegate { });
                                        dialog.Show();
                                    }
                                    else if (niveis_disponiveis > 0)
                                    {
                                        var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

                                        dialog.SetTitle("Warning!");
                                        dialog.SetMessage("You still have levels available to distribute.");
                                        dialog.SetNegativeButton("Cancel", delegate { });
                                        dialog.Show();
                                    }
                                    else if (Intent.GetBooleanExtra("isPropriedadePersonagem", false) && vr_reestruturacao == 0)
                                    {
                                        var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

                                        dialog.SetTitle("Warning!");
                                        dialog.SetMessage("You haven't made any changes to the structure of the property.");
                                        dialog.SetNegativeButton("Cancel", delegate { });
                                        dialog.Show();
                                    }
                                    else
                                    {
                                        double vrImovel = response.vr_base;
                                        ReestruturarImovel(vrImovel);
                                    }
                                    
                                };

                                structuresList.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                structuresList.SetAdapter(adapter);
                            }, null);
                        }
                        else
                        {
                            // Any retorno other than "unauthorized" or "ok" lands in the catch
                            // below, the same as a parse failure.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be dismissed by tapping outside; "Try again" repeats
                        // the whole fetch with the same id, "Cancel" closes the activity.
                        Application.SynchronizationContext.Post(e =>
                        {
                            var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", (sender, args) =>
                            {
                                asyncGetReestruturacaoImovel(id_imovel);
                            });
                            dialog.SetNegativeButton("Cancel", (sender, args) =>
                            {
                                Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Cost is charged only for levels above the structure's starting level: with
        /// niveis_reestruturacao at 0 and upgrade_custo 100, an upgrade makes it 1 and adds 100,
        /// while going from -1 back to 0 adds nothing.
        /// </summary>
        void UpgradeStructure(Estrutura item)
        {
            item.nivel++;
            item.niveis_reestruturacao++;

            if (item.niveis_reestruturacao > 0)
            {
                vr_reestruturacao += item.upgrade_custo;
            }

            niveis_disponiveis--;

            // Update item in list
            estruturas[estruturas.FindIndex(x => x.cod_estrutura == item.cod_estrutura)] = item;

            // Notify data set changed
            adapter.UpdateItems(estruturas, vr_reestruturacao, niveis_disponiveis);
            // UpdateItems hands the adapter the new totals, and NotifyDataSetChanged redraws every
            // row with them.
            adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Mirror of UpgradeStructure: going from 1 to 0 refunds upgrade_custo, while going from 0
        /// to -1 refunds nothing because those levels were never charged.
        /// </summary>
        void DowngradeStructure(Estrutura item)
        {
            item.nivel--;
            item.niveis_reestruturacao--;

            if (item.niveis_reestruturacao > -1)
            {
                vr_reestruturacao -= item.upgrade_custo;
            }
                
            niveis_disponiveis++;

            // Update item in list
            estruturas[estruturas.FindIndex(x => x.cod_estrutura == item.cod_estrutura)] = item;

            // Notify data set changed
            adapter.UpdateItems(estruturas, vr_reestruturacao, niveis_disponiveis);
            adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Total price is the base value plus the level changes, for example 5000 + 300 = 5300; the
        /// company's dinheiro must reach it before the confirmation fragment opens.
        /// </summary>
        void ReestruturarImovel(double vr_imovel)
        {
            double value = vr_imovel + vr_reestruturacao;

            // Check if player has enough money
            if (usuario.empresa.dinheiro < value)
            {
                var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

                dialog.SetTitle("Warning!");
                dialog.SetMessage("Your company don't have enough money.");
                dialog.SetPositiveButton("OK", delegate { });
                dialog.Show();

                return;
            }

            // Check if building changing is for private or personal property
            string title = Intent.GetBooleanExtra("isPropriedadePersonagem", false)
                ? "Restructure Building"
                : "Buy and/or change Building";

            // Open confirmation fragment
            var fragment = new PerformOperationFragment(this, usuario, title, 1, (float)value, usuario.empresa.dinheiro, accountType: "Business Balance", holderType: "Legal Person", paymentType: "Cash");
            // The handler below is attached after Show; it only runs once the user confirms inside
            // the fragment.
            fragment.Show(SupportFragmentManager, "performOperation");

            // On confirm the list is hidden behind the loader, and the caller receives id_ativo
            // and the edited structures as JSON with Result.Ok.
            fragment.OnConfirm += () =>
            {
                fragment.Dismiss();
                structuresList.Visibility = ViewStates.Gone;
                loader.Visibility = ViewStates.Visible;
                // Return data to calling activity
                var retornoIntent = new Intent();
                retornoIntent.PutExtra("id_ativo", imovel.id_ativo);
                retornoIntent.PutExtra("restructureJson", JsonConvert.SerializeObject(estruturas));
                SetResult(Result.Ok, retornoIntent);
                Finish();
            };
        }

        /// <summary>
        /// The header is refilled each time the activity becomes visible, using the money held in
        /// usuario.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            var roundText = FindViewById<TextView>(Resource.Id.header_txtRound);
            var turnsText = FindViewById<TextView>(Resource.Id.header_txtTurns);
            var moneyText = FindViewById<TextView>(Resource.Id.header_txtMoneyValue);
            var moneyLabelText = FindViewById<TextView>(Resource.Id.header_txtMoneyLabel);

            roundText.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            moneyText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            moneyLabelText.Text = "Business $";
        }

        /// <summary>
        /// Writes the user as JSON under the key OnCreate reads back, so a recreated activity does
        /// not need to log in again.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                // Save user's current data
                string savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        /// <summary>
        /// Only a successful relogin refreshes the data; any other result or request code closes
        /// this activity.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Android.App.Result.Ok)
            {
                // Refresh
                asyncGetReestruturacaoImovel(imovel.id_ativo);
            }
            else
            {
                Finish();
            }
        }
    }
}
