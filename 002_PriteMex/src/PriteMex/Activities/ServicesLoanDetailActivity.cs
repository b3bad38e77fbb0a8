/*
 * Shows the details of one loan contract, passed as JSON in the "contractJson" intent extra,
 * inside a shared scrolling container layout. OnCreate inflates the detail layout into the
 * container's scroll view and restores the signed-in user from saved state when present. If no
 * user is available, it sends the user back to MainActivity; otherwise it fills the text fields
 * and a two-slice pie chart of paid versus unpaid installments. OnStart fills the header counters
 * from the same user object that OnCreate stored in usuario. OnSaveInstanceState writes that user
 * out as JSON so a recreated activity can put it back into LoginHelper before reading it.
 */
using Android.App;
using AndroidX.AppCompat.App;
using AndroidX.CardView.Widget;
using Android.OS;
using Android.Views;
using Android.Widget;
using MikePhil.Charting.Charts;
using PriteMex.Helpers;
using Android.Graphics;
using System.Collections.Generic;
using Android.Content;
using Java.Util;
using static PriteMex.Helpers.MaskHelper;
using AndroidX.ViewPager.Widget;
using PriteMex.Models;
using Java.Net;
using Android.Net;
using ModernHttpClient;
using MikePhil.Charting.Data;
using PriteMex.Adapters;
using AndroidX.Core.Widget;

namespace PriteMex.Activities
{
    [Activity(Label = "ServicesLoanDetailActivity", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class ServicesLoanDetailActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;
        ContratoEmprestimo contrato;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // set base view with content
            SetContentView(Resource.Layout.activity_container);

            // assign body content view
            var scrollView = FindViewById<NestedScrollView>(Resource.Id.ScrollView);
            // The detail layout is inflated without a parent and then added as the scroll view's
            // child, so all later FindViewById calls see both the container views and the detail
            // views.
            View contentView = ((LayoutInflater)this.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.content_services_loan_detail, null);
            scrollView.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            scrollView.AddView(contentView);

            // create helpers and get data to be viewed
            loginHelper = new LoginHelper(this);

            // After the activity is recreated, the saved JSON is handed back to LoginHelper first,
            // so the GetUsuario call below returns that user.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null) loginHelper.SetUsuario(Newtonsoft.Json.JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            usuario = loginHelper.GetUsuario();
            // Without a user, the method returns right after redirecting, so none of the code
            // below runs.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            // get view items
            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            var txContratoId = FindViewById<TextView>(Resource.Id.txContratoId);
            var txBank = FindViewById<TextView>(Resource.Id.txBank);
            var txInstallmentCount = FindViewById<TextView>(Resource.Id.txInstallmentCount);
            var txInterestRate = FindViewById<TextView>(Resource.Id.txInterestRate);
            var txCreditValue = FindViewById<TextView>(Resource.Id.txCreditValue);
            var txInterestTotalValue = FindViewById<TextView>(Resource.Id.txInterestTotalValue);
            var txContractTotalValue = FindViewById<TextView>(Resource.Id.txContractTotalValue);
            var txInstallmentValue = FindViewById<TextView>(Resource.Id.txInstallmentValue);
            var txCollateral = FindViewById<TextView>(Resource.Id.txCollateral);
            var txInstallmentsPaid = FindViewById<TextView>(Resource.Id.txInstallmentsPaid);
            var txInstallmentsPendent = FindViewById<TextView>(Resource.Id.txInstallmentsPendent);
            var txInstallmentsOverdue = FindViewById<TextView>(Resource.Id.txInstallmentsOverdue);
            var txInstallmentsTotal = FindViewById<TextView>(Resource.Id.txInstallmentsTotal);
            var pieChart = FindViewById<PieChart>(Resource.Id.pieChart);

            // set events
            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // update view items data
            contrato = Newtonsoft.Json.JsonConvert.DeserializeObject<ContratoEmprestimo>(Intent.GetStringExtra("contractJson"));
            // The id is zero-padded to at least five digits: id 42 gives "Contract #00042", while
            // an id of 123456 is shown unchanged.
            txContratoId.Text = "Contract #" + contrato.id_contrato.ToString().PadLeft(5, '0');
            txBank.Text = contrato.dbanco;
            // Only a count of exactly 1 uses the singular word, so 0 gives "0 rounds".
            txInstallmentCount.Text = contrato.qtde_parcelas.ToString() + (contrato.qtde_parcelas == 1 ? " round" : " rounds");
            txInterestRate.Text = contrato.perc_taxa_parcela.ToString("N2") + "%";
            // The four money fields all use the same ToMoney arguments, so they are formatted
            // alike.
            txCreditValue.Text = contrato.vr_credito.ToMoney(10000, false, "$ ");
            txInterestTotalValue.Text = contrato.vr_total_taxa.ToMoney(10000, false, "$ ");
            txContractTotalValue.Text = contrato.vr_total_contrato.ToMoney(10000, false, "$ ");
            txInstallmentValue.Text = contrato.vr_parcela.ToMoney(10000, false, "$ ");
            // Only the value 1 counts as collateral (shown in blue); any other value shows "No" in
            // red.
            txCollateral.Text = (contrato.garantia_recebiveis == 1 ? "Yes" : "No");
            txCollateral.SetTextColor((contrato.garantia_recebiveis == 1 ? Color.Blue : Color.Red));
            txInstallmentsPaid.Text = "Paid installments: " + contrato.qtde_parcelas_pagas.ToString();
            txInstallmentsPendent.Text = "Remaining installments: " + contrato.qtde_parcelas_pendentes.ToString();
            txInstallmentsOverdue.Text = "Overdue installments: " + contrato.qtde_parcelas_atraso.ToString();
            txInstallmentsTotal.Text = "Total installments: " + contrato.qtde_parcelas.ToString();
            // The overdue line turns red only when at least one installment is overdue; otherwise
            // it uses the dark grey of the other lines.
            txInstallmentsOverdue.SetTextColor(contrato.qtde_parcelas_atraso > 0 ? Color.Red : Color.ParseColor("#333333"));

            // pie chart
            var precPendent = (float)((contrato.qtde_parcelas_pendentes + contrato.qtde_parcelas_atraso) / (float)contrato.qtde_parcelas) * 100f;
            // Overdue installments are counted in the pending slice. Example: 12 installments with
            // 3 paid, 8 pending and 1 overdue give pending (8+1)/12*100 = 75 and paid 3/12*100 =
            // 25, so the center shows "25%".
            var precPaid = (float)((contrato.qtde_parcelas_pagas) / (float)contrato.qtde_parcelas) * 100f;

            // With percent values on, the chart sizes slices by their share of the sum of entries.
            // The slices therefore fill the circle even if the three counts do not add up to
            // qtde_parcelas, while the center text still shows precPaid as computed.
            pieChart.SetUsePercentValues(true);
            pieChart.CenterText = precPaid.ToString("N0") + "%";
            pieChart.SetCenterTextSize(16f);
            pieChart.Description.Enabled = false;
            pieChart.SetDrawEntryLabels(false);
            pieChart.Legend.Enabled = false;

            // Entry order matters because the colors below are applied by position: the first
            // entry, Pending, gets grey, and the second, Paid, gets purple.
            var pieEntries = new List<PieEntry>();
            pieEntries.Add(new PieEntry(precPendent, "Pending"));
            pieEntries.Add(new PieEntry(precPaid, "Paid"));
            var pieDataSet = new PieDataSet(pieEntries, "") { SliceSpace = 3f, SelectionShift = 5f };
            var pieColors = new List<int>();
            pieColors.Add(Color.ParseColor("#DDDDDD").ToArgb());
            pieColors.Add(Color.ParseColor("#B700FF").ToArgb());
            pieDataSet.SetColors(pieColors.ToArray());
            var pieData = new PieData(pieDataSet);
            // Slice values, entry labels and the legend are all hidden, so the center text is the
            // only number shown on the chart.
            pieData.SetDrawValues(false);
            pieChart.Data = pieData;
            // Any selected slice is cleared, and Invalidate forces a redraw with the new data.
            pieChart.HighlightValues(null);
            pieChart.Invalidate();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // populate with data
            var TurnCountTX = FindViewById<TextView>(Resource.Id.TurnCountTX);
            var TurnLimitTX = FindViewById<TextView>(Resource.Id.TurnLimitTX);
            var MoneyCountTX = FindViewById<TextView>(Resource.Id.MoneyCountTX);
            var TurnLimitLabelTX = FindViewById<TextView>(Resource.Id.TurnLimitLabelTX);

            // Fills the header views from the container layout each time the activity becomes
            // visible.
            TurnCountTX.Text = usuario.rodada.ToString();
            TurnLimitTX.Text = usuario.personagem.turnos.ToString();
            MoneyCountTX.Text = usuario.empresa.dinheiro.ToMoney(99999, false, "$ ");
            TurnLimitLabelTX.Text = "Business $";
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // usuario is null when OnCreate found no user and redirected, so nothing is saved in
            // that case.
            if (usuario != null)
            {
                var savedUsuario = Newtonsoft.Json.JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
