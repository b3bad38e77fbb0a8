/*
 * Tests the finances screens of a business: the statement and cash flow chart, paying and listing
 * bills, transfers between the character and a business, scheduled withdrawal through a financial
 * assistant, and payment methods with their checkouts. Most tests start from Demo Fashion through
 * OpenDemoFashion, where module row 6 is finances and row 0 holds payments. The assistant test
 * uses home row 3 instead, because Demo Fashion has no assistant. Balances are checked as sums
 * carried across steps, so changing any price moves several assertions at once.
 */
using Xunit;

namespace PriteMex.Tests
{
    public class FinancesTests
    {
        // Demo Fashion (201): home row 1; its sales summary opens over ManageBusiness and `back` closes it.
        static void OpenDemoFashion(Game g) => g.Do("tap home_list 1 card", "back");

        [Fact]
        public void StatementAndChartThenPayTwoBillsAndSeeReceivables()
        {
            using var g = new Game();
            g.SignIn();
            OpenDemoFashion(g);
            // The chart sits on ManageBusiness itself, so it is checked before finances is
            // entered.
            Assert.Contains("cashFlowChart  BarChart  chart Revenues: Sales=240", g.Screen);
            g.Do("tap recyclerView 6 card");
            Assert.StartsWith("== FinancesActivity", g.Screen);
            Assert.Contains("financesHeaderBalanceText  TextView  \"$ 8.000\"", g.Screen);
            Assert.Contains("value3  TextView  \"$ 1.5K\"", g.Screen);
            Assert.Contains("billsCount2  TextView  \"2 bills\"", g.Screen);

            // The pay button is tapped and confirmed twice, paying both bills. The balance drops
            // from $ 8.000 to $ 6.500, and turns drop from the 40 shown at sign-in to 38.
            g.Do("tap recyclerView 1 card", "tap financePayableBillsPayButton", "tap confirm_btn", "tap financePayableBillsPayButton", "tap confirm_btn");
            Assert.Contains("balanceText  TextView  \"$ 6.500\"", g.Screen);
            Assert.Contains("turnsText  TextView  \"38\"", g.Screen);
            // A third tap is refused with a toast rather than an error line, so Game.Do still
            // passes.
            g.Do("tap financePayableBillsPayButton");
            Assert.Contains("toast: This bill has already been paid.", g.Screen);

            // Back on the statement, the balance includes the payments and the "2 bills" count is
            // gone.
            g.Do("back");
            Assert.Contains("financesHeaderBalanceText  TextView  \"$ 6.500\"", g.Screen);
            Assert.DoesNotContain("rodada2  TextView  \"Round 12\"", g.Screen);
            Assert.DoesNotContain("\"2 bills\"", g.Screen);
            // Row 2 of the statement lists the receivables.
            g.Do("tap recyclerView 2 card");
            Assert.StartsWith("== FinancesReceivableBillsActivity", g.Screen);
            Assert.Contains("description  TextView  \"Card sales\"", g.Screen);
            Assert.Contains("value  TextView  \"$ 400\"", g.Screen);
        }

        [Fact]
        public void TransferBothWaysRefusingWrongAmounts()
        {
            using var g = new Game();
            g.SignIn();
            OpenDemoFashion(g);
            // A deposit larger than the character's $ 50.000 is refused with an alert.
            g.Do("tap recyclerView 6 card", "tap financesHeaderDepositBtn", "type transfer_value_edt 60000", "tap confirm_btn");
            Assert.Contains("You do not have the balance entered for the deposit.", g.Screen);
            // Depositing 2.000 moves money from the character to the business, so $ 8.000 becomes
            // $ 10.000.
            g.Do("button OK", "type transfer_value_edt 2000", "tap confirm_btn", "tap confirm_btn");
            Assert.StartsWith("== FinancesActivity", g.Screen);
            Assert.Contains("financesHeaderBalanceText  TextView  \"$ 10.000\"", g.Screen);

            g.Do("tap financesHeaderWithdrawBtn", "type transfer_value_edt abc", "tap confirm_btn");
            Assert.Contains("Enter the amount to transfer.", g.Screen);
            // Withdrawing 500 brings the business to $ 9.500, and the deposit dialog then shows
            // the character's remainder: 50.000 − 2.000 + 500 = 48.500.
            g.Do("button OK", "type transfer_value_edt 500", "tap confirm_btn", "tap confirm_btn");
            Assert.Contains("financesHeaderBalanceText  TextView  \"$ 9.500\"", g.Screen);
            g.Do("tap financesHeaderDepositBtn");
            Assert.Contains("left_balance  TextView  \"$ 48.500\"", g.Screen);
        }

        [Fact]
        public void ScheduledWithdrawalIsReadBackAndTheAssistantPaysOneTypeOfBill()
        {
            using var g = new Game();
            g.SignIn();
            // Home row 3 reaches finances at module row 5, where a scheduled withdrawal of 1500 is
            // saved and then read back on reopening.
            g.Do("tap home_list 3 card", "tap recyclerView 5 card", "tap financesHeaderScheduledWithdrawBtn",
                 "type transferValueEdt 1500", "tap confirmBtn", "tap confirm_btn");
            Assert.StartsWith("== FinancesActivity", g.Screen);
            g.Do("tap financesHeaderScheduledWithdrawBtn");
            Assert.Contains("transferValueEdt  EditText  \"1500\"", g.Screen);

            // Payables row 1 leads to the assistant card, whose pay button totals the open bills
            // at $ 2.4K.
            g.Do("back", "tap recyclerView 1 card", "tap card");
            Assert.Contains("financesPayableAssistantConfirmBtn  Button  \"Pay - $ 2.4K\"", g.Screen);
            // After the check, the payable total becomes $ 400, so only that part is paid first:
            // 60.000 − 400 = 59.600 on the assistant's balance.
            g.Do("check financePayableAssistantCheckbox");
            Assert.Contains("\"Pay - $ 400\"", g.Screen);
            g.Do("tap financesPayableAssistantConfirmBtn", "tap confirm_btn");
            Assert.Contains("financesPayableAssistantBalanceText  TextView  \"$ 59.600\"", g.Screen);
            Assert.DoesNotContain("\"Electricity\"", g.Screen);
            // A second payment takes the remaining $ 2.000, which leaves nothing to pay and
            // disables the button.
            g.Do("tap financesPayableAssistantConfirmBtn", "tap confirm_btn");
            Assert.Contains("\"Pay - $ 0\"  (disabled)", g.Screen);
            g.Do("back");
            // The statement then shows both payments together: 60.000 − 2.400 = 57.600.
            Assert.Contains("balanceText  TextView  \"$ 57.600\"", g.Screen);
        }

        [Fact]
        public void ScheduledWithdrawalNeedsAFinancialAssistant()
        {
            using var g = new Game();
            g.SignIn();
            OpenDemoFashion(g);
            // Without a financial assistant, the dialog shows the unavailable text and has no
            // confirm button.
            g.Do("tap recyclerView 6 card", "tap financesHeaderScheduledWithdrawBtn");
            Assert.Contains("unavalaibleAssitantText", g.Screen);
            Assert.DoesNotContain("confirmBtn", g.Screen);
        }

        [Fact]
        public void PaymentMethodsContractTwoUpdateOneCancelOneAndCheckouts()
        {
            using var g = new Game();
            g.SignIn();
            OpenDemoFashion(g);
            // Method 1 is contracted with 6 installments at a 2,5% fee per round, and method 2 as
            // cash payment. Each contract picks card 0 in its offer list.
            g.Do("tap recyclerView 0 paymentsCard", "tap activity_payments_recyclerview 0 card",
                 "tap recyclerView 1 card", "tap recyclerView 0 Card", "slide installmentSlider 6", "slide feePercentSlider 2.5", "tap confirmBtn", "tap confirm_btn",
                 "tap recyclerView 2 card", "tap recyclerView 0 Card", "tap confirmBtn", "tap confirm_btn");
            Assert.Contains("installmentsText  TextView  \"In installments up to 6 rounds\"", g.Screen);
            Assert.Contains("installmentsText  TextView  \"Cash payment\"", g.Screen);
            Assert.Contains("interestText  TextView  \"2,50% per round\"", g.Screen);

            // Method 1 is updated in place to 10 installments, and method 2 is cancelled, which
            // removes the cash entry.
            g.Do("tap recyclerView 1 card", "slide installmentSlider 10", "tap confirmBtn", "tap confirm_btn");
            Assert.Contains("\"In installments up to 10 rounds\"", g.Screen);
            g.Do("tap recyclerView 2 card", "tap cancelBtn", "tap confirm_btn");
            Assert.DoesNotContain("\"Cash payment\"", g.Screen);
            Assert.Contains("methodText  TextView  \"Debit card\"", g.Screen);

            // Back on payments, only one contracted method remains.
            g.Do("back");
            Assert.Contains("countText  TextView  \"1 method\"", g.Screen);
            g.Do("tap activity_payments_recyclerview 1 card");
            Assert.StartsWith("== PaymentsCheckoutsActivity", g.Screen);
            Assert.Contains("cashier_text  TextView  \"Julia Nunes\"", g.Screen);
            // The chain's second business has no cashier, so its checkout capacity reads zero.
            g.Do("back", "back", "tap chainList 1 chainBusinessItem", "tap recyclerView 0 paymentsCard", "tap activity_payments_recyclerview 1 card");
            Assert.Contains("cashier_text  TextView  \"None\"", g.Screen);
            Assert.Contains("capacity_text  TextView  \"0 payments/hour\"", g.Screen);
        }
    }
}
