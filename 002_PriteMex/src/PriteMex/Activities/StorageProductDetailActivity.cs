/*
 * Shows read-only details of a stored product that is passed as JSON in the "productJson" extra,
 * after making sure a signed-in user exists. On start it fills the shared header with the user's
 * round, turns and company money. The user is saved to the instance state as JSON, so a recreated
 * activity can restore the session before reading it.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using Bumptech.Glide;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "StorageProductDetailActivity")]
    public class StorageProductDetailActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The detail layout is inflated into the shared base layout's scroll container.
            SetContentView(Resource.Layout.activity_base);
            var nsv = FindViewById<NestedScrollView>(Resource.Id.nsvContainer);
            var view = ((LayoutInflater)GetSystemService(LayoutInflaterService)).Inflate(Resource.Layout.action_storage_product_detail, null, false);
            nsv.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            nsv.AddView(view);

            loginHelper = new LoginHelper(this);

            // A user saved before recreation is restored into LoginHelper first, so GetUsuario
            // below can find it.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // Without a user, it opens MainActivity and stops. The return is needed because the
            // later code and OnStart use usuario.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            var productImage = FindViewById<ImageView>(Resource.Id.productImage);
            var productName = FindViewById<TextView>(Resource.Id.productName);
            var productQualidade = FindViewById<TextView>(Resource.Id.productQuality);
            var productCost = FindViewById<TextView>(Resource.Id.productCost);
            var productStock = FindViewById<TextView>(Resource.Id.productStock);
            var productShowcase = FindViewById<TextView>(Resource.Id.productShowcase);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            var product = JsonConvert.DeserializeObject<Produto>(Intent.GetStringExtra("productJson"));
            // The image view becomes visible only when the product has a photo name to load.
            if (product.nome_foto != null)
            {
                Glide.With(this).Load("https://uploads.example/products/" + product.nome_foto).Into(productImage);
                productImage.Visibility = ViewStates.Visible;
            }
            productName.Text = product.dproduto;
            productQualidade.Text = product.qualidade.ToString("N1");
            // C2 formats the cost as currency with two decimals, following the current culture's
            // currency format.
            productCost.Text = product.vr_un_custo.ToString("C2");
            productStock.Text = product.qtde_estoque.ToString();
            productShowcase.Text = product.qtde_mostruario.ToString();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Written under "savedUsuario", the key that OnCreate reads back after recreation.
            if (usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            var cycle = FindViewById<TextView>(Resource.Id.cicloTxt);
            var turn = FindViewById<TextView>(Resource.Id.turnoTxt);
            var money = FindViewById<TextView>(Resource.Id.dineiroTxt);
            var labelMoney = FindViewById<TextView>(Resource.Id.labelMoney);

            // Reads the round, turns and money from the user loaded in OnCreate, so usuario must
            // be non-null here.
            cycle.Text = usuario.rodada.ToString();
            turn.Text = usuario.personagem.turnos.ToString();
            money.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false);
            labelMoney.Text = "Business $";
        }
    }
}
