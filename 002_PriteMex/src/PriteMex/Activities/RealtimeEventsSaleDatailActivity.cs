/*
 * Shows the details of one sale, which arrives as JSON in the "saleJson" intent extra. The screen
 * shows a product photo, an HTML summary line, the round and time, and a list of the sale's
 * installments. First comes the same user restore and MainActivity redirect as the other screens,
 * although here the user is only kept so it can be saved with the instance state. The close button
 * fades slightly and closes the activity.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Bumptech.Glide;
using PriteMex.Adapters;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Microcharts;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "RealtimeEventsSaleDatailActivity")]
    public class RealtimeEventsSaleDatailActivity : AppCompatActivity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.RealtimeEventsSaleDatail);

            loginHelper = new LoginHelper(this);
            if (savedInstanceState != null)
            {
                var savedUsuarioJson = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJson != null)
                {
                    var savedUsuario = JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson);
                    // The user restored from the saved-state bundle is given to the login helper
                    // so that GetUsuario below finds it.
                    loginHelper.SetUsuario(savedUsuario, save: true); // bypass just for sure no new api interaction will be made
                }
            }

            usuario = loginHelper.GetUsuario();
            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            ImageView foto = FindViewById<ImageView>(Resource.Id.foto);
            TextView dvenda = FindViewById<TextView>(Resource.Id.dvenda);
            TextView rodada = FindViewById<TextView>(Resource.Id.rodada);
            TextView datareg = FindViewById<TextView>(Resource.Id.datareg);
            ListView listview = FindViewById<ListView>(Resource.Id.listview);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // The caller must supply "saleJson"; the code below reads the sale's fields directly.
            var sale = JsonConvert.DeserializeObject<VendaEmpresa>(Intent.GetStringExtra("saleJson"));

            // Glide loads the photo only when the sale has a file name; otherwise the image view
            // keeps its layout content.
            if (sale.nome_foto != null)
            {
                Glide.With(this)
                     .Load("https://uploads.example/products/" + sale.nome_foto)
                     .Into(foto);
            }

            // Example: quantidade 3, vr_total 30, vr_unitario 10 and 2 parcelas give "Sale of 3x
            // <strong>name</strong> by $30.00 ($10.00 each) in 2 installments on …", with the
            // amounts in the current culture's currency format. A quantity of 1 leaves out "each",
            // and only exactly one installment leaves out the installment part.
            var dvendaStr = "Sale of " + sale.quantidade.ToString()
                + "x <strong>" + sale.dproduto + "</strong> by "+sale.vr_total.ToString("C2") 
                + (sale.quantidade > 1 ? " (" + sale.vr_unitario.ToString("C2") + " each)" : "" ) 
                + (sale.parcelas.Count == 1 ? "" : " in " + sale.parcelas.Count.ToString() + " installments on " + sale.dforma_pagto);
            // Html.FromHtml with flags exists from API level 24 (N); older devices use the
            // one-argument form. Both render the <strong> tag as bold text.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                dvenda.TextFormatted = Android.Text.Html.FromHtml(dvendaStr, FromHtmlOptions.ModeLegacy);
            }
            else
            {
                dvenda.TextFormatted = Android.Text.Html.FromHtml(dvendaStr);
            }


            // The time zone is adjusted before formatting, and only the hour and minute are shown,
            // in 24-hour form.
            sale.datareg = DateTimeHelper.AdjustTimeZone(sale.datareg);
            rodada.Text = "Round " + sale.rodada.ToString();
            datareg.Text = sale.datareg.ToString("HH:mm");

            // Each installment in sale.parcelas becomes one row in the list.
            listview.Adapter = new RealtimeEventsSaleInstallmentAdapter(this, sale.parcelas);
        }

        /**
         * Save loginHelper usuario state
         */
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Serialize the Usuario object to JSON and save it in the Bundle
            if (usuario != null)
            {
                var usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }
    }
}
