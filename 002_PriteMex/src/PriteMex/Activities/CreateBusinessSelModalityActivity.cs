/*
 * Lets the player choose rent, buy or both, and returns that choice to the screen that started it.
 * The modality checkboxes are inflated into the shared create_business_list frame, the user is
 * restored from saved state or LoginHelper, and the boxes are pre-checked from the modalitiesJson
 * extra. Apply returns the checked modalities with Result.Ok, while Back finishes without a
 * result.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using System.Collections.Generic;
using System.Linq;

namespace PriteMex.Activities
{
	[Activity(Label = "CreateBusinessSelModalityActivity")]
	public class CreateBusinessSelModalityActivity : Activity
	{
		private Usuario usuario;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.create_business_list);

			NestedScrollView nestedScrollView = FindViewById<NestedScrollView>(Resource.Id.nestedScrollView);
			var layoutInflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
			// Inflated with no parent and attached to the scroll view, so the shared header stays
			// above this screen's body.
			var childView = layoutInflater.Inflate(Resource.Layout.create_business_sel_modality, null);
			nestedScrollView.AddView(childView);

			LoginHelper loginHelper = new LoginHelper(this);

			if (savedInstanceState != null)
			{
				string savedUsuario = savedInstanceState.GetString("savedUsuario");
				if (savedUsuario != null)
					loginHelper.SetUsuario(Newtonsoft.Json.JsonConvert.DeserializeObject<Usuario>(savedUsuario));
			}

			usuario = loginHelper.GetUsuario();
			if (usuario == null)
			{
				StartActivity(new Intent(this, typeof(MainActivity)));
				Finish();
				return;
			}

			ImageView backBtn = FindViewById<ImageView>(Resource.Id.back_btn);
			CheckBox rentChx = FindViewById<CheckBox>(Resource.Id.rent_chx);
			CheckBox buyChx = FindViewById<CheckBox>(Resource.Id.buy_chx);
			Button applyBtn = FindViewById<Button>(Resource.Id.apply_btn);

			backBtn.Click += (e, i) => {
				backBtn.StartAnimation(new global::Android.Views.Animations.AlphaAnimation(1f, 0.8f));
				Finish();
			};

			// Precondition: the starting Intent must carry modalitiesJson as a JSON array of
			// Modalidade.
			var modalitiesJson = Intent.GetStringExtra("modalitiesJson");
			var modalities = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Modalidade>>(modalitiesJson);

			// Id 1 checks rent and id 2 checks buy; other ids have no effect.
			rentChx.Checked = modalities.Any(x => x.id_modalidade == 1);
			buyChx.Checked = modalities.Any(x => x.id_modalidade == 2);

			applyBtn.Click += (e, i) => {
				applyBtn.StartAnimation(new global::Android.Views.Animations.AlphaAnimation(1f, 0.8f));

				// Only the id and a fixed name are sent back, whatever other fields the input had.
				List<Modalidade> selectedModalities = new List<Modalidade>();

				if (rentChx.Checked)
					selectedModalities.Add(new Modalidade { id_modalidade = 1, dmodalidade = "Rent" });

				if (buyChx.Checked)
					selectedModalities.Add(new Modalidade { id_modalidade = 2, dmodalidade = "Buy" });

				// At least one box must be checked; otherwise a dialog is shown and the screen
				// stays open.
				if (selectedModalities.Count == 0)
				{
					var builderDialog = new AlertDialog.Builder(this);
					builderDialog.SetTitle("Warning!");
					builderDialog.SetMessage("Enter at least one modality.");
					builderDialog.SetPositiveButton("OK", (s, a) => { });
					builderDialog.Show();
					return;
				}

				Intent intent = new Intent();
				// Returned under the same key it arrived with, in the same JSON list format.
				intent.PutExtra("modalitiesJson", Newtonsoft.Json.JsonConvert.SerializeObject(selectedModalities));
				SetResult(Result.Ok, intent);

				Finish();
			};
		}

		protected override void OnStart()
		{
			base.OnStart();

			TextView rodadaTv = FindViewById<TextView>(Resource.Id.rodada_txt);
			TextView turnosTv = FindViewById<TextView>(Resource.Id.turnos_txt);
			TextView dinheiroTv = FindViewById<TextView>(Resource.Id.dinheiro_txt);

			// usuario is read without a null check and is assumed to be set by OnCreate.
			rodadaTv.Text = usuario.rodada.ToString();
			turnosTv.Text = usuario.personagem.turnos.ToString();
			dinheiroTv.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, showCents: false);
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			if (usuario != null)
			{
				var savedUsuario = Newtonsoft.Json.JsonConvert.SerializeObject(usuario);
				outState.PutString("savedUsuario", savedUsuario);
			}
		}
	}
}
