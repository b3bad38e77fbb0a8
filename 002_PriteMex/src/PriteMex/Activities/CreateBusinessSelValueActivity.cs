/*
 * Lets the player enter a minimum and maximum value and returns them to the screen that started
 * it. The value fields are inflated into the shared create_business_list frame, the user is
 * restored as on the sibling screens, and the fields are pre-filled from the minValue and maxValue
 * extras. Apply parses both fields, checks that they form a valid range, and returns them with
 * Result.Ok, while Back closes without a result.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using System;

namespace PriteMex.Activities
{
	[Activity(Label = "CreateBusinessSelValueActivity")]
	public class CreateBusinessSelValueActivity : Activity
	{
		private Usuario usuario;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.create_business_list);

			NestedScrollView nestedScrollView = FindViewById<NestedScrollView>(Resource.Id.nestedScrollView);
			var layoutInflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
			var childView = layoutInflater.Inflate(Resource.Layout.create_business_sel_value, null);
			// Attached to the shared frame's scroll view so the common header stays above the
			// inputs.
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
			EditText minValueEdt = FindViewById<EditText>(Resource.Id.min_value_edt);
			EditText maxValueEdt = FindViewById<EditText>(Resource.Id.max_value_edt);
			Button applyBtn = FindViewById<Button>(Resource.Id.apply_btn);

			backBtn.Click += (e, i) => {
				backBtn.StartAnimation(new global::Android.Views.Animations.AlphaAnimation(1f, 0.8f));
				Finish();
			};

			// Missing extras default to 0. Formatting and the dot removal depend on the current
			// culture: under pt-BR, 1234.5 formats as "1.234,50" and becomes "1234,50".
			minValueEdt.Text = Intent.GetFloatExtra("minValue", 0f).ToString("N2").Replace(".", string.Empty);
			maxValueEdt.Text = Intent.GetFloatExtra("maxValue", 0f).ToString("N2").Replace(".", string.Empty);

			applyBtn.Click += (e, i) => {
				// Parsing also uses the current culture, so under pt-BR "1234,50" reads back as
				// 1234.5; on failure the focus returns to the bad field.
				if (!float.TryParse(minValueEdt.Text, out float minValue))
				{
					var builderDialog = new AlertDialog.Builder(this);
					builderDialog.SetTitle("Warning!");
					builderDialog.SetMessage("Invalid minimum value.");
					builderDialog.SetPositiveButton("OK", (s, a) => {
						minValueEdt.RequestFocus();
					});
					builderDialog.Show();
					return;
				}

				if (!float.TryParse(maxValueEdt.Text, out float maxValue))
				{
					var builderDialog = new AlertDialog.Builder(this);
					builderDialog.SetTitle("Warning!");
					builderDialog.SetMessage("Invalid maximum value.");
					builderDialog.SetPositiveButton("OK", (s, a) => {
						maxValueEdt.RequestFocus();
					});
					builderDialog.Show();
					return;
				}

				// Equal values are allowed, so a minimum and maximum of 100 is accepted.
				if (maxValue < minValue)
				{
					var builderDialog = new AlertDialog.Builder(this);
					builderDialog.SetTitle("Warning!");
					builderDialog.SetMessage("The maximum value must be greater than or equal to the minimum value.");
					builderDialog.SetPositiveButton("OK", (s, a) => {
						maxValueEdt.RequestFocus();
					});
					builderDialog.Show();
					return;
				}

				Intent intent = new Intent();
				// Returned as float extras under the same keys the screen read at start.
				intent.PutExtra("minValue", minValue);
				intent.PutExtra("maxValue", maxValue);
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

			// Assumes OnCreate found a user; usuario is used without a null check.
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
