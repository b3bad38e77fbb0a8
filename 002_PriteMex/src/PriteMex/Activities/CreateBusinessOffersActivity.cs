/*
 * Lists the business offers for the selected segment, fetched by asyncSearchOfertasEmpresas on a
 * background thread with results posted to the UI thread. If the server says an expansion licence
 * is needed first, CreateBusinessLicenseActivity opens with request code 2. OnActivityResult then
 * either fetches again or closes the list. Otherwise a new CreateBusinessOffersAdapter is bound.
 * Its back, segment-change and card callbacks route here: a segment change stores the new segment
 * and re-fetches, and a card tap checks early-access level before passing the offer as JSON to
 * building selection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
using AndroidX.ViewPager.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using PriteMex.Api;
using PriteMex.Models;
using PriteMex.Helpers;
using PriteMex.Adapters;
using PriteMex.Fragments;
using Newtonsoft.Json;
using Android.Util;
using Microsoft.AppCenter.Analytics;
using Resource = PriteMex.Resource;

namespace PriteMex.Activities
{
    [Activity(Label = "CreateBusinessOffersActivity")]
    public class CreateBusinessOffersActivity : Activity
    {
        LoginHelper loginHelper = null;
        Usuario usuario = null;
        /// <summary>
        /// Segment sent with every search and handed to the adapter; it starts at 1 and changes
        /// only through SegmentChanged.
        /// </summary>
        int selectedSegment = 1;

        LinearLayout loaderLayout = null;
        RecyclerView recyclerView = null;

        #region System and UI Events
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.create_business_offer);

            loginHelper = new LoginHelper(this);
            if (savedInstanceState != null)
            {
                string savedUsuarioJson = savedInstanceState.GetString("savedUsuario");

                if (savedUsuarioJson != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), true);
                }
            }
            usuario = loginHelper.GetUsuario();

            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            loaderLayout = FindViewById<LinearLayout>(Resource.Id.loaderLayout);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            // The first fetch starts only after a user is confirmed, since the request needs
            // usuario and loginHelper.
            asyncSearchOfertasEmpresas();
        }

        /// <summary>
        /// Refreshes the header's round, turns and money each time the screen becomes visible, so
        /// values changed elsewhere show on return.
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
        #endregion

        /// <summary>
        /// Same pattern as the other screens: the blocking .Result wait runs inside Task.Run, and
        /// each outcome is posted to Application.SynchronizationContext so views are touched on the
        /// main thread.
        /// </summary>
        public async void asyncSearchOfertasEmpresas()
        {
            await Task.Run(() => {
                GameApi gameApi = new GameApi();
                string searchOfertasLojasJson = gameApi.SearchOfertasEmpresa(usuario, loginHelper, selectedSegment).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType: the status, the offer list and an
                        // optional required licence.
                        var defEntity = new { retorno = "", ofertas = new List<OfertaEmpresa>(), licenca_requerida = new LicencaExpansao() };
                        var response = JsonConvert.DeserializeAnonymousType(searchOfertasLojasJson, defEntity);

                        if (response.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                loaderLayout.Visibility = ViewStates.Gone;

                                // A non-null licence means offers cannot be shown yet; the licence
                                // screen opens for request code 2 and the return skips building
                                // the adapter.
                                if (response.licenca_requerida != null)
                                {
                                    LicencaExpansao licenca = response.licenca_requerida;
                                    Intent intent = new Intent(this, typeof(CreateBusinessLicenseActivity));
                                    intent.PutExtra("licenseJson", JsonConvert.SerializeObject(licenca));

                                    StartActivityForResult(intent, 2);

                                    return;
                                }

                                // Every successful fetch builds and binds a fresh adapter, so a
                                // segment change replaces the whole list along with its event
                                // handlers.
                                CreateBusinessOffersAdapter adapter = new CreateBusinessOffersAdapter(this, response.ofertas, selectedSegment);
                                adapter.OnBackBtnClick += BackBtnTapped;
                                adapter.OnSegmentChange += SegmentChanged;
                                adapter.OnCardClick += delegate (int postion)
                                {
                                    // The tapped position indexes the same response.ofertas list
                                    // the adapter was built from, captured by this closure.
                                    OfertaEmpresa oferta = response.ofertas[postion];

                                    // Offers gated above the user's early-access level are
                                    // blocked: an offer at 2 with a user at 1 raises the dialog,
                                    // while equal levels go through.
                                    if (oferta.acesso_antecipado > usuario.acesso_antecipado)
                                    {
                                        Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                                        alert.SetTitle("Early Access");
                                        alert.SetCancelable(false);
                                        alert.SetMessage("This industry is in early access for game supporters.");
                                        alert.SetPositiveButton("Learn more", (s, t) => {
                                            // The analytics event is recorded before the supporter
                                            // screen is opened.
                                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("VIP Activity Open US");

                                            Intent intent = new Intent(this, typeof(BecomeVipActivity));
                                            StartActivity(intent);
                                        });
                                        // Cancel only dismisses the dialog; the list stays as it
                                        // is.
                                        alert.SetNegativeButton("Cancel", (s, t) => {

                                        });
                                        alert.Show();

                                        return;
                                    }

                                    Intent selBuildingIntent = new Intent(this, typeof(CreateBusinessSelBuildingActivity));
                                    selBuildingIntent.PutExtra("offerJson", JsonConvert.SerializeObject(oferta));
                                    StartActivity(selBuildingIntent);
                                };

                                recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                recyclerView.SetAdapter(adapter);
                            }, null);
                        }
                        else
                        {
                            // Unknown statuses are thrown into the catch below so they share the
                            // retry dialog.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception e)
                    {
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            // "Try Again" repeats the same search with the current
                            // selectedSegment; "Cancel" closes the list.
                            alert.SetPositiveButton("Try Again", (s, t) => {
                                asyncSearchOfertasEmpresas();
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

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saved under the same "savedUsuario" key that OnCreate restores from.
            if (usuario != null)
            {
                var usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only request code 2 (the licence screen) is handled: Ok searches again so the offers
            // can appear, and any other result closes this list. Other request codes fall through
            // with no action.
            if (requestCode == 2 && resultCode == Result.Ok)
            {
                asyncSearchOfertasEmpresas();
            }
            else if (requestCode == 2)
            {
                Finish();
            }
        }

        private void BackBtnTapped()
        {
            Finish();
        }

        private void SegmentChanged(int segment)
        {
            // The segment is stored before fetching so the search and the new adapter both use it;
            // the old list stays on screen until the new adapter replaces it.
            selectedSegment = segment;
            asyncSearchOfertasEmpresas();
        }
    }
}
