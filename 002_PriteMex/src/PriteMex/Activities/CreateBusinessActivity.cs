/*
 * Lets a signed-in user set three search filters (modality, industry and a value range) and then
 * opens an offers screen with them. Each filter card starts a picker activity for a result,
 * passing the current selection as JSON or float extras. OnActivityResult matches the request code
 * (1, 2 or 3), replaces that field and refreshes its summary text. The user is restored from the
 * saved bundle into LoginHelper before being read, and when no user is found the screen sends the
 * user to MainActivity. OnStart fills the shared header with round, turn and money figures from
 * that user.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PriteMex.Activities
{
    [Activity(Label = "CreateBusinessActivity")]
    public class CreateBusinessActivity : Activity
    {
        /// <summary>
        /// Set once in OnCreate from LoginHelper. OnStart reads it without a null check, which
        /// holds because an activity that calls Finish inside OnCreate does not reach OnStart.
        /// </summary>
        Usuario usuario;

        TextView modalityText;
        TextView industryText;
        TextView valueText;

        /// <summary>
        /// Default selection is both modalities. An OK picker result replaces the whole list with
        /// its deserialized JSON, so these entries last only until the first such result.
        /// </summary>
        List<Modalidade> modalities = new List<Modalidade>()
        {
            new Modalidade() { id_modalidade = 1, dmodalidade = "Rent" },
            new Modalidade() { id_modalidade = 2, dmodalidade = "Buy" }
        };

        List<RamoAtividade> industries = new List<RamoAtividade>()
        {
            new RamoAtividade() { id_ramo_atividade = 1, dramo_atividade = "Clothing Store" },
            new RamoAtividade() { id_ramo_atividade = 2, dramo_atividade = "Hardware Store" },
            new RamoAtividade() { id_ramo_atividade = 3, dramo_atividade = "Liquor Store" }
        };

        /// <summary>
        /// Range passed to the value picker and to the offers screen; DisplayValues shows it as
        /// currency.
        /// </summary>
        float minValue = 0;
        float maxValue = 100000;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_main);
            NestedScrollView mainLinearLayout = FindViewById<NestedScrollView>(Resource.Id.mainLinearLayout);

            // The section layout is added into the shared scroll view, so the FindViewById calls
            // below find its views only after AddView.
            View sectionOffer = ((LayoutInflater)this.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.section_offer, null);
            mainLinearLayout.AddView(sectionOffer);

            LoginHelper loginHelper = new LoginHelper(this);

            if (savedInstanceState != null)
            {
                // Check if there is a saved instance state for the usuario object
                string savedUsuarioJson = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJson != null)
                {
                    Usuario savedUsuario = JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson);
                    // The restored user is handed to LoginHelper first so the GetUsuario call
                    // below returns it.
                    loginHelper.SetUsuario(savedUsuario, true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // Check if user is authenticated
            if (usuario == null)
            {
                // Without a user nothing can be shown, so MainActivity is opened and the method
                // returns before any view is wired.
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
            CardView modalityCard = FindViewById<CardView>(Resource.Id.modalityCard);
            CardView industryCard = FindViewById<CardView>(Resource.Id.industryCard);
            CardView valueCard = FindViewById<CardView>(Resource.Id.valueCard);
            modalityText = FindViewById<TextView>(Resource.Id.modalityText);
            industryText = FindViewById<TextView>(Resource.Id.industryText);
            valueText = FindViewById<TextView>(Resource.Id.valueText);
            Button searchOffersBtn = FindViewById<Button>(Resource.Id.searchOffersBtn);

            backBtn.Click += delegate
            {
                backBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // Fill the three summaries from the defaults before any picker returns.
            DisplayModalities();
            DisplayIndustries();
            DisplayValues();

            modalityCard.Click += delegate
            {
                modalityCard.StartAnimation(new AlphaAnimation(1f, 0.8f));

                Intent intent = new Intent(this, typeof(CreateBusinessSelModalityActivity));
                intent.PutExtra("modalitiesJson", JsonConvert.SerializeObject(modalities));

                // Request code 1 routes the picker's answer to the modality branch in
                // OnActivityResult; codes 2 and 3 below do the same for industries and values.
                StartActivityForResult(intent, 1);
            };

            industryCard.Click += delegate
            {
                industryCard.StartAnimation(new AlphaAnimation(1f, 0.8f));

                Intent intent = new Intent(this, typeof(CreateBusinessSelIndustryActivity));
                intent.PutExtra("industriesJson", JsonConvert.SerializeObject(industries));

                StartActivityForResult(intent, 2);
            };

            valueCard.Click += delegate
            {
                valueCard.StartAnimation(new AlphaAnimation(1f, 0.8f));

                Intent intent = new Intent(this, typeof(CreateBusinessSelValueActivity));
                intent.PutExtra("minValue", minValue);
                intent.PutExtra("maxValue", maxValue);

                StartActivityForResult(intent, 3);
            };

            searchOffersBtn.Click += delegate
            {
                searchOffersBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                // The offers screen gets all four current filters and, unlike the pickers, is
                // started without waiting for a result.
                Intent intent = new Intent(this, typeof(CreateBusinessOffersActivity));
                intent.PutExtra("modalitiesJson", JsonConvert.SerializeObject(modalities));
                intent.PutExtra("industriesJson", JsonConvert.SerializeObject(industries));
                intent.PutExtra("minValue", minValue);
                intent.PutExtra("maxValue", maxValue);

                this.StartActivity(intent);
            };
        }

        /// <summary>
        /// Runs each time the activity becomes visible, so the header shows the user's current
        /// round, turns and money after returning from other screens.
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
        /// Joins modality names with " - ", e.g. [Rent, Buy] gives "Rent - Buy"; an empty list
        /// leaves the text empty. The separator is added only once the string already holds a name.
        /// </summary>
        protected void DisplayModalities()
        {
            string showModalities = "";

            foreach (Modalidade modality in modalities)
            {
                if (showModalities != "")
                {
                    showModalities += " - ";
                }

                showModalities += modality.dmodalidade;
            }

            modalityText.Text = showModalities;
        }

        /// <summary>
        /// Same joining as DisplayModalities over industry names: the three defaults give "Clothing
        /// Store - Hardware Store - Liquor Store".
        /// </summary>
        protected void DisplayIndustries()
        {
            string showIndustries = "";

            foreach (RamoAtividade industry in industries)
            {
                if (showIndustries != "")
                {
                    showIndustries += " - ";
                }

                showIndustries += industry.dramo_atividade;
            }

            industryText.Text = showIndustries;
        }

        /// <summary>
        /// "C2" formats with the current culture's currency symbol and two decimals; with the
        /// defaults under en-US this reads "From $0.00 to $100,000.00".
        /// </summary>
        protected void DisplayValues()
        {
            valueText.Text = "From " + minValue.ToString("C2") + " to " + maxValue.ToString("C2");
        }

        /// <summary>
        /// A non-OK result, such as the user backing out of a picker, leaves the current filter
        /// untouched.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Modalities
            if (requestCode == 1 && resultCode == Result.Ok)
            {
                string selectedModalitiesJson = data.GetStringExtra("modalitiesJson");
                modalities = JsonConvert.DeserializeObject<List<Modalidade>>(selectedModalitiesJson);
                DisplayModalities();
            }

            // Industries
            if (requestCode == 2 && resultCode == Result.Ok)
            {
                string selectedIndustriesJson = data.GetStringExtra("industriesJson");
                industries = JsonConvert.DeserializeObject<List<RamoAtividade>>(selectedIndustriesJson);
                DisplayIndustries();
            }

            // Values
            if (requestCode == 3 && resultCode == Result.Ok)
            {
                // A missing extra falls back to 0 for either bound.
                minValue = data.GetFloatExtra("minValue", 0);
                maxValue = data.GetFloatExtra("maxValue", 0);
                DisplayValues();
            }
        }

        /// <summary>
        /// Only the user is written to the bundle, under the key that OnCreate reads back.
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
    }
}
