/*
 * Lists loan offers for the current company, together with its credit score, and opens a proposal
 * screen for the offer the user taps. OnCreate restores or checks the logged-in user, wires the
 * close button and starts asyncSearchOfertasEmprestimo. That method fetches on a worker thread and
 * posts all UI updates to the main thread. Each successful fetch stores the offers and three
 * account amounts in fields, and the card click forwards the tapped offer plus those amounts to
 * ServicesLoansProposalCreateActivity. An Ok result from that screen triggers another fetch.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Newtonsoft.Json;

using PriteMex.Api;
using PriteMex.Adapters;
using PriteMex.Helpers;
using PriteMex.Models;
using Android.Views.Animations;

namespace PriteMex.Activities
{
    [Activity(Label = "ServicesLoansOffersActivity")]
    public class ServicesLoansOffersActivity : Activity
    {
		private LoginHelper loginHelper;
		private Usuario usuario = null;
        private ProgressBar loader;
		private RecyclerView recyclerView;
		private ServicesLoansOffersAdapter adapter;
		/// <summary>
		/// Null until the first successful fetch; card clicks index into it by adapter position.
		/// </summary>
		private List<LinhaCreditoEmprestimo> linhasCredito;
		/// <summary>
		/// Receivables, committed and available amounts from the latest fetch, forwarded as extras
		/// to the proposal screen.
		/// </summary>
		private double contasAReceber, vrComprometido, vrDisponivel;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.activity_serviceLoansOffers);

			loginHelper = new LoginHelper(this);

            // After the activity is recreated, the user is restored from the JSON saved under the
            // same key in OnSaveInstanceState, before the login check below.
            if (savedInstanceState != null)
            {
                string savedUsuarioJson = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJson != null) loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), true);
            }

            usuario = loginHelper.GetUsuario();
            // Without a user the offers cannot be requested, so the screen hands off to
            // MainActivity and stops.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.idCloseButton);
            LinearLayout createBtn =FindViewById<LinearLayout>(Resource.Id.idCreateBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.idLoader);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.idRecyclerView);

            closeBtn.Click += (e, i) =>
            {
                AlphaAnimation anim = new AlphaAnimation(1, 0.8f);
                closeBtn.StartAnimation(anim);

                Finish();
            };

            asyncSearchOfertasEmprestimo(usuario.empresa.id_empresa);
		}

		/// <summary>
		/// Declared async void, so nothing awaits it; retry and OnActivityResult just call it
		/// again.
		/// </summary>
		public async void asyncSearchOfertasEmprestimo(int id_empresa)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                // Result blocks the worker thread until the response arrives, keeping the wait off
                // the main thread.
                string resp = gameApi.SearchOfertasEmprestimo(usuario, loginHelper, id_empresa).Result;

                // A finishing activity drops the response and posts nothing.
                if(!IsFinishing)
                {
                    try
                    {
                        // Only the shape matters here; JSON fields that are absent keep these
                        // defaults, so a missing score_credito gives 0 and missing amounts give
                        // 0.00.
                        var response = JsonConvert.DeserializeAnonymousType(resp,
                            new { retorno = "", ofertas = new List<LinhaCreditoEmprestimo>(), 
                                score_credito = 0, contas_a_receber =0.00, vr_comprometido = 0.00,
                                vr_disponivel = 0.00});

                        if (response.retorno == "unauthorized")
                        {
                            // Se nao autorizado, fazer login novamente
                            Application.SynchronizationContext.Post((e) =>
                            {
                                // Clears the stored user before sending the user to log in again;
                                // the return comes back as RESULT_RELOGIN.
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // Ok
                            Application.SynchronizationContext.Post((e) => {
                                // Runs on the main thread via the posted callback, where views may
                                // be changed.
                                loader.Visibility = ViewStates.Gone;
                                linhasCredito = response.ofertas;
                                contasAReceber = response.contas_a_receber;
                                vrComprometido = response.vr_comprometido;
                                vrDisponivel = response.vr_disponivel;

                                // The adapter is built only on the first success; the credit score
                                // is passed in here and again on every later update.
                                if (adapter == null)
                                {
                                    // Se adapter nao inicializado, inicializar
                                    adapter = new ServicesLoansOffersAdapter(this, response.ofertas, response.score_credito);
                                    recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                    recyclerView.SetAdapter(adapter);

                                    // Reads the fields at click time, so the offer and amounts
                                    // sent come from the most recent fetch.
                                    adapter.OnCardClick += (pos) =>
                                    {
                                        var linha = linhasCredito[pos];

                                        Intent intent = new Intent(this, typeof(ServicesLoansProposalCreateActivity));
                                        intent.PutExtra("offerJson", JsonConvert.SerializeObject(linha));
                                        // Sent as double extras, matching the double fields they
                                        // come from.
                                        intent.PutExtra("contas_a_receber", contasAReceber);
                                        intent.PutExtra("vr_comprometido", vrComprometido);
                                        intent.PutExtra("vr_disponivel", vrDisponivel);
                                        // The request code is not checked on return; any Ok result
                                        // refreshes the list.
                                        StartActivityForResult(intent, 2);
                                    };
                                }
                                else
                                {
                                    // Se adapter ja inicializado, dar update
                                    adapter.UpdateItems(linhasCredito, response.score_credito);
                                    // UpdateItems hands over the new offers and score, and
                                    // NotifyDataSetChanged rebinds every row.
                                    adapter.NotifyDataSetChanged();
                                }
                            }, null);
                        }
                        else
                        {
                            // Retorno nao reconhecido
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Covers deserialization errors and the unrecognized-return exception, not
                        // code run later inside the posted callbacks.
                        Application.SynchronizationContext.Post((ee) =>
                        {
                            // Alert que nao conseguiu listar
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            // Not cancelable, so the user must retry or leave the screen.
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try again", (sender, e) => { asyncSearchOfertasEmprestimo(id_empresa); });
                            builder.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Any Ok result, including one from the relogin, refetches without making the loader
        /// visible, so the current list stays shown until the update arrives; a non-Ok relogin
        /// return closes the screen.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Se retornou ok, atualizar lista
            if ((int)resultCode == (int)Result.Ok)
            {
                // Atualizar linhas de credito
                asyncSearchOfertasEmprestimo(usuario.empresa.id_empresa);
                return;
            }

            if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Serializable usuario
            if (usuario != null)
            {
                // Written under the key OnCreate reads back, so the session survives the activity
                // being recreated.
                string usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }
    }
}
