/*
 * Lets the player set the markup of each product in one product type, either one product at a time
 * or all of them at once through the adapter's general slider. The type arrives as JSON in the
 * "json" extra, is edited in place by the adapter callbacks, and goes back to the caller as JSON
 * under the same key when the player confirms. The signed-in user is restored from saved state the
 * same way the other activities do it, and is only used to send the player to MainActivity when no
 * one is signed in.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    /// <summary>
    /// AdjustPan pans the window so the focused markup field stays visible above the keyboard,
    /// without resizing the list.
    /// </summary>
    [Activity(Label = "EmployeesRestockerFunctionMarkupItemsActivity", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class EmployeesRestockerFunctionMarkupItemsActivity : AppCompatActivity
    {
        private Button confirmBtn;

        private LoginHelper loginHelper;
        private Usuario usuario;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_restocker_function_markup_items);

            loginHelper = new LoginHelper(this);
            if (savedInstanceState != null)
            {
                string savedUsuarioJSON = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJSON != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJSON), true);
                }
            }

            usuario = loginHelper.GetUsuario();
            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            ImageView closeBtn = base.FindViewById<ImageView>(Resource.Id.closeBtn);
            TextView tipoProdutoText = base.FindViewById<TextView>(Resource.Id.text_cargo);
            ListView productsList = base.FindViewById<ListView>(Resource.Id.produtos);
            confirmBtn = base.FindViewById<Button>(Resource.Id.confirmBtn);

            closeBtn.Click += (_, __) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                this.Finish();
            };

            string jsonTipoProdutos = this.Intent.GetStringExtra("json");
            TipoProduto tipoProdutos = JsonConvert.DeserializeObject<TipoProduto>(jsonTipoProdutos);
            tipoProdutoText.Text = "Products - " + tipoProdutos.dtipo_produto;

            EmployeesRestockerFunctionMarkupItemsAdapter adapter = new EmployeesRestockerFunctionMarkupItemsAdapter(this, tipoProdutos, tipoProdutos.produtos);
            // The general slider overwrites every product's margin with the same value, and
            // NotifyDataSetChanged redraws the rows to match.
            adapter.OnGeneralSliderChanged+= (margem)=>
            {
                foreach (Produto produto in tipoProdutos.produtos)
                {
                    produto.margem_produto = margem;
                }
                
                adapter.NotifyDataSetChanged();
            };

            // Shared by every row. With pos 0 and then pos 1, the call for 0 applies and sets the
            // flag, and the call for 1 is skipped and clears it, so only every other callback is
            // applied.
            bool handled = false;
            adapter.OnItemChanged += (pos, margemStr) => {

                if (!handled)
                {
                    Produto produto = tipoProdutos.produtos[pos];
                    // Text that does not parse, such as an empty field, sets the margin to 0.
                    if (!float.TryParse(margemStr, out float margemProduto))
                    {
                        margemProduto = 0;
                    }


                    produto.margem_produto = margemProduto;

                    handled = true;
                }
                else
                {
                    handled = false;
                }

            };

            productsList.Adapter = adapter;

            
            // The edited margins are returned only through Confirm; closing with closeBtn finishes
            // without setting a result.
            confirmBtn.Click += (_, __) =>
            {
                Intent result = new Intent();
                result.PutExtra("json", JsonConvert.SerializeObject(tipoProdutos));
                this.SetResult(Result.Ok, result);
                
                this.Finish();
            };
        }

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
