/*
 * Shows player rankings on two tabs, patrimony and cash, each backed by its own fragment in
 * fragmentContainer. After the usual restore-or-redirect of the signed-in user, the tab buttons
 * swap fragments, and a simulated click selects the patrimony tab.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using System;

namespace PriteMex.Activities
{
    [Activity(Label = "RankingsActivity")]
    public class RankingsActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_ranking);
            loginHelper = new LoginHelper(this);
            // A saved user is put back into LoginHelper before GetUsuario, so recreation keeps the
            // saved copy. Without any user the screen hands over to MainActivity.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario", null);
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(Newtonsoft.Json.JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();
            if (usuario == null)
            {
                Intent intent = new Intent(this, typeof(MainActivity));
                StartActivity(intent);
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            Button patrimonyBtn = FindViewById<Button>(Resource.Id.patrimonyBtn);
            Button cashBtn = FindViewById<Button>(Resource.Id.cashBtn);
    
            closeBtn.Click += delegate
                 {
                     closeBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                     Finish();
                 };

            // The chosen tab turns bold and the other turns normal. A new fragment instance then
            // replaces whatever is in fragmentContainer, built from the shared loginHelper and
            // usuario.
            patrimonyBtn.Click += delegate
            {
                patrimonyBtn.SetTypeface(null, TypefaceStyle.Bold);
                cashBtn.SetTypeface(null, TypefaceStyle.Normal);
                
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragmentContainer, new RankingPatrimonyListFragment(loginHelper, usuario)).Commit();
            };

            cashBtn.Click += delegate
            {
                patrimonyBtn.SetTypeface(null, TypefaceStyle.Normal);
                cashBtn.SetTypeface(null, TypefaceStyle.Bold);
                
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragmentContainer, new RankingCashListFragment(loginHelper, usuario)).Commit();
            };
            
            // PerformClick runs the patrimony handler above, so the first view is the patrimony
            // ranking. It runs on every recreation too, so that tab is selected again.
            patrimonyBtn.PerformClick();
        }
        
        /// <summary>
        /// Uses the same savedUsuario JSON key that OnCreate reads.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                var serializedUsuario = Newtonsoft.Json.JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", serializedUsuario);
            }
        }
    }
}
