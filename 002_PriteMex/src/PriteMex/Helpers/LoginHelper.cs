/*
 * Holds the signed-in user in a static field, so every LoginHelper instance reads and writes the
 * same user. SetUsuario can also save that user as JSON in the default shared preferences under
 * "UsuarioJson". Clearing stores an empty string there instead. The Activity is used only to reach
 * the application's preferences.
 */
using Android.App;
using Android.Content;
using Android.Preferences;
using PriteMex.Activities;
using PriteMex.Api;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Helpers
{
    public class LoginHelper
    {
        private Activity _context;

        /// <summary>
        /// Static, so a user set through one helper is visible through any other.
        /// </summary>
        private static Usuario _usuario { get; set; }

        public LoginHelper(Activity context)
        {
            _context = context;
        }

        public Usuario GetUsuario()
        {
            return _usuario;
        }

        public void SetUsuario(Usuario usuario, bool save = true)
        {
            // The in-memory user is replaced even when save is false.
            _usuario = usuario;

            if (save)
            {
                ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(_context.Application).Edit();

                if (usuario != null)
                    editor.PutString("UsuarioJson", JsonConvert.SerializeObject(usuario));
                else
                    editor.PutString("UsuarioJson", "");

                // Commit writes synchronously before returning.
                editor.Commit();
            }
        }

        public bool TryRefreshToken()
        {
            GameApi gameApi = new GameApi();
            // Passes the cached user and this helper to GameApi, which decides the result.
            return gameApi.TryRefreshToken(_usuario, this);
        }

        public void ClearUsuario()
        {
            SetUsuario(null);
        }
    }
}
