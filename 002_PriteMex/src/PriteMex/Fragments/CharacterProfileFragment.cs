using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Android.Material.BottomSheet;
using Microcharts.Droid;
using Android.OS;
using PriteMex.Models;
using PriteMex.Api;
using PriteMex.Helpers;
using Newtonsoft.Json;
using Bumptech.Glide.Load.Resource.Bitmap;
using Bumptech.Glide;
using System.Threading.Tasks;
using PriteMex.Adapters;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.Slider;
using Microcharts;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using PriteMex.Activities;
using Android.App;
using Android.Views.Animations;

namespace PriteMex.Fragments
{
    /// <summary>
    /// Bottom sheet for a character profile. In RankingsActivity it lists the character's
    /// businesses, each opening a BusinessProfileFragment. In MenuActivity it shows the editable
    /// cosmetic inventory and mirrors changes onto the menu's avatar. Any other host gets neither
    /// list nor preview set up here.
    /// </summary>
    class CharacterProfileFragment : BottomSheetDialogFragment
    {
        /// <summary>
        /// The Activity passed in serves Glide, the update dialog and relogin. The fragment's
        /// Activity property serves adapters, host checks and the load dialog.
        /// </summary>
        private Activity context;
        private LoginHelper loginHelper;
        private int id_personagem;
        private string nome_personagem;
        private string nome_usuario;
        private ProgressBar playerLoader;
        /// <summary>
        /// When set, drawn in place of the equipped item of the same cosmetic type.
        /// </summary>
        private ItemCosmetico cosmetic_preview;
        /// <summary>
        /// Created on the first load in RankingsActivity; later loads only swap its items.
        /// </summary>
        private CharacterProfileAdapter characterProfileAdapter;
        /// <summary>
        /// Created on the first load in MenuActivity; later loads only swap its items, so its
        /// handlers are attached once.
        /// </summary>
        private InventoryAdapter inventoryAdapter;
        private RecyclerView recyclerView;
        private List<Empresa> empresas;
        private List<InventarioItem> inventarioItems;
        /// <summary>
        /// Row selected in the inventory; null until the first row click, which also enables the
        /// equip button.
        /// </summary>
        private InventarioItem item;
        private LinearLayout itemPreviewLayout;
        private LinearLayout itemPreviewSection;
        private TextView inventoryEmptyText;
        private TextView itemNameText;
        private TextView itemIdText;
        private TextView itemCategoryNameText;
        private TextView itemDescriptionText;
        private Button equipItemBtn;
        private ImageView avatarImg;
        private ImageView coverImg;
        private ImageView avatarBorderImg;

        /// <summary>
        /// Android recreates fragments through this constructor. The recreated instance has no
        /// loginHelper, so OnCreateView dismisses it.
        /// </summary>
        public CharacterProfileFragment() { }

        /// <summary>
        /// nome_personagem needs at least two characters, since its first two letters, lowercased,
        /// pick the default avatar. "Hero" gives "he".
        /// </summary>
        public CharacterProfileFragment(Activity context, int id_personagem, string nome_personagem,
            string nome_usuario, LoginHelper loginHelper, ItemCosmetico cosmetic_preview=null)
        {
            this.context = context;
            this.id_personagem = id_personagem;
            this.nome_personagem = nome_personagem;
            this.nome_usuario = nome_usuario;
            this.cosmetic_preview = cosmetic_preview;
            this.loginHelper = loginHelper;
        }

        /// <summary>
        /// Binds the views, draws the default avatar from the name initials and starts the load. A
        /// nome_personagem shorter than two characters throws here.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_player_profile, container, false);

            // Without loginHelper there is no session to query with. DismissAllowingStateLoss
            // still works after state has been saved. A view is returned anyway because
            // OnCreateView must produce one.
            if (loginHelper == null)
            {
                DismissAllowingStateLoss();
                return view;
            }

            // Get avatar image
            avatarImg = view.FindViewById<ImageView>(Resource.Id.playerAvatarImg);

            // Get cover image
            coverImg = view.FindViewById<ImageView>(Resource.Id.playerCoverImg);

            // Get avatar border image
            avatarBorderImg = view.FindViewById<ImageView>(Resource.Id.playerAvatarBorderImg);

            // Get player name
            TextView playerNameText = view.FindViewById<TextView>(Resource.Id.playerNameText);

            // Get player username
            TextView playerUserNameText = view.FindViewById<TextView>(Resource.Id.playerUserNameText);

            // Get preview item layout
            itemPreviewLayout = view.FindViewById<LinearLayout>(Resource.Id.itemPreviewLayout);

            // Get item preview section
            itemPreviewSection = view.FindViewById<LinearLayout>(Resource.Id.itemPreviewSection);

            // Get inventory empty text
            inventoryEmptyText = view.FindViewById<TextView>(Resource.Id.inventoryEmptyText);

            // Get item name text
            itemNameText = view.FindViewById<TextView>(Resource.Id.itemNameText);

            // Get item id text
            itemIdText = view.FindViewById<TextView>(Resource.Id.itemIdText);

            // Get item category name text
            itemCategoryNameText = view.FindViewById<TextView>(Resource.Id.itemCategoryNameText);

            // Get item description text
            itemDescriptionText = view.FindViewById<TextView>(Resource.Id.itemDescriptionText);

            // Get item equip button
            equipItemBtn = view.FindViewById<Button>(Resource.Id.equipItemBtn);

            // Get player bar loader
            playerLoader = view.FindViewById<ProgressBar>(Resource.Id.playerLoader);

            // Find recyclerview
            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);

            // Set player name
            playerNameText.Text = nome_personagem;

            // Set player username
            playerUserNameText.Text = nome_usuario;

            // Get avatar initials
            var avatarInitials = nome_personagem.ToLower().Substring(0, 2);

            // Load player avatar
            Glide.With(context).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + avatarInitials + ".png?ssl=1").Transform(new RoundedCorners(10)).Into(avatarImg);

            // Get data
            asyncGetPersonagemInfo();

            // The load posts its UI work to the main thread, so none of it runs before this view
            // is returned.
            return view;
        }


        /**
         * Get personagem info
         */
        public async void asyncGetPersonagemInfo()
        {
            // Fire-and-forget. The blocking request runs on a pool thread, and all view work is
            // posted back through Application.SynchronizationContext. If the fragment is being
            // removed when the reply arrives, nothing is shown, not even an error.
            await Task.Run(() =>
            {
                // Instantiate new api
                GameApi gameApi = new GameApi();

                // Query personagem
                string result = gameApi.GetRankingPersonagemInfo(loginHelper.GetUsuario(), loginHelper, id_personagem).Result;

                // Update UI from background thread with SynchronizationContext
                if (!IsRemoving)
                {
                    // A body that fails to deserialize, or a retorno other than "ok", ends in the
                    // retry dialog.
                    try
                    {
                        // Declare response
                        var definition = new { retorno = String.Empty, personagem = new Personagem(), empresas = new List<Empresa> { } };

                        // Deserialize response
                        var response = JsonConvert.DeserializeAnonymousType(result, definition);

                        // Check if status is OK
                        if (response.retorno != "ok") { throw new System.Exception("Invalid return: " + response.retorno); }

                        // Post SynchronizationContext
                        Application.SynchronizationContext.Post(_ =>
                        {
                            // Hide loader
                            playerLoader.Visibility = ViewStates.Gone;

                            // Set empresas
                            this.empresas = response.empresas;

                            // Set inventario items
                            this.inventarioItems = response.personagem.inventario;

                            // Other equipped types are drawn first and the preview last, so the
                            // preview takes the slot of its own type. E.g. an equipped border and
                            // avatar plus a previewed avatar show that border and the previewed
                            // avatar. Unlike the business profile, Avatars items stay in this
                            // inventory.
                            if (cosmetic_preview != null)
                            {
                                // Check if inventario has items
                                if (inventarioItems.Any())
                                {
                                    // Instantiate a list of equipped cosmetic items in users inventory
                                    List<InventarioItem> equipped_cosmetics = inventarioItems.Where(x => x.equipped == 1 && x.item.id_tipo_cosmetico != cosmetic_preview.id_tipo_cosmetico).ToList();

                                    // Loop through users equipped inventory items
                                    equipped_cosmetics.ForEach(x => {

                                        // Set equipped inventory item cosmetic
                                        setEquippedCosmetic(x.item);

                                    });

                                }

                                // Set equipped cosmetic
                                setEquippedCosmetic(cosmetic_preview);

                            }
                            else { 

                                // Check if inventario has items
                                if (inventarioItems.Any())
                                {

                                    // Instantiate a list of equipped cosmetic items in users inventory
                                    List<InventarioItem> equipped_cosmetics = inventarioItems.Where(x => x.equipped == 1).ToList();

                                    // Loop through users equipped inventory items
                                    equipped_cosmetics.ForEach(x => {

                                        // Set equipped inventory item cosmetic
                                        setEquippedCosmetic(x.item);

                                    });

                                }

                            }



                            // Show ranking or menu content
                            if (Activity is RankingsActivity)
                            {

                                // Hide preview layout
                                itemPreviewLayout.Visibility = ViewStates.Gone;

                                // Check if adapter exists
                                if (characterProfileAdapter == null) {

                                    // Init adapter
                                    characterProfileAdapter = new CharacterProfileAdapter(Activity, response.personagem, this.empresas);

                                    // Init layout manager
                                    recyclerView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));

                                    // Set recyclerview with adapter
                                    recyclerView.SetAdapter(characterProfileAdapter);

                                    // Handle row click
                                    characterProfileAdapter.OnRowClick += (int pos) =>
                                    {

                                        // Get empresa
                                        Empresa empresaClick = empresas[pos];

                                        // Show business profile
                                        new BusinessProfileFragment(Activity, empresaClick, loginHelper, null).Show(Activity.SupportFragmentManager, "businessProfileFragment");

                                    };

                                }
                                else { 

                                    // Update adapted items
                                    characterProfileAdapter.UpdateItems(empresas);

                                    // Update data
                                    characterProfileAdapter.NotifyDataSetChanged();

                                }

                            }
                            else if(Activity is MenuActivity)
                            {

                                // Show preview layout
                                itemPreviewLayout.Visibility = ViewStates.Visible;

                                // Hide item preview if inventory is empty
                                if (!inventarioItems.Any())
                                {

                                    // Hide preview section
                                    itemPreviewSection.Visibility = ViewStates.Gone;

                                    // Show inventory empty text                            
                                    inventoryEmptyText.Visibility = ViewStates.Visible;

                                }
                                else {

                                    // Show preview section
                                    itemPreviewSection.Visibility = ViewStates.Visible;

                                    // Hide inventory empty text
                                    inventoryEmptyText.Visibility = ViewStates.Gone;

                                }

                                // Check if adapter exists
                                if (inventoryAdapter == null)
                                {
                                    // Define adapter
                                    inventoryAdapter = new InventoryAdapter(Activity, inventarioItems);

                                    // Init layout manager
                                    recyclerView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));

                                    // Set recyclerview with adapter
                                    recyclerView.SetAdapter(inventoryAdapter);

                                    // Add on row click handler
                                    inventoryAdapter.OnRowClick += (int pos) =>
                                    {

                                        // Enable button if its diasabled
                                        equipItemBtn.Enabled = true;

                                        // Get item
                                        item = inventarioItems[pos];

                                        // Set preview values
                                        itemNameText.Text = item.item.dcosmetico;
                                        // E.g. id_inventario_item 42 shows as "#42".
                                        itemIdText.Text = "#" + item.id_inventario_item.ToString();
                                        itemCategoryNameText.Text = item.item.dtipo_cosmetico;
                                        itemDescriptionText.Text = item.item.descricao_cosmetico;

                                        // Set active item
                                        inventoryAdapter.SetActiveItem(item);

                                        // Update data
                                        inventoryAdapter.NotifyDataSetChanged();

                                        // Change button
                                        if (item.equipped == 0)
                                        {
                                            // equipped is 0 or 1. The label and Activated state
                                            // mirror it, so the next tap does the opposite.
                                            equipItemBtn.Text = "Equip";
                                            equipItemBtn.Activated = false;
                                            equipItemBtn.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.White)));
                                        }
                                        else
                                        {
                                            equipItemBtn.Text = "Unequip";
                                            equipItemBtn.Activated = true;
                                            equipItemBtn.SetTextColor(Color.White);
                                        }

                                    };

                                    // Override equip click
                                    equipItemBtn.Click += (e, i) => 
                                    {

                                        // Check if cosmetic with same cosmetic type is already equipped
                                        if (item.equipped == 0)
                                        {
                                            
                                            // Check if is a unique cosmetic
                                            if (item.item.unique == 1)
                                            {
                                                // Instantiate a list of similar cosmetic items in users inventory
                                                List<InventarioItem> similar_cosmetics = inventarioItems.Where(x => x.item.dtipo_cosmetico == item.item.dtipo_cosmetico).ToList();

                                                // Loop through similar cosmetic items and unset as equipped
                                                similar_cosmetics.ForEach(x => { x.equipped = 0; });
                                            }

                                            // Set as equipped
                                            item.equipped = 1;

                                            // Change button
                                            equipItemBtn.Text = "Unequip";
                                            // By now a unique item has cleared the flag of every
                                            // item of its type, itself included, so at most one of
                                            // that type stays equipped. The cast to MenuActivity
                                            // below holds because this handler is only attached
                                            // while the host is MenuActivity.
                                            equipItemBtn.Activated = true;
                                            equipItemBtn.SetTextColor(Color.White);

                                            // Update data
                                            inventoryAdapter.NotifyDataSetChanged();

                                            // Set item preview
                                            setEquippedCosmetic(item.item);

                                            // Set equipped item on player avatar
                                            ((MenuActivity)Activity).setEquippedCosmetic(item.item);
                                        }
                                        else
                                        {
                                            // Set as unequipped
                                            item.equipped = 0;

                                            // Change button
                                            equipItemBtn.Text = "Equip";
                                            // this.inventarioItems is
                                            // response.personagem.inventario. The personagem
                                            // stored in the user below therefore already carries
                                            // the flags changed here.
                                            equipItemBtn.Activated = false;
                                            equipItemBtn.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.White)));

                                            // Update data
                                            inventoryAdapter.NotifyDataSetChanged();

                                            // Unset item preview
                                            unSetEquippedCosmetic(item.item);

                                            // Unset equipped item on player avatar
                                            ((MenuActivity)Activity).unSetEquippedCosmetic(item.item);
                                        }

                                        // Add pressed effect
                                        equipItemBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                                        // Update in inventory
                                        asyncUpdateInventarioItens(inventarioItems, response.personagem.id_personagem);

                                        // Get usuario
                                        Usuario usuario = loginHelper.GetUsuario();

                                        // Set personagem
                                        usuario.personagem = response.personagem;

                                        // Update login helper
                                        loginHelper.SetUsuario(usuario, true);

                                    };

                                }
                                else {

                                    // Update adapted items
                                    inventoryAdapter.UpdateItems(inventarioItems);

                                    // Update data
                                    inventoryAdapter.NotifyDataSetChanged();

                                }
                                
                            }

                        }, null);

                    }
                    catch (System.Exception)
                    {
                        // Posted because the dialog must be built and shown on the main thread. It
                        // uses the host Activity.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            // Instantiate an alert dialog builder
                            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(Activity);

                            // Title 
                            alert.SetTitle("Warning!");

                            // Set cancelable to false
                            alert.SetCancelable(false);

                            // Error text
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");

                            // Try again
                            alert.SetPositiveButton("Try again", (sender, s) => { asyncGetPersonagemInfo(); });

                            // Cancel
                            alert.SetNegativeButton("Cancel", (sender, x) => { Dismiss(); });

                            // Not cancelable, so the user must retry or close the sheet. A retry
                            // reruns the whole load, and adapters already created are refilled
                            // rather than rebuilt, so handlers are not attached twice.
                            alert.Show();

                        }, null);

                    }

                }

            });
        }


        /**
         * Update inventario items
         */
        public async void asyncUpdateInventarioItens(List<InventarioItem> itens, int id_personagem)
        {
            // Sends the whole inventory for the character. The IsFinishing check is on the host
            // activity, so a reply is handled even after this sheet closes while the activity
            // lives. "unauthorized" clears the stored user and opens MainActivity with
            // RESULT_RELOGIN. Other non-"ok" replies show a retry dialog whose Cancel finishes the
            // host activity. A retry resends the same list object, including any later edits.
            await Task.Run(() =>
            {
                // Instantiate new api
                GameApi gameApi = new GameApi();

                // Update inventario items
                string result = gameApi.UpdateInventarioItens(loginHelper.GetUsuario(), loginHelper, itens, id_personagem, null).Result;

                // Check if activity is finishing
                if (!context.IsFinishing)
                {

                    // Update UI from background thread
                    try
                    {

                        // Declare response
                        var definition = new { retorno = String.Empty, personagem = 0, inventario = new List<InventarioItem> { } };

                        // Deserialize response
                        var response = JsonConvert.DeserializeAnonymousType(result, definition);

                        // Check if return is unauthorized
                        if (response.retorno == "unauthorized")
                        {

                            // Post SynchronizationContext
                            Application.SynchronizationContext.Post(_ =>
                            {

                                // Clear user data
                                loginHelper.ClearUsuario();

                                // Navigate to login page
                                StartActivityForResult(new Intent(context, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);

                            }, null);

                        }
                        // Check if return is OK
                        else if (response.retorno != "ok") { throw new System.Exception("Retorno inválido: " + response.retorno); }
                      

                    }
                    catch (System.Exception)
                    {
                        // Post SynchronizationContext
                        Application.SynchronizationContext.Post(_ =>
                        {

                            // Instantiate a new alert dialog
                            AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(context);

                            // Title text
                            alert.SetTitle("Warning!");

                            // Set cancelable to false
                            alert.SetCancelable(false);

                            // Body text
                            alert.SetMessage("Unable to get data (Cod 01). Please, verify your connection and try again. If persists, contact us.");

                            // Try again button
                            alert.SetPositiveButton("Try Again", (sender, i) => { asyncUpdateInventarioItens(itens, id_personagem); });

                            // Cancel button
                            alert.SetNegativeButton("Cancel", (sender, x) => { context.Finish(); });

                            // Render alert
                            alert.Show();

                        }, null);
                    }

                }

            });
        }


        /**
         * SetEquippedCosmetic
         */
        public void setEquippedCosmetic(ItemCosmetico item)
        {
            // Check which type of cosmetic profile is getting set
            if (item.dtipo_cosmetico == "Borders")
            {

                // Check which kind of effect is active
                if (item.tipo_efeito == "img")
                {

                    // Remove avatar background
                    avatarImg.SetBackgroundResource(0);

                    // Render image
                    Glide.With(context).Load("https://uploads.cdn.example/cosmeticos/" + item.valor_efeito + "?v=2").Into(avatarBorderImg);


                }
                else if (item.tipo_efeito == "hex")
                {

                    // Unset avatar border
                    avatarBorderImg.SetImageResource(0);

                    // Set avatar background
                    avatarImg.SetBackgroundResource(Resource.Drawable.player_avatar_img_background);

                    // Set cosmetic background
                    avatarImg.SetBackgroundColor(Color.ParseColor(item.valor_efeito));

                }

            }
            else if (item.dtipo_cosmetico == "Covers")
            {

                // Check which kind of effect is active
                if (item.tipo_efeito == "img")
                {

                    // Render image
                    Glide.With(context).AsDrawable().Load("https://uploads.cdn.example/cosmeticos/" + item.valor_efeito).Transform(new GranularRoundedCorners(40, 40, 0, 0)).Into(coverImg);

                }
                else if (item.tipo_efeito == "hex")
                {

                    // Set cosmetic background
                    coverImg.SetColorFilter(Color.ParseColor(item.valor_efeito));

                }

            }
            else if (item.dtipo_cosmetico == "Avatars")
            {


                // Render image
                Glide.With(context).Load("https://uploads.cdn.example/cosmeticos/" + item.valor_efeito).Transform(new RoundedCorners(10)).Into(avatarImg);


            }

        }

        /**
         * UnSetEquippedCosmetic
         */
        public void unSetEquippedCosmetic(ItemCosmetico item)
        {
            // Check which type of cosmetic profile is getting set
            if (item.dtipo_cosmetico == "Borders")
            {
                // Unset avatar border
                avatarBorderImg.SetImageResource(0);

                // Remove avatar background
                avatarImg.SetBackgroundResource(0);

                // Restore default avatar background
                avatarImg.SetBackgroundResource(Resource.Drawable.player_avatar_img_background);

            }
            else if (item.dtipo_cosmetico == "Covers")
            {

                // Remove cover
                coverImg.SetImageResource(0);

            }
            else if (item.dtipo_cosmetico == "Avatars")
            {

                // Get avatar initials
                var avatarInitials = nome_personagem.ToLower().Substring(0, 2);

                // Load player avatar
                Glide.With(context).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + avatarInitials + ".png?ssl=1").Transform(new RoundedCorners(10)).Into(avatarImg);

            }

        }
    }
}
