/*
 * Shows a two-tab screen for the logged-in player's employees. One button swaps an employees list
 * fragment into the list container and the other swaps in a roles fragment, and the selected tab's
 * text is bolded. The user comes from LoginHelper, after any copy saved in the instance state has
 * been handed back to it. With no user, the screen opens MainActivity and closes. The user is
 * written back as JSON on save so it survives recreation.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.BottomNavigation;
using Newtonsoft.Json;
using Xamarin.Android.Net;

namespace PriteMex.Activities
{
    [Activity(Label = "EmployeesActivity")]
    public class EmployeesActivity : AppCompatActivity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_employees);

            this.loginHelper = new LoginHelper(this);

            // On recreation, the JSON that OnSaveInstanceState stored under "savedUsuario" is
            // given to the helper before GetUsuario reads it.
            if (savedInstanceState != null)
            {
                var savedUsuarioJson = savedInstanceState.GetString("savedUsuario");

                if (savedUsuarioJson != null)
                {
                    this.loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), save: true);
                }
            }

            this.usuario = this.loginHelper.GetUsuario();

            // Returning right after Finish keeps the button wiring below from running for a screen
            // that has no user.
            if (this.usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            Button employeesListBtn = FindViewById<Button>(Resource.Id.employeesListBtn);
            Button rolesListBtn = FindViewById<Button>(Resource.Id.rolesListBtn);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                this.Finish();
            };

            employeesListBtn.Click += (e, i) =>
            {
                employeesListBtn.SetTypeface(null, TypefaceStyle.Bold);
                rolesListBtn.SetTypeface(null, TypefaceStyle.Normal);
                // Each click builds a new fragment, and Replace drops whatever occupied the list
                // container, so switching tabs never stacks fragments.
                this.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.list, new EmployeesListFragment(this.loginHelper, this.usuario)).Commit();
            };

            rolesListBtn.Click += (e, i) =>
            {
                employeesListBtn.SetTypeface(null, TypefaceStyle.Normal);
                rolesListBtn.SetTypeface(null, TypefaceStyle.Bold);
                this.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.list, new EmployeesRolesFragment(this.loginHelper, this.usuario)).Commit();
            };

            // Selects the employees tab at start, including on recreation, so a fresh list
            // fragment replaces any fragment the fragment manager restored.
            employeesListBtn.PerformClick();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (this.usuario != null)
            {
                var usuarioJson = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }
    }
}
