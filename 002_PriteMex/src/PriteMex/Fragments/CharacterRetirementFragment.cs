/*
 * Shows a bottom sheet that asks the player to accept or decline retiring the current character.
 * It reads the cached user from the LoginHelper, fills the title placeholders and the prize text,
 * and wires two buttons. Either button hides both buttons, shows a loader and sends the choice (1
 * accept, 0 decline) to the game API on a worker thread. On an "ok" reply, the UI thread updates
 * and saves the cached user, then dismisses the sheet. On accept, it also restarts a HomeActivity
 * host. Any failure posts a dialog that offers to retry with the same choice or to dismiss.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using PriteMex.Activities;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.BottomSheet;
using Newtonsoft.Json;

namespace PriteMex.Fragments
{
    class CharacterRetirementFragment : BottomSheetDialogFragment
    {
        /// <summary>
        /// Supplies the cached user and is used to save it again after a successful reply; when it
        /// is null, the sheet closes as soon as it is created.
        /// </summary>
        private LoginHelper loginHelper;
        private Usuario usuario;
        /// <summary>
        /// The host activity, used for the toast and for the HomeActivity restart check.
        /// </summary>
        private Activity context;

        /// <summary>
        /// Leaves loginHelper null, so OnCreateView dismisses the sheet immediately.
        /// </summary>
        public CharacterRetirementFragment()
        {
        }

        public CharacterRetirementFragment(Activity context, LoginHelper loginHelper)
        {
            this.context = context;
            this.loginHelper = loginHelper;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.character_retirement_sheet, container, false);

            if (loginHelper == null)
            {
                // DismissAllowingStateLoss does not throw if the fragment's state has already been
                // saved; the inflated view is still returned as required.
                DismissAllowingStateLoss();
                return view;
            }

            usuario = loginHelper.GetUsuario();

            var txtTitle = view.FindViewById<TextView>(Resource.Id.txt_retirement_title);
            var txtPriceValue = view.FindViewById<TextView>(Resource.Id.txt_retirement_price);
            var cardAcceptRetirement = view.FindViewById<CardView>(Resource.Id.cardAcceptRetirement);
            var cardCancelRetirement = view.FindViewById<CardView>(Resource.Id.cardCancelRetirement);
            var loader = view.FindViewById<ProgressBar>(Resource.Id.card_retirement_loader);

            // The layout text holds {nome} and {sobrenome} placeholders, which are replaced with
            // the character's first and last name.
            txtTitle.Text = txtTitle.Text.Replace("{nome}", usuario.personagem.nome).Replace("{sobrenome}", usuario.personagem.sobrenome);
            // Prize value and type joined by a space, e.g. value 500 and type X gives "500 X".
            txtPriceValue.Text = usuario.personagem.aposentadoria.valor_premio + " " + usuario.personagem.aposentadoria.tipo_premio;

            // Both buttons disappear on the first tap, so a second request cannot be sent while
            // one is in flight; the loader stays visible until the reply is handled.
            cardAcceptRetirement.Click += (sender, e) =>
            {
                cardAcceptRetirement.StartAnimation(new AlphaAnimation(1.0f, 0.8f));

                cardAcceptRetirement.Visibility = ViewStates.Gone;
                cardCancelRetirement.Visibility = ViewStates.Gone;
                loader.Visibility = ViewStates.Visible;

                asyncAposentarPersonagem(1);
            };

            cardCancelRetirement.Click += (sender, e) =>
            {
                cardCancelRetirement.StartAnimation(new AlphaAnimation(1.0f, 0.8f));

                cardAcceptRetirement.Visibility = ViewStates.Gone;
                cardCancelRetirement.Visibility = ViewStates.Gone;
                loader.Visibility = ViewStates.Visible;

                asyncAposentarPersonagem(0);
            };
            
            return view;
        }

        /// <summary>
        /// aceite is 1 to accept and 0 to decline; a retry passes the same value back in. The
        /// network call and JSON parsing run inside Task.Run, and every UI change is posted back to
        /// the main thread.
        /// </summary>
        public async void asyncAposentarPersonagem(int aceite)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();

                string json = gameApi.AposentarPersonagem(loginHelper.GetUsuario(), loginHelper, aceite).Result;

                // If the fragment is already being removed, the reply is dropped and no UI is
                // touched.
                if (!IsRemoving)
                {
                    try
                    {
                        // The template only gives DeserializeAnonymousType the expected shape: a
                        // string retorno and a MetricasEmpresa metricas.
                        var anonymousObject = new { retorno = "", metricas = new MetricasEmpresa() };
                        var login = JsonConvert.DeserializeAnonymousType(json, anonymousObject);

                        // Any reply other than "ok" goes to the catch block and its retry dialog,
                        // the same as a parse failure.
                        if (login.retorno != "ok")
                            throw new Exception("Retorno inválido: " + login.retorno);

                        // Toasts, view changes and dismissal must run on the main thread, so they
                        // are posted to the application's synchronization context.
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            if (aceite == 1)
                            {
                                Toast.MakeText(context, "Operation successful!", ToastLength.Long).Show();

                                // On acceptance the character is removed and the count drops by
                                // one, e.g. from 3 to 2.
                                usuario.personagem = null;
                                usuario.qtde_personagens--;
                            }
                            else
                            {
                                // On decline the character stays, with its retirement marked as
                                // not accepted.
                                usuario.personagem.aposentadoria.aceite = 0;
                            }

                            // The default save flag also writes the updated user to shared
                            // preferences.
                            loginHelper.SetUsuario(usuario);

                            Dismiss();

                            // The restart runs only for an accepted retirement with a HomeActivity
                            // host.
                            if (context is HomeActivity && aceite == 1)
                                ((HomeActivity)context).MyRestart();

                        }, null);
                    }
                    catch (Exception ex)
                    {
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            //show dialog
                            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(Activity);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data (Cod 01). Please, verify your connection and try again. If persists, contact us.");
                            builder.SetPositiveButton("Try Again", (sender, e) =>
                            {
                                // Retries with the same choice; the buttons stay hidden and the
                                // loader stays visible.
                                asyncAposentarPersonagem(aceite);
                            });
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                // Closes the sheet without changing the cached user.
                                Dismiss();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }
    }
}
