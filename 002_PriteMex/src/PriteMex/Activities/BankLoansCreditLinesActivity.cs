/*
 * Shows the current company's bank credit lines in a list and lets the user open one for editing
 * or start creating a new one. OnCreate restores or checks the logged-in user, wires the buttons
 * and starts asyncGetBankLinhasCredito. That method fetches the lines on a worker thread and posts
 * every UI change back to the main thread. The fetched list and the limit maxLines are kept in
 * fields that the create button and card clicks read later. Both child screens are started with
 * request code 2, and any Ok result triggers a fresh fetch through OnActivityResult.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriteMex.Activities
{
    [Activity(Label = "BankLoansCreditLinesActivity")]
    public class BankLoansCreditLinesActivity : Activity
    {
		private LoginHelper loginHelper;
		private Usuario usuario = null;
        private ProgressBar loader;
		private RecyclerView recyclerView;
		private BankLoansCreditLinesAdapter adapter;
        /// <summary>
        /// Null until the first successful fetch, and the create button does nothing while it is
        /// null; card clicks index into it by adapter position.
        /// </summary>
        private List<LinhaCreditoEmprestimo> linhasCredito;
        /// <summary>
        /// Limit on the number of credit lines, replaced by max_linhas_credito on each successful
        /// fetch.
        /// </summary>
        private int maxLines;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.activity_bankLoansCreditLines);

			loginHelper = new LoginHelper(this);

            // After the activity is recreated, the user is restored from the JSON that
            // OnSaveInstanceState wrote under the same key, before the login check below reads it.
            if (savedInstanceState != null)
            {
                string savedUsuarioJson = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJson != null) loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), true);
            }

            usuario = loginHelper.GetUsuario();
            // Without a user nothing below can load, so the screen hands off to MainActivity and
            // stops here.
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

            createBtn.Click += (e, i) =>
            {
                if (linhasCredito == null) return;

                // Blocks creation when one more line would pass the limit: with maxLines 3 and 3
                // lines, 4 > 3 shows the toast; with 2 lines, 3 > 3 is false and the create screen
                // opens.
                if ((linhasCredito.Count + 1) > maxLines)
                {
                    Toast.MakeText(this, "Maximum number of credit lines reached.", ToastLength.Short).Show();
                    return;
                }

                AlphaAnimation anim = new AlphaAnimation(1, 0.8f);
                createBtn.StartAnimation(anim);

                Intent intent = new Intent(this, typeof(BankLoansCreditLinesCreateActivity));
                // The request code is not checked on return; OnActivityResult refreshes on any Ok
                // result.
                StartActivityForResult(intent, 2);
            };

            closeBtn.Click += (e, i) =>
            {
                AlphaAnimation anim = new AlphaAnimation(1, 0.8f);
                closeBtn.StartAnimation(anim);

                Finish();
            };

            asyncGetBankLinhasCredito(usuario.empresa.id_empresa);
		}

        /// <summary>
        /// Declared async void, so callers cannot await it; the retry button and OnActivityResult
        /// simply call it again to reload.
        /// </summary>
        public async void asyncGetBankLinhasCredito(int id_empresa)
        {
            await Task.Run(() =>
            {
                BankApi bankApi = new BankApi(new GameApi());
                // Result blocks this worker thread until the request completes, which keeps the
                // wait off the main thread.
                string resp = bankApi.GetBankLinhasCredito(usuario, loginHelper, id_empresa).Result;

                // If the activity is already finishing, the response is dropped and no UI work is
                // posted.
                if(!IsFinishing)
                {
                    try
                    {
                        // The anonymous object only supplies the expected shape; a field missing
                        // from the JSON keeps its default here, so an absent max_linhas_credito
                        // gives 0.
                        var response = JsonConvert.DeserializeAnonymousType(resp,
                            new { retorno = "", linhas_credito = new List<LinhaCreditoEmprestimo>(), max_linhas_credito = 0});

                        if (response.retorno == "unauthorized")
                        {
                            // Se nao autorizado, fazer login novamente
                            Application.SynchronizationContext.Post((e) =>
                            {
                                // Clears the stored user so MainActivity starts from a logged-out
                                // state; its return is matched by RESULT_RELOGIN in
                                // OnActivityResult.
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // Ok
                            Application.SynchronizationContext.Post((e) => {
                                // This runs on the main thread through the posted callback, since
                                // views may only be changed there.
                                loader.Visibility = ViewStates.Gone;

                                linhasCredito = response.linhas_credito;
                                maxLines = response.max_linhas_credito;

                                if (adapter == null)
                                {
                                    // Se adapter nao inicializado, inicializar
                                    adapter = new BankLoansCreditLinesAdapter(this, response.linhas_credito);
                                    recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                    recyclerView.SetAdapter(adapter);

                                    // The handler reads the linhasCredito field at click time, so
                                    // after later refreshes it still indexes the current list.
                                    adapter.OnCardClick += (pos) =>
                                    {
                                        var linha = linhasCredito[pos];

                                        Intent intent = new Intent(this, typeof(BankLoansCreditLinesAlterActivity));
                                        intent.PutExtra("lineJson", JsonConvert.SerializeObject(linha));
                                        StartActivityForResult(intent, 2);
                                    };
                                }
                                else
                                {
                                    // Se adapter ja inicializado, dar update
                                    adapter.UpdateItems(linhasCredito);
                                    // UpdateItems hands over the new list, and
                                    // NotifyDataSetChanged makes the RecyclerView rebind every
                                    // row.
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
                        // Catches deserialization failures and the unrecognized-return exception;
                        // code inside the posted callbacks runs later and is outside this try.
                        Application.SynchronizationContext.Post((ee) =>
                        {
                            // Alert que nao conseguiu listar
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            // Not cancelable, so the user must either retry the fetch or leave the
                            // screen.
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try again", (sender, e) => { asyncGetBankLinhasCredito(id_empresa); });
                            builder.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// An Ok result from either child screen, or from the relogin, reloads the list with the
        /// loader shown again; a non-Ok return from the relogin closes this screen instead.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Se cadastrou ou alterou linha, atualizar lista
            if ((int)resultCode == (int)Result.Ok)
            {
                // Atualizar linhas de credito
                loader.Visibility = ViewStates.Visible;
                asyncGetBankLinhasCredito(usuario.empresa.id_empresa);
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
                // Stored under the key OnCreate reads, so the session survives the activity being
                // recreated.
                string usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }
    }
}
