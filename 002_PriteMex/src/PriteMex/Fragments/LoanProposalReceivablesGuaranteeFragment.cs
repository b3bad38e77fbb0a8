/*
 * Shows a bottom sheet that lists the receivable, committed, available and required amounts for a
 * loan proposal guarantee, and lets the user confirm. The constructor copies the four amounts into
 * the Arguments bundle, and OnCreateView reads them back from it. This keeps the values when the
 * fragment is rebuilt through the parameterless constructor. If the required amount is above the
 * available one, the required figure turns red and the confirm button is disabled; otherwise a tap
 * fades the button and raises OnConfirm.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.BottomSheet;

namespace PriteMex.Fragments
{
    class LoanProposalReceivablesGuaranteeFragment : BottomSheetDialogFragment
    {
        private double vr_a_receber;
        private double vr_comprometido;
        private double vr_disponivel;
        private double vr_requerido;

        /// <summary>
        /// Set by the caller before showing the sheet. It is invoked with a null check, so without
        /// a handler a tap only plays the fade.
        /// </summary>
        public Action OnConfirm;

        public LoanProposalReceivablesGuaranteeFragment() { }

        public LoanProposalReceivablesGuaranteeFragment(double vr_a_receber, double vr_comprometido, double vr_disponivel, double vr_requerido) 
        {
            this.vr_a_receber = vr_a_receber;
            this.vr_comprometido = vr_comprometido;
            this.vr_disponivel = vr_disponivel;
            this.vr_requerido = vr_requerido;

            // These keys must match the ones read in OnCreateView. The fields set above only live
            // as long as this instance, while the bundle is kept across recreation.
            var args = new Android.OS.Bundle();
            args.PutDouble("vr_a_receber", vr_a_receber);
            args.PutDouble("vr_comprometido", vr_comprometido);
            args.PutDouble("vr_disponivel", vr_disponivel);
            args.PutDouble("vr_requerido", vr_requerido);
            Arguments = args;

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_propostas_de_emprestimo_garantia_recebiveis, container, false);

            // With no Arguments, the fields keep their default of 0. Required 0 is not above
            // available 0, so the button stays enabled.
            if (Arguments != null)
            {
                vr_a_receber = Arguments.GetDouble("vr_a_receber");
                vr_comprometido = Arguments.GetDouble("vr_comprometido");
                vr_disponivel = Arguments.GetDouble("vr_disponivel");
                vr_requerido = Arguments.GetDouble("vr_requerido");
            }

            // Saldo a receber
            TextView saldoAReceberText = view.FindViewById<TextView>(Resource.Id.saldoAReceberText);

            // Comprometido
            TextView comprometidoText = view.FindViewById<TextView>(Resource.Id.comprometidoText);

            // Disponivel
            TextView disponivelText = view.FindViewById<TextView>(Resource.Id.disponivelText);

            // Saldo Necessario
            TextView saldoNecessarioText = view.FindViewById<TextView>(Resource.Id.saldoNecessarioText);

            // Confirm button
            Button confirmBtn = view.FindViewById<Button>(Resource.Id.confirmBtn);

            // Set values
            saldoAReceberText.Text = Helpers.MaskHelper.ToMoney(vr_a_receber, 10000, false , "$ ");
            comprometidoText.Text = Helpers.MaskHelper.ToMoney(vr_comprometido, 10000, false , "$ ");
            disponivelText.Text = Helpers.MaskHelper.ToMoney(vr_disponivel, 10000, false , "$ ");
            // The check below is strict: required 500 against available 500 leaves confirm
            // enabled, while 800 against 500 disables it.
            saldoNecessarioText.Text = Helpers.MaskHelper.ToMoney(vr_requerido, 10000, false , "$ ");

            // Check if required balance exceeds available balance
            if (vr_requerido > vr_disponivel) 
            {

                // Set red color for Saldo necessario
                saldoNecessarioText.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.ceo_red)));

                // Disable confirm button
                confirmBtn.Enabled = false;

            }

            // Trigger onbuttonclick
            confirmBtn.Click += (e, i) => { 

                // Add pressed effect
                confirmBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                // Trigger confirm
                OnConfirm?.Invoke();

            };

            return view;
        }

    }
}
