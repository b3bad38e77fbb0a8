/*
 * Shows the player's menu, with avatar, equipped border, names, guest-specific buttons and app
 * version, plus navigation to characters, registration, rankings, the inventory dialog and logout.
 * OnCreate restores the user from the saved bundle into LoginHelper and redirects to MainActivity
 * when none exists. It derives the avatar image from an equipped "Avatars" item before choosing
 * between that image and an initials-based fallback. The two ImageView fields are kept so
 * setEquippedCosmetic and unSetEquippedCosmetic can later restyle the avatar and border in place.
 * OnStart refreshes the round, turn and money header on each start.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System.Linq;

namespace PriteMex.Activities
{
    [Activity(Label = "MenuActivity")]
    public class MenuActivity : AppCompatActivity
    {
        /// <summary>
        /// OnStart dereferences it without a check; that holds because an activity finished inside
        /// OnCreate does not reach OnStart.
        /// </summary>
        Usuario usuario;
        /// <summary>
        /// Avatar picture; its background also carries the colour for "hex" borders.
        /// </summary>
        ImageView avatarImg;
        /// <summary>
        /// Overlay for image borders; cleared whenever a colour border or no border is shown.
        /// </summary>
        ImageView avatarBorderImg;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_main);
            NestedScrollView mainLinearLayout = FindViewById<NestedScrollView>(Resource.Id.mainLinearLayout);

            // The menu section is added to the shared scroll view before any of its views are
            // looked up.
            View sectionMenu = ((LayoutInflater)this.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.section_menu, null);
            mainLinearLayout.AddView(sectionMenu);

            LoginHelper loginHelper = new LoginHelper(this);

            // Retrieve the saved instance state
            if (savedInstanceState != null)
            {
                // Check if there is a saved instance state for the usuario object
                string savedUsuarioJson = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJson != null)
                {
                    Usuario savedUsuario = JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson);
                    // Pushing the restored user into LoginHelper makes the GetUsuario call below
                    // return it.
                    loginHelper.SetUsuario(savedUsuario, true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // Check if user is authenticated
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }
            else
            {
                // Check avatar cosmetic
                if (usuario.personagem.inventario.Any(x => x.item.dtipo_cosmetico == "Avatars" && x.equipped == 1))
                {
                    // Any guarantees that FirstOrDefault finds a match here. The equipped avatar's
                    // valor_efeito is appended to the item asset path and stored on
                    // personagem.avatar, so the avatar block below loads it instead of the
                    // initials fallback.
                    usuario.personagem.avatar = "https://assets.example/items/" + usuario.personagem.inventario.FirstOrDefault(x => x.item.dtipo_cosmetico == "Avatars" && x.equipped == 1).item.valor_efeito;
                }
            }

            ImageView backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
            avatarImg = FindViewById<ImageView>(Resource.Id.avatarImg);
            avatarBorderImg = FindViewById<ImageView>(Resource.Id.avatarBorderImg);
            TextView username = FindViewById<TextView>(Resource.Id.username);
            TextView characterName = FindViewById<TextView>(Resource.Id.characterName);
            Button checkOptionsTb = FindViewById<Button>(Resource.Id.checkOptionsTb);
            Button charactersBtn = FindViewById<Button>(Resource.Id.charactersBtn);
            Button registerBtn = FindViewById<Button>(Resource.Id.registerBtn);
            Button rankingsBtn = FindViewById<Button>(Resource.Id.rankingsBtn);
            Button inventoryBtn = FindViewById<Button>(Resource.Id.inventoryBtn);
            Button logoutBtn = FindViewById<Button>(Resource.Id.logoutBtn);
            TextView versionTb = FindViewById<TextView>(Resource.Id.versionTb);

            backBtn.Click += delegate
            {
                backBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // Avatar
            if (usuario.personagem.avatar == null)
            {
                // Fallback avatar keyed by the first two letters of the character's first name in
                // lower case, so a name starting "Ab" gives "ab". Substring needs a name of at
                // least two characters.
                var avatarMinName = usuario.personagem.nome.ToLower().Substring(0, 2);
                var avatar = "https://i0.wp.com/cdn.auth0.com/avatars/" + avatarMinName + ".png?ssl=1";
                Glide.With(this).Load(avatar).Transform(new RoundedCorners(10)).Into(avatarImg);
            }
            else
            {
                var avatar = usuario.personagem.avatar;
                Glide.With(this).Load(avatar).Transform(new RoundedCorners(10)).Into(avatarImg);
            }

            // Border
            if (usuario.personagem.inventario.Any(x => x.item.dtipo_cosmetico == "Borders" && x.equipped == 1))
            {
                // Any guarantees a match, so FirstOrDefault is not null here. Only the "hex" and
                // "img" effect types change the views; any other type leaves the layout defaults.
                ItemCosmetico equippedBorder = usuario.personagem.inventario.FirstOrDefault(x => x.item.dtipo_cosmetico == "Borders" && x.equipped == 1).item;

                if (equippedBorder.tipo_efeito == "hex")
                {
                    avatarBorderImg.SetImageResource(0);
                    avatarImg.SetBackgroundResource(Resource.Drawable.round_border);
                    // Color.ParseColor takes a colour string such as "#RRGGBB" and throws on one
                    // it cannot parse. The border image was cleared above so that only this colour
                    // shows.
                    avatarImg.SetBackgroundColor(Color.ParseColor(equippedBorder.valor_efeito));

                } else if (equippedBorder.tipo_efeito == "img")
                {
                    // An image border is drawn in avatarBorderImg, so the avatar's background is
                    // cleared to keep only the overlay visible.
                    avatarImg.SetBackgroundResource(0);
                    Glide.With(this).Load("https://assets.example/items/" + usuario.personagem.inventario.FirstOrDefault(x => x.item.dtipo_cosmetico == "Borders" && x.equipped == 1).item.valor_efeito).Into(avatarBorderImg);
                }
            }
            else
            {
                // No equipped border: clear the overlay and leave only the round_border
                // background.
                avatarBorderImg.SetImageResource(0);
                avatarImg.SetBackgroundResource(0);
                avatarImg.SetBackgroundResource(Resource.Drawable.round_border);
            }

            // Guests get a register button instead of characters and inventory; any other is_guest
            // value counts as a full account.
            if (usuario.is_guest == 1)
            {
                charactersBtn.Visibility = ViewStates.Gone;
                inventoryBtn.Visibility = ViewStates.Gone;
                registerBtn.Visibility = ViewStates.Visible;
            } else
            {
                charactersBtn.Visibility = ViewStates.Visible;
                inventoryBtn.Visibility = ViewStates.Visible;
                registerBtn.Visibility = ViewStates.Gone;
            }

            characterName.Text = usuario.personagem.nome + " " + usuario.personagem.sobrenome;
            username.Text = usuario.usuario;

            charactersBtn.Click += delegate
            {
                charactersBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Intent intent = new Intent(this, typeof(ChooseCharacterActivity));
                intent.PutExtra("showChooseCharacterBtns", true);
                this.StartActivity(intent);
            };

            registerBtn.Click += delegate
            {
                registerBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Intent intent = new Intent(this, typeof(RegisterActivity));
                intent.PutExtra("is_guest", 1);
                this.StartActivity(intent);
            };

            rankingsBtn.Click += delegate
            {
                rankingsBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Intent intent = new Intent(this, typeof(RankingsActivity));
                this.StartActivity(intent);
            };

            inventoryBtn.Click += delegate
            {
                inventoryBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                // Profile Fragment
                CharacterProfileFragment profileFragment = new CharacterProfileFragment(this, usuario.personagem.id_personagem, usuario.personagem.nome + " " + usuario.personagem.sobrenome, usuario.usuario, loginHelper, null);
                // Shown through the SupportFragmentManager that this AppCompatActivity provides,
                // under the tag "characterProfileFragment".
                profileFragment.Show(SupportFragmentManager, "characterProfileFragment");
            };

            logoutBtn.Click += delegate
            {
                logoutBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                // The stored user is cleared before navigating. NewTask with ClearTask then
                // empties the back stack, so MainActivity is the only activity left and Back
                // cannot return to the menu.
                loginHelper.ClearUsuario();
                Intent intent = new Intent(this, typeof(MainActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                this.StartActivity(intent);
            };

            // Set bottom system version text
            var appVersion = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
            versionTb.Text = "Version " + appVersion;
        }

        /// <summary>
        /// Saves the user as JSON under "savedUsuario", the key OnCreate reads when the activity is
        /// recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                // Convert the usuario object to JSON
                string usuarioJson = JsonConvert.SerializeObject(usuario);
                // Save the JSON string as an extra in the outState bundle
                outState.PutString("savedUsuario", usuarioJson);
            }
        }

        /// <summary>
        /// Runs on every start, so the header shows the current round, turns and money after
        /// returning from other screens.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView roundCount = FindViewById<TextView>(Resource.Id.roundCount);
            TextView stepCount = FindViewById<TextView>(Resource.Id.stepCount);
            TextView accountValue = FindViewById<TextView>(Resource.Id.accountValue);

            roundCount.Text = usuario.rodada.ToString();
            stepCount.Text = usuario.personagem.turnos.ToString();
            accountValue.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, 99999);
        }

        /// <summary>
        /// Restyles the header for a newly equipped item without reloading the user. "Borders"
        /// items switch between an image overlay ("img") and a background colour ("hex"), matching
        /// the OnCreate branches, and "Avatars" items load their asset into avatarImg. Other
        /// cosmetic types and effect kinds are ignored.
        /// </summary>
        public void setEquippedCosmetic(ItemCosmetico item)
        {
            if (item.dtipo_cosmetico == "Borders")
            {
                if (item.tipo_efeito == "img")
                {
                    avatarImg.SetBackgroundResource(0);
                    // This load appends a "?v=2" query to the asset path, which the OnCreate
                    // border load does not.
                    Glide.With(this).Load("https://assets.example/items/" + item.valor_efeito + "?v=2").Into(avatarBorderImg);

                } else if (item.tipo_efeito == "hex")
                {
                    avatarBorderImg.SetImageResource(0);
                    avatarImg.SetBackgroundResource(Resource.Drawable.round_border);
                    avatarImg.SetBackgroundColor(Color.ParseColor(item.valor_efeito));
                }
            }
            else if (item.dtipo_cosmetico == "Avatars")
            {
                Glide.With(this).Load("https://assets.example/items/" + item.valor_efeito).Transform(new RoundedCorners(10)).Into(avatarImg);
            }
        }

        /// <summary>
        /// Reverses setEquippedCosmetic: a removed border restores the plain round_border state,
        /// and a removed avatar falls back to the same initials image OnCreate uses.
        /// personagem.avatar is not changed here.
        /// </summary>
        public void unSetEquippedCosmetic(ItemCosmetico item)
        {
            if (item.dtipo_cosmetico == "Borders")
            {
                avatarBorderImg.SetImageResource(0);
                avatarImg.SetBackgroundResource(0);
                avatarImg.SetBackgroundResource(Resource.Drawable.round_border);
            }
            else if (item.dtipo_cosmetico == "Avatars")
            {
                var avatarMinName = usuario.personagem.nome.ToLower().Substring(0, 2);
                var avatar = "https://i0.wp.com/cdn.auth0.com/avatars/" + avatarMinName + ".png?ssl=1";
                Glide.With(this).Load(avatar).Transform(new RoundedCorners(10)).Into(avatarImg);
            }
        }
    }
}
