/*
 * Shows a company's profile in a bottom sheet: name, sector, an avatar built from the name's
 * initials, and then, after a background call to the game API, either a metrics list or an
 * editable cosmetics inventory. OnCreateView binds the views and starts asyncGetEmpresaInfo, which
 * parses the reply off the UI thread and posts every view change back through
 * Application.SynchronizationContext. setEquippedCosmetic paints borders, covers and avatars onto
 * the shared image views, both for items loaded as equipped and for items the user equips. Inside
 * BusinessSettingsActivity the equip button toggles flags in the shared inventarioItems list,
 * sends the whole list through asyncUpdateInventarioItens and stores it on the cached user via
 * loginHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.BottomSheet;
using Newtonsoft.Json;
using Color = Android.Graphics.Color;
using PriteMex.Api;
using PriteMex.Adapters;
using PriteMex.Activities;
using Android.Views.Animations;
using Android.Graphics.Drawables;
using Bumptech.Glide.Load.Resource.Bitmap;
using AndroidX.Core.Content;

namespace PriteMex.Fragments
{
    /// <summary>
    /// State lives in fields so the UI-thread callbacks posted from background tasks can reach the
    /// views and the currently selected inventory item.
    /// </summary>
    class BusinessProfileFragment : BottomSheetDialogFragment
    {

        /// <summary>
        /// The activity passed in; Glide loads and the update-path dialogs use it, while the fetch
        /// path uses the fragment's Activity property instead.
        /// </summary>
        Activity context;
        LoginHelper loginHelper;
        ProgressBar businessLoader;
        RecyclerView recyclerView;
        Empresa empresa;
        ImageView avatarImg;
        ImageView coverImg;
        ImageView avatarBorderImg;
        /// <summary>
        /// Optional item painted as if equipped; when set, equipped items of the same cosmetic type
        /// id are skipped so the preview takes their slot.
        /// </summary>
        ItemCosmetico cosmetic_preview;
        InventoryAdapter inventoryAdapter;
        /// <summary>
        /// Inventory without avatars; the adapter, both click handlers and the saved user all share
        /// this one list, so flipping an equipped flag is seen everywhere.
        /// </summary>
        List<InventarioItem> inventarioItems;
        /// <summary>
        /// Row last clicked in the inventory list; the equip button reads and changes this item.
        /// </summary>
        InventarioItem item;
        LinearLayout itemPreviewLayout;
        LinearLayout itemPreviewSection;
        TextView inventoryEmptyText;
        TextView itemNameText;
        TextView itemIdText;
        TextView itemCategoryNameText;
        TextView itemDescriptionText;
        Button equipItemBtn;

        /// <summary>
        /// Built this way, as the platform does when re-creating a fragment, every field stays
        /// null, so OnCreateView finds no company and dismisses at once.
        /// </summary>
        public BusinessProfileFragment()
        {

        }

        /// <summary>
        /// Leaving cosmetic_preview null shows only the items already stored as equipped.
        /// </summary>
        public BusinessProfileFragment(Activity context, Empresa empresa, LoginHelper loginHelper, ItemCosmetico cosmetic_preview = null)
        {
            this.context = context;
            this.empresa = empresa;
            this.loginHelper = loginHelper;
            this.cosmetic_preview = cosmetic_preview;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.BusinessProfileLayout, container, false);

            // Nothing can be bound without a company; DismissAllowingStateLoss does not throw if
            // state is already saved, and a view must still be returned.
            if (empresa == null)
            {
                DismissAllowingStateLoss();
                return view;
            }

            avatarImg = view.FindViewById<ImageView>(Resource.Id.avatarImg);
            coverImg = view.FindViewById<ImageView>(Resource.Id.coverImg);
            avatarBorderImg = view.FindViewById<ImageView>(Resource.Id.imageBorder);
            itemPreviewLayout = view.FindViewById<LinearLayout>(Resource.Id.itemPreviewLayout);
            itemPreviewSection = view.FindViewById<LinearLayout>(Resource.Id.itemPreviewSection);
            inventoryEmptyText = view.FindViewById<TextView>(Resource.Id.inventoryEmptyText);
            itemNameText = view.FindViewById<TextView>(Resource.Id.itemNameText);
            itemIdText = view.FindViewById<TextView>(Resource.Id.itemIdText);
            itemCategoryNameText = view.FindViewById<TextView>(Resource.Id.itemCategoryNameText);
            itemDescriptionText = view.FindViewById<TextView>(Resource.Id.itemDescriptionText);
            equipItemBtn = view.FindViewById<Button>(Resource.Id.equipItemBtn);

            TextView businessName = view.FindViewById<TextView>(Resource.Id.businessName);
            TextView businessSector = view.FindViewById<TextView>(Resource.Id.businessSector);
            businessLoader = view.FindViewById<ProgressBar>(Resource.Id.businessProfileLoader);
            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerViewRanking);

            businessName.Text = empresa.nome_fantasia;
            businessSector.Text = empresa.dramo_atividade;
            // Lowercases the name and keeps its first two characters, e.g. "Acme Corp" gives "ac",
            // which names the default avatar image loaded next.
            string avatarInitials = empresa.nome_fantasia.ToLower().Substring(0, 2);
            Glide.With(this.context).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + avatarInitials + ".png?ssl=1").Transform(new RoundedCorners(10)).Into(avatarImg);
            // Not awaited, so the view is returned at once and the loader stays visible until the
            // reply is handled.
            asyncGetEmpresaInfo();

            return view;
        }

        public async void asyncGetEmpresaInfo()
        {
            // The network call runs on a thread-pool thread, so blocking on .Result stalls that
            // worker rather than the UI.
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string response = gameApi.GetRankingEmpresaInfo(loginHelper.GetUsuario(), loginHelper, empresa.id_empresa).Result;


                // A reply arriving while the fragment is being removed is dropped and no UI work
                // is posted.
                if (!IsRemoving)
                {

                    try
                    {
                        // The anonymous template gives Json.NET the reply's shape; any retorno
                        // other than "ok" becomes an exception so server refusals and bad JSON
                        // reach the same retry dialog.
                        var model = new { retorno = "", metricas = new MetricasEmpresa(), inventario = new List <InventarioItem>() };
                        var response_obj = JsonConvert.DeserializeAnonymousType(response, model);

                        if (response_obj.retorno != "ok")
                        {
                            throw new Exception("Invalid return: " + response_obj.retorno);
                        }

                        // Views may only be touched on the UI thread, so all updates are posted to
                        // the application's synchronization context with response_obj captured.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            businessLoader.Visibility = ViewStates.Gone;

                            //Load inventory
                            inventarioItems = response_obj.inventario.Where(x => x.item.dtipo_cosmetico != "Avatars").ToList();

                            // E.g. with a border and a cover equipped and a cover previewed, only
                            // the stored border is painted, then the preview cover; the match uses
                            // id_tipo_cosmetico, not the type name.
                            if(cosmetic_preview != null)
                            {
                                if (inventarioItems.Any())
                                {
                                    inventarioItems.Where(x => x.equipped == 1 && x.item.id_tipo_cosmetico != cosmetic_preview.id_tipo_cosmetico).ToList().ForEach(delegate (InventarioItem x)
                                    {
                                        setEquippedCosmetic(x.item);
                                    });
                                }

                                setEquippedCosmetic(cosmetic_preview);
                            }
                            else
                            {
                                if (inventarioItems.Any())
                                {
                                    inventarioItems.Where(x => x.equipped == 1).ToList().ForEach(delegate (InventarioItem x)
                                    {
                                        setEquippedCosmetic(x.item);
                                    });
                                }
                            }

                            // Only the settings screen gets the editable inventory; any other host
                            // gets the metrics list in the same RecyclerView.
                            if (Activity is BusinessSettingsActivity)
                            {
                                this.itemPreviewLayout.Visibility = ViewStates.Visible;
                                if (!inventarioItems.Any())
                                {
                                    itemPreviewSection.Visibility = ViewStates.Gone;
                                    inventoryEmptyText.Visibility = ViewStates.Visible;
                                }
                                else
                                {
                                    itemPreviewSection.Visibility = ViewStates.Visible;
                                    inventoryEmptyText.Visibility = ViewStates.Gone;
                                }

                                // Adapter and handlers are created once per fragment; later
                                // fetches only swap the items. The handlers read the
                                // inventarioItems field when they run, so they see a list replaced
                                // by a later fetch.
                                if (inventoryAdapter == null)
                                {
                                    inventoryAdapter = new InventoryAdapter(Activity, inventarioItems);
                                    recyclerView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
                                    recyclerView.SetAdapter(inventoryAdapter);
                                    // pos indexes inventarioItems, so it relies on the adapter
                                    // showing that list in the same order; equipped 0 labels the
                                    // button Equip, any other value Unequip.
                                    inventoryAdapter.OnRowClick += new Action <int>(delegate (int pos)
                                    { 
                                        equipItemBtn.Enabled = true;
                                        item = inventarioItems[pos];
                                        itemNameText.Text = item.item.dcosmetico;
                                        itemIdText.Text = "#" + item.id_inventario_item.ToString();
                                        itemCategoryNameText.Text = item.item.dtipo_cosmetico;
                                        itemDescriptionText.Text = item.item.descricao_cosmetico;
                                        inventoryAdapter.SetActiveItem(item);
                                        inventoryAdapter.NotifyDataSetChanged();
                                        if(item.equipped == 0)
                                        {
                                            equipItemBtn.Text = "Equip";
                                            equipItemBtn.Activated = false;
                                            equipItemBtn.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.backgroundPrimary)));
                                        }
                                        else
                                        {
                                            equipItemBtn.Text = "Unequip";
                                            equipItemBtn.Activated = true;
                                            equipItemBtn.SetTextColor(Color.White);
                                        }
                                    });

                                    // Toggles the selected item's equipped flag, repaints the
                                    // preview, sends the full list to the server and saves it to
                                    // the cached user.
                                    equipItemBtn.Click += new EventHandler(delegate (object sender, EventArgs e)
                                    {
                                        if (item.equipped == 0)
                                        {
                                            // For unique items every item of the same type name is
                                            // unequipped first, the clicked one included, then the
                                            // clicked one is set to 1; e.g. equipping a second
                                            // unique cover unequips the first.
                                            if(item.item.unique == 1)
                                            {
                                                inventarioItems.Where(x => x.item.dtipo_cosmetico == item.item.dtipo_cosmetico).ToList().ForEach(delegate (InventarioItem x)
                                                {
                                                    x.equipped = 0;
                                                });
                                            }

                                            item.equipped = 1;
                                            equipItemBtn.Text = "Unequip";
                                            equipItemBtn.Activated = true;
                                            equipItemBtn.SetTextColor(Color.White);
                                            inventoryAdapter.NotifyDataSetChanged();
                                            setEquippedCosmetic(item.item);
                                        }
                                        else
                                        {
                                            item.equipped = 0;
                                            equipItemBtn.Text = "Equip";
                                            equipItemBtn.Activated = false;
                                            equipItemBtn.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.backgroundPrimary)));
                                            inventoryAdapter.NotifyDataSetChanged();

                                            // Unequipping resets only its category's view: a
                                            // border drops its overlay and gets the shadow
                                            // background back, a cover clears its image, an avatar
                                            // reloads the initials image.
                                            if(item.item.dtipo_cosmetico == "Borders")
                                            {
                                                avatarBorderImg.SetImageResource(0);
                                                avatarImg.SetBackgroundResource(0);
                                                avatarImg.SetBackgroundResource(Resource.Drawable.businessAvatarShadow);
                                            }
                                            else if(item.item.dtipo_cosmetico == "Covers")
                                            {
                                                coverImg.SetImageResource(0);
                                            }
                                            else if (item.item.dtipo_cosmetico == "Avatars")
                                            {
                                                string avatarInitials = empresa.nome_fantasia.ToLower().Substring(0, 2);
                                                Glide.With(this.context).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + avatarInitials + ".png?ssl=1").Transform(new RoundedCorners(10)).Into(avatarImg);
                                            }
                                        }

                                        equipItemBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                                        // The whole list is sent, not just the changed item; the
                                        // call is not awaited, so the user below is saved locally
                                        // before the server answers.
                                        asyncUpdateInventarioItens(inventarioItems, empresa.id_empresa);

                                        // Writing the list onto the company and the company onto
                                        // the cached user keeps other readers of loginHelper in
                                        // step with the new equipped flags.
                                        Usuario usuario = loginHelper.GetUsuario();
                                        empresa.inventario = inventarioItems;
                                        usuario.empresa = empresa;
                                        loginHelper.SetUsuario(usuario, true);
                                    });
                                }
                                else
                                {
                                    // A repeat fetch (e.g. after Try again) reuses the adapter and
                                    // its handlers and only replaces the rows.
                                    inventoryAdapter.UpdateItems(inventarioItems);
                                    inventoryAdapter.NotifyDataSetChanged();
                                }
                            }
                            else
                            {
                                // Outside the settings screen the preview panel is hidden and a
                                // new adapter shows the company with its metrics.
                                this.itemPreviewLayout.Visibility = ViewStates.Gone;
                                BusinessProfileAdapter adapter = new BusinessProfileAdapter(Activity, empresa, response_obj.metricas);
                                recyclerView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
                                recyclerView.SetAdapter(adapter);
                            }
                            
                        }, null);
                    }
                    catch (System.Exception ex)
                    {
                        // Covers failures from the request, parsing and the retorno check; code in
                        // the posted block above runs later on the UI thread, outside this try.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var dialog = new AlertDialog.Builder(Activity);

                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", (sender, s) =>
                            {
                                // Retrying re-runs the whole fetch; with an adapter already in
                                // place only its items are replaced.
                                asyncGetEmpresaInfo();
                            });
                            dialog.SetNegativeButton("Cancel", (sender, x) =>
                            {
                                // Cancel closes only the bottom sheet.
                                Dismiss();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Sends the full inventory for the company; "unauthorized" sends the user to log in again,
        /// any other non-"ok" reply opens a retry dialog, and "ok" does nothing more.
        /// </summary>
        public async void asyncUpdateInventarioItens(List<InventarioItem> itens, int id_empresa)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string response = gameApi.UpdateInventarioItens(loginHelper.GetUsuario(), loginHelper, itens, id_empresa: id_empresa).Result;
                
                // Checks the host activity rather than the fragment, so a reply is still handled
                // after the sheet closes as long as the activity is alive.
                if (!context.IsFinishing)
                {
                    try
                    {
                        var model = new { retorno = "", id_minigame_mgapp = 0 , itens = new List<InventarioItem>() };
                        var response_obj = JsonConvert.DeserializeAnonymousType(response, model);

                        // The stored user is cleared and MainActivity started for result with the
                        // RESULT_RELOGIN code; no exception is thrown, so no dialog appears.
                        if (response_obj.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(context, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response_obj.retorno != "ok")
                        {
                            throw new System.Exception("Retorno inválido: " + response_obj.retorno);
                        }

                    }
                    catch (System.Exception ex)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            // Unlike the fetch path, this dialog is the AndroidX one built on the
                            // stored context.
                            var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(context);

                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data (Cod 01). Please, verify your connection and try again. If persists, contact us.");
                            dialog.SetPositiveButton("Try Again", (sender, i) =>
                            {
                                // Retrying resends the same list object, so equip changes made in
                                // the meantime go along too.
                                asyncUpdateInventarioItens(itens, id_empresa);
                            });
                            dialog.SetNegativeButton("Cancel", (sender, x) =>
                            {
                                // Cancel finishes the whole host activity, not just the sheet.
                                context.Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// dtipo_cosmetico picks the target view and tipo_efeito how to paint it: "img" loads
        /// valor_efeito as a file name under the cosmetics path, "hex" parses it as a color, which
        /// Color.ParseColor rejects with an exception if malformed. Other values leave the views
        /// untouched.
        /// </summary>
        public void setEquippedCosmetic(ItemCosmetico item)
        {
            if(item.dtipo_cosmetico == "Borders")
            {
                if (item.tipo_efeito == "img")
                {
                    // The avatar background is cleared so only the loaded overlay image frames the
                    // avatar.
                    avatarImg.SetBackgroundResource(0);
                    Glide.With(context).Load("https://uploads.cdn.example/cosmeticos/" + item.valor_efeito + "?v=2").Into(avatarBorderImg);
                }
                else if (item.tipo_efeito == "hex")
                {
                    // A color border clears the overlay image and shows the color as the avatar's
                    // background behind it.
                    avatarBorderImg.SetImageResource(0);
                    avatarImg.SetBackgroundResource(Resource.Drawable.businessAvatarShadow);
                    avatarImg.SetBackgroundColor(Color.ParseColor(item.valor_efeito));
                }
            }
            else if (item.dtipo_cosmetico == "Covers")
            {
                if (item.tipo_efeito == "img")
                {
                    // Only the two top corners are rounded, by 40, leaving the bottom edge square.
                    Glide.With(context).AsDrawable().Load("https://uploads.cdn.example/cosmeticos/" + item.valor_efeito).Transform(new GranularRoundedCorners(40.0f, 40.0f, 0.0f, 0.0f)).Into(coverImg);
                }
                else if (item.tipo_efeito == "hex")
                {
                    // A color cover does not replace the cover image; it tints whatever coverImg
                    // already shows through a color filter.
                    coverImg.SetColorFilter(Color.ParseColor(item.valor_efeito));
                }
            }
            else if(item.dtipo_cosmetico == "Avatars")
            {
                // An avatar cosmetic replaces the initials image, keeping the same 10-pixel corner
                // rounding.
                Glide.With(this.context).Load("https://uploads.cdn.example/cosmeticos/" + item.valor_efeito).Transform(new RoundedCorners(10)).Into(avatarImg);
            }
        }
    }
}
