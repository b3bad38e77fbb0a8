/*
 * Shows a bottom sheet that sums up an operation's cost in turns and money and asks the user to
 * confirm it. The constructor stores the user, the costs and the source-account labels.
 * OnCreateView binds these values to the layout and wires the confirm button. When there is a
 * money cost, the source-account panel is shown and selected; otherwise the panel is hidden and
 * confirm is enabled at once. On confirm, the user's turns are checked first and then the balance,
 * and a warning dialog is shown for the first shortfall; only when both pass is OnConfirm called,
 * which leaves the operation itself to the caller.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.BottomSheet;

namespace PriteMex.Fragments
{
    internal class PerformOperationFragment : BottomSheetDialogFragment
    {
        private Activity context;
        private Usuario usuario;
        private string operationName;
        private int costTurns;
        private double costMoney;
        private double? balance;

        private string accountType;
        private string holderType;
        private string paymentType;

        /// <summary>
        /// Leaves every field at its default, so usuario is null and OnCreateView dismisses the
        /// sheet straight away.
        /// </summary>
        public PerformOperationFragment()
        {
        }

        /// <summary>
        /// By default the cost is one turn and no money, with no balance and no account labels;
        /// those values are only shown when costMoney is above zero.
        /// </summary>
        public PerformOperationFragment(Activity context, Usuario usuario, string operationName, int costTurns = 1, double costMoney = 0, double? balance = null, string accountType = null, string holderType = null, string paymentType = null)
        {
            this.context = context;
            this.usuario = usuario;
            this.operationName = operationName;
            this.costTurns = costTurns;
            this.costMoney = costMoney;
            this.balance = balance;
            this.accountType = accountType;
            this.holderType = holderType;
            this.paymentType = paymentType;
        }

        public enum Tipo
        {
            transferencia_inter_rede = 1
        }

        /// <summary>
        /// Set by the caller and invoked only after both the turns check and the funds check pass;
        /// the fragment does not dismiss itself afterwards.
        /// </summary>
        public Action OnConfirm;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.fragment_perform_operation, container, false);

            // Without a user there are no turns to check, so the sheet closes.
            // DismissAllowingStateLoss still works even if state has already been saved.
            if (usuario == null)
            {
                DismissAllowingStateLoss();
                return rootView;
            }

            var operationNameText = rootView.FindViewById<TextView>(Resource.Id.operation_name_text);
            var operationCostTurnsText = rootView.FindViewById<TextView>(Resource.Id.operation_cost_turns_text);
            var operationCostMoneyText = rootView.FindViewById<TextView>(Resource.Id.operation_cost_money_text);
            var sourceAccountLabel = rootView.FindViewById<LinearLayout>(Resource.Id.source_account_label);
            var accountView = rootView.FindViewById<LinearLayout>(Resource.Id.account_view);
            var accountTypeText = rootView.FindViewById<TextView>(Resource.Id.account_type);
            var holderTypeText = rootView.FindViewById<TextView>(Resource.Id.holder_type);
            var paymentTypeText = rootView.FindViewById<TextView>(Resource.Id.payment_type);
            var balanceText = rootView.FindViewById<TextView>(Resource.Id.balance_text);
            var confirmBtn = rootView.FindViewById<TextView>(Resource.Id.confirm_btn);

            operationNameText.Text = operationName;
            operationCostTurnsText.Text = costTurns.ToString();
            operationCostMoneyText.Text = MaskHelper.ToMoney(costMoney, 99999, false, "$ ");
            if (costMoney > 0)
            {
                accountTypeText.Text = accountType;
                holderTypeText.Text = holderType;
                paymentTypeText.Text = paymentType;
                // Balance is only formatted on this path, where a money cost means a source
                // account must be shown.
                balanceText.Text = MaskHelper.ToMoney((double)balance, 99999, false, "$ ");

                // Selecting the account highlights it and is what enables the confirm button on
                // the money path.
                accountView.Click += (sender, args) =>
                {
                    accountView.SetBackgroundResource(Resource.Drawable.btn_8);
                    confirmBtn.Enabled = true;
                };
                // Fires the handler above at once, so the only account starts out selected and
                // confirm starts out enabled.
                accountView.PerformClick();
            }
            else
            {
                sourceAccountLabel.Visibility = ViewStates.Gone;
                confirmBtn.Enabled = true;
            }

            confirmBtn.Click += (sender, args) =>
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1, 0.8f));

                // Turns are checked before money, so a user short on both sees only this warning;
                // for example, turnos 0 against costTurns 1 stops here.
                if (usuario.personagem.turnos < costTurns)
                {
                    var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(context);

                    builder.SetTitle("Warning!");
                    builder.SetMessage("You don't have enough turns.");
                    builder.SetPositiveButton("OK", delegate { });

                    builder.Show();
                }
                else if (costMoney > 0 && balance < costMoney)
                {
                    // Reached when turns suffice but funds do not; for example, costMoney 50 with
                    // balance 30 shows this warning.
                    var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(context);

                    builder.SetTitle("Warning!");
                    builder.SetMessage("Insufficient funds to perform the operation.");
                    builder.SetPositiveButton("OK", delegate { });

                    builder.Show();
                }
                else
                {
                    // Only this path confirms; the caller's handler decides what the operation
                    // does.
                    this.OnConfirm();
                }
            };

            return rootView;
        }
    }
}
