/*
 * Lets the user edit a max_estoque value for each item of a FuncaoCompradorItens object received
 * as JSON and hands the edited object back to the caller. The adapter reports text changes by
 * position, and each change is written straight into the matching item, so the object returned on
 * confirm holds every edit. Closing finishes without setting a result, which leaves Android's
 * default canceled result.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using PriteMex.Adapters;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "EmployeesBuyerFunctionMaxItemsActivity", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class EmployeesBuyerFunctionMaxItemsActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ListView listView;
        Button confirmBtn;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.employees_buyer_function_items_layout);

            loginHelper = new LoginHelper(this);
            if (savedInstanceState != null)
            {
                string savedUsuarioStr = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioStr != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioStr), true);
            }
            // A user saved in the bundle is restored into LoginHelper before being read; with
            // none, the activity returns to MainActivity.
            usuario = loginHelper.GetUsuario();
            if (usuario == null)
            {
                StartActivity(new Android.Content.Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            TextView titulo = FindViewById<TextView>(Resource.Id.titulo);
            listView = FindViewById<ListView>(Resource.Id.listView);
            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            titulo.Text = "Products - " + Intent.GetStringExtra("dcomprador");

            var compradorItens = JsonConvert.DeserializeObject<FuncaoCompradorItens>(Intent.GetStringExtra("json"));

            var adapter = new EmployeesBuyerFunctionMaxItemsAdapter(this, compradorItens.itens);
            listView.Adapter = adapter;
            // pos indexes the same itens list given to the adapter, so the adapter's positions
            // must follow that list's order.
            adapter.OnItemChanged += (pos, quantityStr) =>
            {
                var item = compradorItens.itens[pos];
                // Text that is not a whole number clears the limit: "12" stores 12, while "" or
                // "1.5" stores null.
                if (int.TryParse(quantityStr, out int newQuantity))
                    item.max_estoque = newQuantity;
                else
                    item.max_estoque = null;
            };
            confirmBtn.Click += (e, i) =>
            {
                var intent = new Android.Content.Intent();
                // The whole object, edited items included, goes back under the "json" key it
                // arrived with.
                intent.PutExtra("json", JsonConvert.SerializeObject(compradorItens));
                SetResult(Result.Ok, intent);
                Finish();
            };
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                var usuarioStr = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioStr);
            }
        }
    }
}
