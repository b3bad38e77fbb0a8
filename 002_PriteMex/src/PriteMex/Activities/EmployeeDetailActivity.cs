/*
 * Shows one employee's cost breakdown, taken from JSON passed in the launching intent, and lets
 * the player fire that employee through a confirmation fragment followed by a background call to
 * GameApi. The signed-in Usuario is restored from saved state through LoginHelper before anything
 * else reads it, and OnStart fills the header counters from that same object. After a successful
 * firing, the updated turn count is written back through LoginHelper and the app returns to
 * EmployeesActivity. Errors during firing end in a retry dialog, and a lost session sends the
 * player back to MainActivity.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.Core.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "EmployeeDetailActivity")]
    public class EmployeeDetailActivity : AppCompatActivity
    {
        /// <summary>
        /// Created in OnCreate before any restore, because the saved-state path, the firing call
        /// and the relogin path all go through it.
        /// </summary>
        private LoginHelper loginHelper;
        /// <summary>
        /// Stays null only when OnCreate finishes early; every later handler reads it without a
        /// check.
        /// </summary>
        private Usuario usuario;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_employee_detail);
            NestedScrollView nestedScrollView = base.FindViewById<NestedScrollView>(Resource.Id.scrollView);
            // The template is inflated with no parent, so the scroll view's own layout params
            // apply once it is added.
            View nestedLayout = ((LayoutInflater)this.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.template_fragment_about, null);
            nestedScrollView.AddView(nestedLayout);
            nestedScrollView.SetBackgroundColor(Color.ParseColor("#fcfcfc"));

            loginHelper = new LoginHelper(this);
            // After the process is killed, the Usuario is restored from the bundle written by
            // OnSaveInstanceState and stored through LoginHelper before GetUsuario reads it.
            if (savedInstanceState != null)
            {
                string savedUsuarioJSON = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJSON != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJSON), true);
                }
            }

            usuario = loginHelper.GetUsuario();
            // With no user, the activity hands control to MainActivity and returns before any view
            // is bound.
            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            // Shared elements
            ImageView closeBtn = base.FindViewById<ImageView>(Resource.Id.closeBtn);

            // Fragment inner elements
            ImageView employeeAvatar = base.FindViewById<ImageView>(Resource.Id.employeeAvatar);
            TextView employeeNameText = base.FindViewById<TextView>(Resource.Id.employeeName);
            TextView ratingText = base.FindViewById<TextView>(Resource.Id.ratingText);
            TextView jobTitleText = base.FindViewById<TextView>(Resource.Id.jobTitleText);
            TextView wageText = base.FindViewById<TextView>(Resource.Id.wageText);
            TextView pensionText = base.FindViewById<TextView>(Resource.Id.pensionText);
            TextView fgtsText = base.FindViewById<TextView>(Resource.Id.fgtsText);
            TextView benefitsText = base.FindViewById<TextView>(Resource.Id.benefitsText);
            TextView totalCostText = base.FindViewById<TextView>(Resource.Id.totalCostText);
            Button fireEmployeeBtn = base.FindViewById<Button>(Resource.Id.fireEmployeeBtn);
            ProgressBar loader = base.FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += (_, __) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                this.Finish();
            };

            // The employee comes only from the "employeeJson" extra, so launching without it
            // leaves nothing to show.
            Funcionario employee = JsonConvert.DeserializeObject<Funcionario>(this.Intent.GetStringExtra("employeeJson"));
            // Total cost is the sum of the four amounts, e.g. 2000 + 400 + 160 + 300 = 2860.
            double employeeTotalCost = employee.salario + employee.vr_previdencia + employee.vr_fgts + employee.vr_beneficios;

            employeeNameText.Text = employee.dfuncionario;
            // Quality is shown with one decimal place, e.g. 3 becomes "3.0".
            ratingText.Text = employee.qualidade.ToString("N1");
            jobTitleText.Text = employee.cargo.dcargo;
            wageText.Text = MaskHelper.ToMoney(employee.salario, 99999, false);
            pensionText.Text = MaskHelper.ToMoney(employee.vr_previdencia, 99999, false);
            fgtsText.Text = MaskHelper.ToMoney(employee.vr_fgts, 99999, false);
            benefitsText.Text = MaskHelper.ToMoney(employee.vr_beneficios, 99999, false);
            totalCostText.Text = MaskHelper.ToMoney(employeeTotalCost, 99999, false);

            // Avatar
            Glide.With(this).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + employee.dfuncionario.ToLower().Substring(0, 2) + ".png?ssl=1").Transform(new RoundedCorners(12)).Into(employeeAvatar);

            // Fire employee Button
            fireEmployeeBtn.Click += (_, __) =>
            {
                fireEmployeeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                // A new fragment and a new OnConfirm handler are created on each tap, so handlers
                // do not pile up on a shared instance.
                PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Fire employee", 1);
                fragment.Show(this.SupportFragmentManager, "performOperation");

                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();

                    // Hiding the button while the loader shows keeps a second firing request from
                    // starting while the first is still running.
                    fireEmployeeBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    asyncDemitirFuncionario(usuario.empresa.id_empresa, employee.id_funcionario);
                };
            };
        }

        /// <summary>
        /// Runs after OnCreate has set usuario, so the header shows the turns, round and money last
        /// stored for the user.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView turnCountText = base.FindViewById<TextView>(Resource.Id.turnCount);
            TextView roundCountText = base.FindViewById<TextView>(Resource.Id.roundCount);
            TextView moneyCountText = base.FindViewById<TextView>(Resource.Id.moneyCount);
            TextView moneyLabelText = base.FindViewById<TextView>(Resource.Id.moneyLabel);

            turnCountText.Text = usuario.personagem.turnos.ToString();
            roundCountText.Text = usuario.rodada.ToString();
            moneyCountText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false);
            moneyLabelText.Text = "Business $";
        }

        /// <summary>
        /// Fired and forgotten from the confirm handler and from the retry button. All UI work is
        /// posted back to the main thread from inside the background task.
        /// </summary>
        public async void asyncDemitirFuncionario(int id_empresa, int id_funcionario)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                // Blocking on Result is done inside Task.Run, so the UI thread stays free.
                string response_str = api.DemitirFuncionario(usuario, loginHelper, id_empresa, id_funcionario).Result;

                // When the activity is already finishing, the response is dropped and no dialog or
                // navigation follows.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // This anonymous object only supplies the shape for
                        // DeserializeAnonymousType; a missing field keeps its default, such as
                        // turnos = 0.
                        var defaultResponse = new { retorno = "", turnos = 0 };
                        var response = JsonConvert.DeserializeAnonymousType(response_str, defaultResponse);

                        // Losing permission
                        if (response.retorno == "unauthorized")
                        {
                            // Views and activities must be touched on the main thread, so the
                            // relogin step is posted to the application's synchronization context.
                            Android.App.Application.SynchronizationContext.Post((arg) =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno != "ok")
                            throw new Exception("Invalid return: " + response.retorno);
                        else
                        {
                            Android.App.Application.SynchronizationContext.Post((_) =>
                            {
                                // The server's remaining turn count replaces the local one, and it
                                // is persisted so other screens read the new value.
                                usuario.personagem.turnos = response.turnos;
                                loginHelper.SetUsuario(usuario, true);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                // ClearTop brings an existing EmployeesActivity back to the top
                                // and removes the activities above it, this one included.
                                Intent intent = new Intent(this, typeof(EmployeesActivity));
                                intent.SetFlags(ActivityFlags.ClearTop);
                                StartActivity(intent);
                            }, null);
                        }
                    }
                    catch (Exception)
                    {
                        // Covers bad JSON, a null response and any reply other than "ok" or
                        // "unauthorized".
                        Android.App.Application.SynchronizationContext.Post((arg) =>
                        {
                            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try Again", (_, e) =>
                            {
                                // Retrying runs the whole request again with the same ids. The
                                // button stays hidden and the loader keeps spinning.
                                this.asyncDemitirFuncionario(id_empresa, id_funcionario);
                            });
                            builder.SetNegativeButton("Cancel", (_, e) =>
                            {
                                this.Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Stores the user as JSON under "savedUsuario", the key OnCreate reads when the activity
        /// is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                string savedUsuarioJSON = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuarioJSON);
            }
        }
    }
}
