/*
 * Shows a company's bills to receive in tabbed pages, with no actions on them. OnCreate restores
 * or loads the logged-in user, wires the views and calls asyncGetEmpresaContasAReceber, which runs
 * the request on a worker thread and posts all UI changes to the main thread. On success it stores
 * the returned balance in the shared usuario, saves it through loginHelper and builds a fresh page
 * adapter. OnStart fills the header from the same cached user, and OnSaveInstanceState serializes
 * that user so it can be restored.
 */
using System;
using Android.App;
using PriteMex.Models;
using PriteMex.Helpers;
using Android.Content;
using PriteMex.Api;
using Newtonsoft.Json;
using System.Collections.Generic;
using Android.Widget;
using Android.OS;
using PriteMex.Adapters;
using Google.Android.Material.Tabs;
using AndroidX.ViewPager.Widget;
using Android.Views.Animations;
using Android.Views;

namespace PriteMex.Activities
{
  [Activity(Label = "FinancesReceivableBillsActivity")]
  public class FinancesReceivableBillsActivity : Activity
  {
    LoginHelper loginHelper;
    Usuario usuario;
    ProgressBar loader;
    TabLayout tabLayout;
    ViewPager viewPager;

    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);

      // Create your application here
      SetContentView(Resource.Layout.ReceivableBills);

      loginHelper = new LoginHelper(this);

      // The restored user is handed to loginHelper before GetUsuario, so the recreated screen
      // reads it.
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

      // With no user, the screen goes to MainActivity and closes; the return stops the request
      // from starting.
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
        var animation = new AlphaAnimation(1f, 0.8f);
        closeBtn.StartAnimation(animation);

        // Closing just finishes this activity and returns to whatever is below it in the task.
        Finish();
      };

      asyncGetEmpresaContasAReceber(usuario.empresa.id_empresa);
    }

    public async void asyncGetEmpresaContasAReceber(int id_empresa)
    {
      await System.Threading.Tasks.Task.Run(() => 
      {
        GameApi gameApi = new GameApi();
        // The wait on .Result blocks only the worker thread started by Task.Run.
        string result = gameApi.GetEmpresaContasAReceber(usuario, loginHelper, id_empresa).Result;

        // The response is ignored if the activity is already closing.
        if (!IsFinishing)
        {
          try 
          {
            var anon = new
            {
              retorno = "",
              dinheiro = (double)0,
              contas_a_receber = new List<ContasAReceber>()
            };

            var response = JsonConvert.DeserializeAnonymousType(result, anon);

            // Clears the stored user and opens MainActivity for a result. This class defines no
            // OnActivityResult, so returning from it does not trigger a reload.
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
              Android.App.Application.SynchronizationContext.Post(_ => 
              {
                // Only the loader is hidden; the pager and tabs keep the visibility set by the
                // layout.
                loader.Visibility = ViewStates.Gone;

                usuario.empresa.dinheiro = response.dinheiro;
                loginHelper.SetUsuario(usuario, true);

                // A new adapter is built on every successful load, so a retry replaces all pages.
                viewPager.Adapter = new FinancesReceivableBillsPageAdapter(this, response.contas_a_receber);
                tabLayout.SetupWithViewPager(viewPager);
              }, null);
            }
            else
            {
              // An unknown retorno falls to the catch and shows the retry dialog.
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
                // Retry repeats the request for the same company id.
                asyncGetEmpresaContasAReceber(id_empresa);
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

    protected override void OnSaveInstanceState(Bundle outState)
    {
      base.OnSaveInstanceState(outState);

      if (usuario != null)
      {
        // Saved as JSON under savedUsuario, matching the key OnCreate reads.
        var savedUsuario = JsonConvert.SerializeObject(usuario);
        outState.PutString("savedUsuario", savedUsuario);
      }
    }

    protected override void OnStart()
    {
      base.OnStart();

      TextView operationsCounterText = FindViewById<TextView>(Resource.Id.operationsCounterText);
      TextView turnsText = FindViewById<TextView>(Resource.Id.turnsText);
      TextView balanceText = FindViewById<TextView>(Resource.Id.balanceText);
      TextView balanceTypeText = FindViewById<TextView>(Resource.Id.balanceTypeText);

      // Values come from the cached user, so the balance shown is the one stored when OnStart ran,
      // not the one this screen's response later saves.
      operationsCounterText.Text = usuario.rodada.ToString();
      turnsText.Text = usuario.personagem.turnos.ToString();
      balanceText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999d, false, "$ ");
      balanceTypeText.Text = "Business $";
    }
  }
}
