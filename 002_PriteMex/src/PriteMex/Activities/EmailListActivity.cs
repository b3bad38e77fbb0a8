/*
 * Shows the logged-in user's emails in a RecyclerView, reloading them from the game API every time
 * the activity starts, and lets the user turn on a selection mode, check emails, remove them or
 * open one. OnCreate finds the user, either from a saved-state bundle or from the login helper,
 * and goes to MainActivity when there is none. Fetch and removal each run the API call on a pool
 * thread and post every view change back through Application.SynchronizationContext. An
 * "unauthorized" reply clears the user and starts MainActivity, "ok" updates the list, and any
 * other reply or a parse error shows a retry dialog. A successful removal leads straight into a
 * new fetch, and each successful fetch switches selection mode off.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using Android.Widget;
using PriteMex.Models;
using Java.Lang;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.RecyclerView.Widget;


namespace PriteMex.Activities
{
    [Activity(Label = "EmailListActivity")]
    public class EmailListActivity : Activity
    {
        private LoginHelper loginHelper;
        /// <summary>
        /// User found in OnCreate; OnStart fills the header from it and it is passed to every API
        /// call.
        /// </summary>
        private Usuario usuario;
        private LinearLayout loaderLayout;
        private RecyclerView recyclerView;
        private EmailListAdapter adapter;
        /// <summary>
        /// List from the last successful fetch. Positions from card clicks and checkbox changes
        /// index into it, so it must stay in step with the adapter's items.
        /// </summary>
        private List<Email> emails;
        /// <summary>
        /// Null means selection mode is off. A list, even an empty one, means selection mode is on
        /// and holds the checked emails. The adapter gets it again after each change.
        /// </summary>
        private List<Email> selectedEmails;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.EmailList);

            loginHelper = new LoginHelper(this);
            // A bundle written by OnSaveInstanceState holds the user as JSON under "savedUsuario".
            // It is handed back to the login helper before GetUsuario is read below.
            if (savedInstanceState != null)
            {
                var savedUsuarioJson = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJson != null)
                {
                    var savedUsuario = JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson);
                    loginHelper.SetUsuario(savedUsuario, save: true); // bypass just for sure no new api interaction will be made
                }
            }

            usuario = loginHelper.GetUsuario();
            // With no user there is nothing to load, so the activity opens MainActivity and closes
            // itself; the return skips the view lookups.
            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            loaderLayout = FindViewById<LinearLayout>(Resource.Id.loaderLayout);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recycler_view);
        }

        /// <summary>
        /// Runs on every start, including a return from an opened email, so the list is fetched
        /// again each time. The loader stays visible until a successful fetch hides it. The header
        /// values come from the user held in memory, not from the API.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            // Show the loader layout
            loaderLayout.Visibility = ViewStates.Visible;

            // Start the async task to get the emails
            asyncGetPersonagemEmails();

            var rodadaTV = FindViewById<TextView>(Resource.Id.rodada);
            var turnosTV = FindViewById<TextView>(Resource.Id.turnos);
            var dinheiroTv = FindViewById<TextView>(Resource.Id.dinheiro);

            rodadaTV.Text = usuario.rodada.ToString();
            turnosTV.Text = usuario.personagem.turnos.ToString();
            dinheiroTv.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, 99999, false, "$ ");
        }

        // Async task to get data from the api
        public async void asyncGetPersonagemEmails()
        {
            // The API call blocks on .Result inside Task.Run so it stays off the UI thread.
            // Because the method is async void, callers only start the fetch and cannot wait for
            // it to finish.
            await System.Threading.Tasks.Task.Run(() =>
            {
                // Instantiate the api
                GameApi api = new GameApi();
                string result = api.GetPersonagemEmails(usuario, loginHelper).Result;
                // Once the activity is finishing, for example because the user left while the
                // request was running, the reply is ignored.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType: only retorno and emails are read
                        // from the reply.
                        var definition = new { retorno = "", emails = new List<Models.Email>() };
                        var response = JsonConvert.DeserializeAnonymousType(result, definition);
                        if (response.retorno == "unauthorized")
                        {
                            // Starting activities and touching views are posted to the main
                            // thread's context, because this code runs on a pool thread.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                // Hide the loader layout
                                loaderLayout.Visibility = ViewStates.Gone;
                                // A fresh list switches selection mode off, so checks on emails
                                // that are gone are discarded.
                                selectedEmails = null;

                                // Each datareg is changed in place by
                                // DateTimeHelper.AdjustTimeZone before the list is shown.
                                response.emails.ForEach(email => email.datareg = DateTimeHelper.AdjustTimeZone(email.datareg));
                                emails = response.emails;

                                // The first successful load creates the adapter, subscribes to its
                                // six events and attaches it. Later loads, after a restart or a
                                // removal, keep that adapter and only replace its items and
                                // selection.
                                if (adapter == null)
                                {
                                    adapter = new EmailListAdapter(this, response.emails, selectedEmails);
                                    adapter.OnBackBtnClick += onClickBackBtn;
                                    adapter.OnRemoveBtnClick += onClickRemoveBtn;
                                    adapter.OnSelectBtnClick += onClickSelectBtn;
                                    adapter.OnSelectAllBtnClick += onClickSelectAllBtn;
                                    adapter.OnCardClick += onClickCard;
                                    adapter.OnCheckedChanged += onCheckedChanged;

                                    recyclerView.SetLayoutManager(new LinearLayoutManager(this, 1, false));
                                    recyclerView.SetAdapter(adapter);
                                }
                                else
                                {
                                    adapter.UpdateItems(emails);
                                    adapter.UpdateSelected(selectedEmails);
                                    adapter.NotifyDataSetChanged();
                                }
                            }, null);
                        }
                        else
                        {
                            // Any other retorno goes to the catch below, so it gets the same retry
                            // dialog as a parse error.
                            throw new System.Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (System.Exception)
                    {
                        // The dialog cannot be dismissed: the user either retries, which runs the
                        // whole fetch again, or closes the activity.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var builder = new Android.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try Again", (sender, s) => asyncGetPersonagemEmails());
                            builder.SetNegativeButton("Cancel", (sender, x) => { this.Finish(); });
                            builder.Show();
                        }, null);

                    }
                }
            });
        }

        // Async task to get data from the api
        public async void asyncRemoverPersonagemEmails()
        {
            // Sends selectedEmails to the API for removal. On "ok" the list is not edited here;
            // asyncGetPersonagemEmails loads it again, hides the loader and resets the selection.
            await System.Threading.Tasks.Task.Run(() =>
            {
                // Instantiate the api
                GameApi api = new GameApi();
                string result = api.RemoverPersonagemEmails(usuario, loginHelper, selectedEmails).Result;
                if (!IsFinishing)
                {
                    try
                    {
                        var definition = new { retorno = "" };
                        var response = JsonConvert.DeserializeAnonymousType(result, definition);
                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // Runs from this pool thread; the fetch starts its own Task.Run and
                            // posts its own UI updates.
                            asyncGetPersonagemEmails();
                        }
                        else
                        {
                            throw new System.Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (System.Exception)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var builder = new Android.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            // Retry sends the removal again with whatever selectedEmails holds at
                            // that moment.
                            builder.SetPositiveButton("Try again", (sender, s) => asyncRemoverPersonagemEmails());
                            builder.SetNegativeButton("Cancel", (sender, x) => { Finish(); });
                            builder.Show();
                        }, null);

                    }
                }
            });
        }

        /**
         * Save loginHelper usuario state
         */
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Counterpart to the restore in OnCreate; both must use the key "savedUsuario".
            base.OnSaveInstanceState(outState);

            // Serialize the Usuario object to JSON and save it in the Bundle
            if (usuario != null)
            {
                var usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }


        private void onClickBackBtn()
        {
            this.Finish();
        }
        private void onClickRemoveBtn()
        {
            // An empty selection only gets a notice, and nothing is sent.
            if (selectedEmails.Count == 0)
            {
                var builder = new Android.App.AlertDialog.Builder(this);
                builder.SetTitle("Warning!");
                builder.SetCancelable(false);
                builder.SetMessage("Select emails to be removed.");
                builder.SetNegativeButton("OK", (sender, e) => { });
                builder.Show();
                return;
            }

            var confirmBuilder = new Android.App.AlertDialog.Builder(this);
            confirmBuilder.SetTitle("Warning!");
            confirmBuilder.SetCancelable(false);
            confirmBuilder.SetMessage("Are you sure you want to remove selected emails?");
            confirmBuilder.SetPositiveButton("Remove", (sender, e) => {
                // The loader stays visible until a following successful fetch hides it.
                Application.SynchronizationContext.Post(_ => {
                    loaderLayout.Visibility = ViewStates.Visible;
                }, null);

                // Starts the removal as soon as the user confirms; the confirm dialog does not
                // wait for it.
                asyncRemoverPersonagemEmails();
            });
            confirmBuilder.SetNegativeButton("Cancel", (sender, e) => { });
            confirmBuilder.Show();
        }

        private void onClickSelectBtn()
        {
            // Toggle selection mode
            selectedEmails = selectedEmails == null ? new List<Email>() : null;

            adapter.UpdateSelected(selectedEmails);
            adapter.NotifyDataSetChanged();
        }

        private void onClickSelectAllBtn()
        {
            // Copying the list means later selection edits never change the list that is shown.
            // Because the result is never null, this also switches selection mode on if it was
            // off.
            selectedEmails = emails.ToList(); // List copy

            Application.SynchronizationContext.Post(_ =>
            {
                adapter.UpdateSelected(selectedEmails);
                adapter.NotifyDataSetChanged();
            }, null);
        }
        private void onClickCard(int pos)
        {
            // The sender type picks the screen. Type 1 opens EmailMessageActivity with id_email.
            // Type 2 opens EmailSalesReportActivity with id_email, id_empresa and rodada, sending
            // 0 for a missing value. Any other type does nothing.
            var email = emails[pos];

            if (email.id_tipo_remetente == 1)
            {
                var intent = new Intent(this, typeof(EmailMessageActivity));
                intent.PutExtra("id_email", email.id_email);
                this.StartActivity(intent);
            }
            else if (email.id_tipo_remetente == 2)
            {
                var intent = new Intent(this, typeof(EmailSalesReportActivity));
                intent.PutExtra("id_email", email.id_email);
                intent.PutExtra("id_empresa", email.id_empresa.HasValue ? email.id_empresa.Value : 0);
                intent.PutExtra("rodada", email.rodada.HasValue ? email.rodada.Value : 0);
                this.StartActivity(intent);
            }
        }

        private void onCheckedChanged(int pos, bool isSelected)
        {
            Email item = emails[pos];
            // Ignored while selection mode is off. Emails count as the same when id_email,
            // id_personagem and id_empresa all match. So checking pos 3 twice leaves one entry,
            // and unchecking it removes every match.
            if (selectedEmails != null)
            {
                if (isSelected && !selectedEmails.Any(x => x.id_email == item.id_email && x.id_personagem == item.id_personagem && x.id_empresa == item.id_empresa))
                {
                    selectedEmails.Add(item);
                }
                else if (selectedEmails.Any(x => x.id_email == item.id_email && x.id_personagem == item.id_personagem && x.id_empresa == item.id_empresa) && !isSelected)
                {
                    selectedEmails.RemoveAll(x => x.id_email == item.id_email && x.id_personagem == item.id_personagem && x.id_empresa == item.id_empresa);
                }

                Application.SynchronizationContext.Post(_ =>
                {
                    adapter.UpdateSelected(selectedEmails);
                    adapter.NotifyDataSetChanged();
                }, null);
            }
        }
    }
}
