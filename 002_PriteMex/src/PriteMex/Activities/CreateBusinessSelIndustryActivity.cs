/*
 * Lets the player choose which industries to apply and returns that choice to the screen that
 * started it. The industry checkboxes are inflated into the scroll view of the shared
 * create_business_list frame, the user is restored as on the other screens, and the boxes are
 * pre-checked from the industriesJson extra. Apply rebuilds the list from the checked boxes and
 * returns it with Result.Ok under the same extra key, while Back closes without setting a result.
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
	[Activity(Label = "CreateBusinessSelIndustryActivity")]
	public class CreateBusinessSelIndustryActivity : Activity
	{
		private Usuario usuario;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.create_business_list);

			NestedScrollView nestedScrollView = FindViewById<NestedScrollView>(Resource.Id.nestedScrollView);
			var layoutInflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
			// Inflated with no parent and then added to the scroll view, so the shared header and
			// this screen's body live in one layout.
			var childView = layoutInflater.Inflate(Resource.Layout.create_business_sel_industry, null);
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
			CheckBox ferragensChx = FindViewById<CheckBox>(Resource.Id.ferragens_chx);
			CheckBox roupasChx = FindViewById<CheckBox>(Resource.Id.roupas_chx);
			CheckBox bebidasChx = FindViewById<CheckBox>(Resource.Id.bebidas_chx);
			Button applyBtn = FindViewById<Button>(Resource.Id.apply_btn);

			backBtn.Click += (e, i) => {
				backBtn.StartAnimation(new global::Android.Views.Animations.AlphaAnimation(1f, 0.8f));
				Finish();
			};

			// Precondition: the starting Intent must carry industriesJson as a JSON array of
			// RamoAtividade.
			var industriesJson = Intent.GetStringExtra("industriesJson");
			var industries = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RamoAtividade>>(industriesJson);

			// Ids are fixed in code (1 clothing, 2 hardware, 3 liquor); entries with other ids are
			// ignored, and a duplicate only checks the same box again.
			roupasChx.Checked = industries.Any(x => x.id_ramo_atividade == 1);
			ferragensChx.Checked = industries.Any(x => x.id_ramo_atividade == 2);
			bebidasChx.Checked = industries.Any(x => x.id_ramo_atividade == 3);

			applyBtn.Click += (e, i) => {
				applyBtn.StartAnimation(new global::Android.Views.Animations.AlphaAnimation(1f, 0.8f));

				// Rebuilt from scratch with fixed names, so any other fields on the incoming items
				// are not passed back.
				List<RamoAtividade> selectedIndustries = new List<RamoAtividade>();

				if (roupasChx.Checked)
					selectedIndustries.Add(new RamoAtividade { id_ramo_atividade = 1, dramo_atividade = "Clothing Store" });

				if (ferragensChx.Checked)
					selectedIndustries.Add(new RamoAtividade { id_ramo_atividade = 2, dramo_atividade = "Hardware Store" });

				if (bebidasChx.Checked)
					selectedIndustries.Add(new RamoAtividade { id_ramo_atividade = 3, dramo_atividade = "Liquor Store" });

				// An empty choice is rejected; the dialog leaves the screen open and no result is
				// set.
				if (selectedIndustries.Count == 0)
				{
					var builderDialog = new AlertDialog.Builder(this);
					builderDialog.SetTitle("Warning!");
					builderDialog.SetMessage("Enter at least one Industry.");
					builderDialog.SetPositiveButton("OK", (s, a) => { });
					builderDialog.Show();
					return;
				}

				Intent intent = new Intent();
				// The reply uses the same extra key and format as the input.
				intent.PutExtra("industriesJson", Newtonsoft.Json.JsonConvert.SerializeObject(selectedIndustries));
				SetResult(Result.Ok, intent);

				Finish();
			};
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

		protected override void OnStart()
		{
			base.OnStart();

			TextView rodadaTv = FindViewById<TextView>(Resource.Id.rodada_txt);
			TextView turnosTv = FindViewById<TextView>(Resource.Id.turnos_txt);
			TextView dinheiroTv = FindViewById<TextView>(Resource.Id.dinheiro_txt);

			// Relies on OnCreate having found a user, since usuario is read without a null check.
			rodadaTv.Text = usuario.rodada.ToString();
			turnosTv.Text = usuario.personagem.turnos.ToString();
			dinheiroTv.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, showCents: false);
		}
	}
}
