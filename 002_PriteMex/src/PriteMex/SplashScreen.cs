using System.Globalization;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Views;
using PriteMex.Helpers;
using PriteMex.Models;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace PriteMex
{
    /// <summary>
    /// Launcher entry point. NoHistory drops it from the back stack once it starts the next
    /// activity.
    /// </summary>
    [Activity(Theme = "@style/SplashTheme", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Lets the window draw the system bar backgrounds itself.
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            // AppCenter
            AppCenter.Start("YOUR_APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));
        }

        /// <summary>
        /// Routing runs on every resume, not only on create. The culture is set first so that later
        /// number formatting uses the PT-BR separators.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            // Como esta foi a primeira activity a ser aberta pelo xamarin, vamos dar uma olada
            // se a configuracao de idioma esta correta para evitar problemas como separador de decimais
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture =
            new CultureInfo("PT-BR");

            //Verificar se usuario ja esta logado
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this.Application);
            // Any non-empty stored UsuarioJson counts as logged in. It is loaded into LoginHelper
            // before HomeActivity opens.
            if (prefs.GetString("UsuarioJson", "") != "")
            {
                // ja esta logado, avancar para activity padrao
                LoginHelper loginHelper = new LoginHelper(this);
                loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(prefs.GetString("UsuarioJson", "")), false);
                // No clear-task flags here; NoHistory alone keeps this splash off the back stack.
                StartActivity(new Intent(this, typeof(Activities.HomeActivity)));
            }
            else
            {
                //Se nao esta logado, ir pra tela de login
                this.StartActivity(new Intent(this, typeof(MainActivity)));
            }
        }
    }
}
