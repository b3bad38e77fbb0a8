/*
 * Shows a company's bills to pay in tabbed pages and lets the user pay one. OnCreate restores or
 * loads the logged-in user, wires the views and starts asyncGetEmpresaContasAPagar. That method
 * fetches the bills on a worker thread and posts all UI work back to the main thread. A payment
 * goes from the page adapter's PayBtnClick through a PerformOperationFragment confirmation to
 * asyncPagarContaEmpresa, and its success refreshes the header and reloads the list. The usuario
 * field is shared state: successful responses write the new balance into it and save it through
 * loginHelper, and OnSaveInstanceState serializes it so OnCreate can restore it.
 */
using System;
using Android.App;
using PriteMex.Models;
using PriteMex.Helpers;
using Android.Content;
using PriteMex.Api;
using Newtonsoft.Json;
using System.Collections.Generic;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;
using AndroidX.ViewPager.Widget;
using Android.Widget;
using PriteMex.Fragments;
using Android.OS;
using PriteMex.Adapters;
using Android.Views;
using Google.Android.Material.Tabs;
using Android.Views.Animations;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using PriteMex.Enums;

namespace PriteMex.Activities
{
  [Activity(Label = "FinancesPayableBillsActivity")]
  public class FinancesPayableBillsActivity : AppCompatActivity
  {
    LoginHelper loginHelper;
    Usuario usuario;
    ProgressBar loader;
    TabLayout tabLayout;
    ViewPager viewPager;
    /// <summary>
    /// turnsText and balanceText are kept as fields, assigned in OnStart, so a successful payment
    /// can refresh the header without looking the views up again.
    /// </summary>
    TextView turnsText;
    TextView balanceText;
    /// <summary>
    /// Null until the first successful load; once set, later loads without a reselectTab update the
    /// existing pages in place instead of rebuilding them.
    /// </summary>
    FinancesPayableBillsPageAdapter adapter;

    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);

      // Create your application here
      SetContentView(Resource.Layout.PayableBills);

      loginHelper = new LoginHelper(this);

      // A saved copy of the user is pushed into loginHelper before GetUsuario, so after the
      // activity is recreated the restored state is what the screen reads.
      if (savedInstanceState != null)
      {
        string savedUsuario = savedInstanceState.GetString("savedUsuario");

        if (savedUsuario != null)
        {
          var objectUsuario = JsonConvert.DeserializeObject<Usuario>(savedUsuario);
          loginHelper.SetUsuario(objectUsuario, true);
        }
      }

      usuario = loginHelper.GetUsuario();

      // Without a logged-in user the screen cannot load anything, so it hands over to MainActivity
      // and closes; the return keeps the view wiring and the request below from running.
      if (usuario == null)
      {
        Intent intent = new Intent(this, typeof(MainActivity));
        StartActivity(intent);
        Finish();
        return;
      }

      var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
      loader = FindViewById<ProgressBar>(Resource.Id.loaderProgress);
      tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
      viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);

      closeBtn.Click += (e, i) => 
      {
        // Brief fade from full to 80% opacity as tap feedback before navigating back.
        var animation = new AlphaAnimation(1f, 0.8f);
        closeBtn.StartAnimation(animation);

        OnBackPressed();
      };

      asyncGetEmpresaContasAPagar(usuario.empresa.id_empresa);
    }

    /// <summary>
    /// async void, so callers cannot await it and results arrive only through the posted UI
    /// callbacks. reselectTab is set only by OnActivityResult after a relogin, and it forces a
    /// fresh adapter plus a jump back to that tab.
    /// </summary>
    public async void asyncGetEmpresaContasAPagar(int id_empresa, int? reselectTab = null)
    {
      await System.Threading.Tasks.Task.Run(() => 
      {
        GameApi gameApi = new GameApi();
        // The wait on .Result blocks only the worker thread started by Task.Run, so the UI thread
        // stays free.
        string result = gameApi.GetEmpresaContasAPagar(usuario, loginHelper, id_empresa).Result;

        // If the activity is closing by the time the request returns, the response is dropped and
        // no UI is touched.
        if (!IsFinishing)
        {
          try 
          {
            // Only a shape template for DeserializeAnonymousType; the response's own values fill
            // the result.
            var anon = new
            {
              retorno = "",
              dinheiro = (double)0,
              contas_a_pagar = new List<ContasAPagar>(),
              assistente_financeiro = false
            };

            var response = JsonConvert.DeserializeAnonymousType(result, anon);

            // A rejected session clears the stored user and opens MainActivity for a result, and
            // OnActivityResult reloads when it comes back with Result.Ok.
            if (response.retorno == "unauthorized")
            {
              Android.App.Application.SynchronizationContext.Post(_ => 
              {
                loginHelper.ClearUsuario();

                Intent intent = new Intent(this, typeof(MainActivity));
                StartActivityForResult(intent, RequestActivityResults.RESULT_RELOGIN);
              }, null);
            }
            else if (response.retorno == "ok")
            {
              // Every view change is posted to the main thread because this code runs on a worker
              // thread.
              Android.App.Application.SynchronizationContext.Post(_ => 
              {
                loader.Visibility = ViewStates.Gone;
                viewPager.Visibility = ViewStates.Visible;
                tabLayout.Visibility = ViewStates.Visible;

                usuario.empresa.dinheiro = response.dinheiro;
                loginHelper.SetUsuario(usuario, true);

                // Rebuild when there is no adapter yet or after a relogin; otherwise take the
                // in-place update below so the current page is kept.
                if (adapter == null || reselectTab.HasValue)
                {
                  adapter = new FinancesPayableBillsPageAdapter(this, response.contas_a_pagar, response.assistente_financeiro);

                  viewPager.Adapter = adapter;
                  tabLayout.SetupWithViewPager(viewPager);

                  adapter.CardAssistantClick += () => 
                  {
                    Intent intent = new Intent(this, typeof(FinancesPayableAssistantActivity));
                    StartActivityForResult(intent, RequestActivityResults.RESULT_RELOGIN);
                  };

                  adapter.PayBtnClick += (conta) => 
                  {
                    // A set rodada_pagto marks the bill as already paid, so the payment dialog is
                    // not opened.
                    if (conta.rodada_pagto != null)
                    {
                      Toast.MakeText(this, "This bill has already been paid.", ToastLength.Short).Show();
                      return;
                    }

                    // The fragment receives the bill value and the current business balance; the
                    // remaining string arguments are passed as display text.
                    var fragment = new PerformOperationFragment(this, usuario, "Pay bill", EnumTipoRegistro.Pagar, conta.valor, usuario.empresa.dinheiro, "Business Balance", "Legal Person", "Cash");

                    fragment.Show(SupportFragmentManager, "performOperation");

                    fragment.OnConfirm += () => 
                    {
                      fragment.Dismiss();

                      // The loader replaces the pages while the payment runs, and the reload after
                      // a successful payment makes them visible again.
                      loader.Visibility = ViewStates.Visible;
                      viewPager.Visibility = ViewStates.Gone;
                      tabLayout.Visibility = ViewStates.Gone;

                      asyncPagarContaEmpresa(conta.id_conta);
                    };
                  };

                  // Restores the tab the user had open before the relogin; false skips the scroll
                  // animation.
                  if (reselectTab != null)
                  {
                    viewPager.SetCurrentItem(reselectTab.Value, false);
                  }
                }
                else 
                {
                  // Relies on each page's ListView being tagged with its position index, and on
                  // contas_a_pagar being indexed by the same position. For example, page 1 gets
                  // response.contas_a_pagar[1].contas_a_pagar.
                  var payableBillsAdapter = (viewPager.FindViewWithTag(viewPager.CurrentItem) as ListView).Adapter as FinancesPayableBillsAdapter;

                  payableBillsAdapter.UpdateItems(response.contas_a_pagar[viewPager.CurrentItem].contas_a_pagar);
                  payableBillsAdapter.NotifyDataSetChanged();

                  // The page adapter also gets the new groups, so pages not on screen pick them up
                  // when shown.
                  adapter.UpdateItems(response.contas_a_pagar);
                  adapter.NotifyDataSetChanged();
                }
              }, null);
            }
            else
            {
              // Any other retorno goes to the catch and shows the same retry dialog as a parse
              // failure.
              throw new Exception("Invalid return: " + response.retorno);
            }
          }
          catch (Exception) 
          {
            // The catch covers only parsing and branch selection. The posted callbacks run later
            // on the main thread, outside this try.
            Android.App.Application.SynchronizationContext.Post(_ => 
            {
              var alert = new AlertDialog.Builder(this);

              alert.SetTitle("Warning!");
              alert.SetCancelable(false);
              alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
              alert.SetPositiveButton("Try Again", (sender, e) =>
              {
                // Retry omits reselectTab, so an existing adapter is updated in place.
                asyncGetEmpresaContasAPagar(id_empresa);
              });
              alert.SetNegativeButton("Cancel", (sender, e) =>
              {
                Finish();
              });

              alert.Show();
            }, null);
          }
        }
      });
    }

    /// <summary>
    /// Sends the payment for one bill of the user's company, and the server's retorno picks which
    /// dialog or refresh follows.
    /// </summary>
    public async void asyncPagarContaEmpresa(int id_conta)
    {
      await System.Threading.Tasks.Task.Run(() => 
      {
        GameApi gameApi = new GameApi();
        string result = gameApi.PagarContaEmpresa(usuario, loginHelper, usuario.empresa.id_empresa, id_conta).Result;

        if (!IsFinishing)
        {
          try 
          {
            // dinheiro is read as float here but as double in the bill list response.
            var anon = new
            {
              retorno = "",
              empresa = new Empresa(),
              dinheiro = (float)0,
              turnos = 0
            };

            var response = JsonConvert.DeserializeAnonymousType(result, anon);

            if (response.retorno == "unauthorized")
            {
              Android.App.Application.SynchronizationContext.Post(_ => 
              {
                loginHelper.ClearUsuario();

                Intent intent = new Intent(this, typeof(MainActivity));
                StartActivityForResult(intent, RequestActivityResults.RESULT_RELOGIN);
              }, null);
            }
            else if (response.retorno == "conta-invalida")
            {
              // For conta-invalida, dinheiro-insuficiente and turno-insuficiente, the dialog
              // offers only Cancel, which closes the screen.
              Android.App.Application.SynchronizationContext.Post(_ => 
              {
                var alert = new AlertDialog.Builder(this);

                alert.SetTitle("Warning!");
                alert.SetCancelable(false);
                alert.SetMessage("The selected bill is no longer avalaible.");
                alert.SetNegativeButton("Cancel", (sender, e) =>
                {
                  Finish();
                });

                alert.Show();
              }, null);
            }
            else if (response.retorno == "dinheiro-insuficiente")
            {
              Android.App.Application.SynchronizationContext.Post(_ => 
              {
                var alert = new AlertDialog.Builder(this);

                alert.SetTitle("Warning!");
                alert.SetCancelable(false);
                alert.SetMessage("You don't have enough money.");
                alert.SetNegativeButton("Cancel", (sender, e) =>
                {
                  Finish();
                });

                alert.Show();
              }, null);
            }
            else if (response.retorno == "turno-insuficiente")
            {
              Android.App.Application.SynchronizationContext.Post(_ => 
              {
                var alert = new AlertDialog.Builder(this);

                alert.SetTitle("Warning!");
                alert.SetCancelable(false);
                alert.SetMessage("You don't have enough turns.");
                alert.SetNegativeButton("Cancel", (sender, e) =>
                {
                  Finish();
                });

                alert.Show();
              }, null);
            }
            else if (response.retorno == "ok")
            {
              Android.App.Application.SynchronizationContext.Post(_ => 
              {
                // The server returns the new balance and turns, which are stored and saved before
                // the header texts captured in OnStart are updated.
                usuario.empresa.dinheiro = response.dinheiro;
                usuario.personagem.turnos = response.turnos;
                loginHelper.SetUsuario(usuario, true);

                turnsText.Text = usuario.personagem.turnos.ToString();
                balanceText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999d, false, "$ ");

                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                // Reloads without reselectTab, so the existing adapter is updated in place and the
                // user stays on the same tab.
                asyncGetEmpresaContasAPagar(usuario.empresa.id_empresa);
              }, null);
            }
            else
            {
              throw new Exception("Invalid return: " + response.retorno);
            }
          }
          catch (Exception) 
          {
            Android.App.Application.SynchronizationContext.Post(_ => 
            {
              var alert = new AlertDialog.Builder(this);

              alert.SetTitle("Warning!");
              alert.SetCancelable(false);
              alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
              alert.SetPositiveButton("Try Again", (sender, e) =>
              {
                // Retry resends the same bill id.
                asyncPagarContaEmpresa(id_conta);
              });
              alert.SetNegativeButton("Cancel", (sender, e) =>
              {
                Finish();
              });

              alert.Show();
            }, null);
          }
        }
      });
    }

    protected override void OnStart()
    {
      base.OnStart();

      // Header values come from the cached usuario, so they show the last saved state, not a fresh
      // request.
      TextView operationsCounterText = FindViewById<TextView>(Resource.Id.operationsCounterText);
      turnsText = FindViewById<TextView>(Resource.Id.turnsText);
      balanceText = FindViewById<TextView>(Resource.Id.balanceText);
      TextView balanceTypeText = FindViewById<TextView>(Resource.Id.balanceTypeText);

      operationsCounterText.Text = usuario.rodada.ToString();
      turnsText.Text = usuario.personagem.turnos.ToString();
      balanceText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999d, false, "$ ");
      balanceTypeText.Text = "Business $";
    }

    public override void OnBackPressed()
    {
      // Back returns to FinancesActivity, and ClearTop closes any activities above an existing
      // instance of it in the task.
      Intent intent = new Intent(this, typeof(FinancesActivity));
      intent.SetFlags(ActivityFlags.ClearTop);
      StartActivity(intent);
    }

    protected override void OnSaveInstanceState(Bundle outState)
    {
      base.OnSaveInstanceState(outState);

      if (usuario != null)
      {
        // The whole user is serialized as JSON under savedUsuario, the key OnCreate reads back.
        var savedUsuario = JsonConvert.SerializeObject(usuario);
        outState.PutString("savedUsuario", savedUsuario);
      }
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
      // Only a successful return from the relogin flow reloads; other results leave the screen as
      // it is.
      if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
      {
        loader.Visibility = ViewStates.Visible;
        viewPager.Visibility = ViewStates.Gone;
        tabLayout.Visibility = ViewStates.Gone;

        // Passing the selected tab position forces a new adapter and reselects that tab once the
        // data arrives.
        asyncGetEmpresaContasAPagar(usuario.empresa.id_empresa, tabLayout.SelectedTabPosition);
      }
    }
  }
}
