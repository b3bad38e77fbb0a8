/*
 * Exercises the services module of a business: hiring and cancelling services, renewing through
 * the marketing assistant, and loan proposals and contracts. OpenServices returns a signed-in Game
 * already on ServicesActivity for Demo Fashion or, with second set, for Demo Fashion II, and each
 * caller disposes it through using. The balances asserted below are traced from the seeded figures
 * given in the comment above OpenServices.
 */
using Xunit;

namespace PriteMex.Tests
{
    public class ServicesTests
    {
        // Demo Fashion (home row 1): $ 8.000, 40 turns, a radio ad for 3 rounds and an essential cleaning for 5.
        // Demo Fashion II (its chain's second unit): $ 3.000, a marketing assistant, flyers for 1 round, $ 6.000 receivable, a loan of Rival Bank.
        static Game OpenServices(bool second = false)
        {
            var g = new Game();
            g.SignIn();
            g.Do("tap home_list 1 card", "back");
            if (second) g.Do("tap chainList 1 chainBusinessItem");
            g.Do("tap recyclerView 4 card");
            // Setup fails here, before any test step, if navigation no longer reaches the services
            // screen.
            Assert.StartsWith("== ServicesActivity", g.Screen);
            return g;
        }

        [Fact]
        public void HiresTwoServicesOpensOneAndCancelsIt()
        {
            using var g = OpenServices();
            // servicos_list is the hiring catalogue and services_list holds the hired services.
            // Term index 2 prices this first hire at $ 100.
            g.Do("tap add_btn", "tap servicos_list 1 card", "pick serviceconfirmSpinnerPrazo 2", "tap serviceconfirmConfirmBtn");
            Assert.Contains("operation_cost_money_text  TextView  \"$ 100\"", g.Screen);
            // The second hire keeps the default term. Confirming returns to ServicesActivity with
            // the back stack unchanged.
            g.Do("tap confirm_btn", "tap add_btn", "tap servicos_list 2 card", "tap serviceconfirmConfirmBtn", "tap confirm_btn");
            Assert.StartsWith("== ServicesActivity   back stack: HomeActivity > ManageBusinessActivity > ServicesActivity\n", g.Screen);
            Assert.Contains("\"Flyers (Advertising)\"", g.Screen);
            Assert.Contains("roundsText  TextView  \"1 round\"", g.Screen);

            g.Do("tap services_list 2 card");
            Assert.Contains("tvRoundsLeft  TextView  \"3 rounds\"", g.Screen);
            // $ 8.000 − 7.820 = 180 spent on the two hires: $ 100 for the first and $ 80 for the
            // flyers.
            Assert.Contains("tvMoneyInHand  TextView  \"$ 7.820\"", g.Screen);
            g.Do("tap cancelBtn", "tap confirm_btn");
            Assert.Contains("Operation performed successfully!", g.Screen);
            // Splitting on rowTitle and subtracting one counts the rows: two seeded services plus
            // two hires, minus the cancelled one, gives 3.
            Assert.Equal(3, g.Screen.Split("rowTitle").Length - 1);

            g.Do("tap services_list 1 card");
            // Row 1 is a service that cannot be cancelled; its detail explains why and offers no
            // cancelBtn.
            Assert.Contains("cannot be canceled", g.Screen);
            Assert.DoesNotContain("cancelBtn", g.Screen);
        }
    
        [Fact]
        public void MarketingAssistantListsTheAdsDueAndPaysThem()
        {
            using var g = OpenServices(second: true);
            g.Do("tap services_list 0 card");
            Assert.StartsWith("== MarketingAssistantActivity", g.Screen);
            // The flyers have 1 round left and cost $ 30 to renew. Paying raises them to 2 rounds
            // and takes cash from $ 3.000 to $ 2.970.
            Assert.Contains("marketingAssistantTextCostRow  TextView  \"Rounds left: 1. Cash signal: $ 30\"", g.Screen);
            Assert.Contains("confirmBtn  Button  \"Renew - $ 30\"", g.Screen);
            g.Do("tap confirmBtn", "tap confirm_btn");
            Assert.StartsWith("== ServicesActivity", g.Screen);
            Assert.Contains("roundsText  TextView  \"2 rounds\"", g.Screen);
            g.Do("tap services_list 1 card");
            Assert.Contains("tvMoneyInHand  TextView  \"$ 2.970\"", g.Screen);
        }

        [Fact]
        public void BorrowsWithReceivablesAsGuaranteeCancelsTheProposalAndOpensALoan()
        {
            using var g = OpenServices(second: true);
            // servicos_list row 3 opens the loan offer, which lists Demo Bank and Rival Bank.
            g.Do("tap add_btn", "tap servicos_list 3 card");
            Assert.Contains("bank_name_textView  TextView  \"Demo Bank\"", g.Screen);
            Assert.Contains("bank_name_textView  TextView  \"Rival Bank\"", g.Screen);
            g.Do("tap idRecyclerView 1 card_view", "check services_loans_proposal_create_guarantee_receivables");
            Assert.Contains("disponivelText  TextView  \"$ 3.700\"", g.Screen);
            // Asking for $ 5.000 needs $ 5.300 against the $ 3.700 available. Confirm is disabled
            // and, back on the proposal, the guarantee box comes up unchecked.
            g.Do("tap confirmBtn", "slide services_loans_proposal_create_credit_value 5000");
            Assert.Contains("saldoNecessarioText  TextView  \"$ 5.300\"", g.Screen);
            Assert.Contains("confirmBtn  Button  (disabled)", g.Screen);
            Assert.Contains("guarantee_receivables  CheckBox  [ ]", g.Screen);

            // The guarantee is checked again after the amount changes. $ 3.000 over 4 terms gives
            // a total contract of $ 3.360, that is $ 360 on top of the principal.
            g.Do("back", "slide services_loans_proposal_create_credit_value 3000", "slide services_loans_proposal_create_term 4",
                 "check services_loans_proposal_create_guarantee_receivables", "tap confirmBtn", "tap services_loans_proposal_create_confirm", "tap confirm_btn");
            Assert.Contains("proposalStatusText  TextView  \"Pending proposal\"", g.Screen);
            g.Do("tap services_list 3 card");
            Assert.Contains("totalContractTv  TextView  \"$ 3.360\"", g.Screen);
            Assert.Contains("requireGuaranteeTv  TextView  \"Yes\"", g.Screen);
            // Cancelling drops the proposal row entirely rather than marking it.
            g.Do("tap cancelProposalBtn", "button Cancel proposal");
            Assert.StartsWith("== ServicesActivity", g.Screen);
            Assert.DoesNotContain("Proposal #", g.Screen);

            g.Do("tap services_list 2 card");
            // Row 2 is the existing loan contract, with 4 installments still to pay.
            Assert.Contains("txContratoId  TextView  \"Contract #01702\"", g.Screen);
            Assert.Contains("txInstallmentsPendent  TextView  \"Remaining installments: 4\"", g.Screen);
        }

        [Fact]
        public void SeesTheBanksRejectionWithItsReasonAndTheLoanOfAnAcceptedProposal()
        {
            using var g = OpenServices(second: true);
            // Sends two proposals to Demo Bank (row 1): $ 3.000 over 4 terms and $ 2.000 over 6.
            foreach (var (value, term) in new[] { ("3000", "4"), ("2000", "6") })
                g.Do("tap add_btn", "tap servicos_list 3 card", "tap idRecyclerView 1 card_view", "slide services_loans_proposal_create_credit_value " + value,
                     "slide services_loans_proposal_create_term " + term, "tap services_loans_proposal_create_confirm", "tap confirm_btn");
            // Demo Bank rejects the first for risk and accepts the second.
            g.Do("back", "back", "tap home_list 3 card", "tap recyclerView 1 card", "tap activity_bank_loans_recyclerview 1 card_view", "tap recyclerView 1 card",
                 "tap activity_bank_loans_proposals_recyclerview 1 card_view", "tap rejectBtn", "tap riskyBtn",
                 "tap activity_bank_loans_proposals_recyclerview 1 card_view", "tap aproveBtn", "tap confirm_btn",
                 "back", "back", "back", "back", "tap home_list 1 card", "tap chainList 1 chainBusinessItem", "tap recyclerView 4 card");
            // Back on Demo Fashion II, the first proposal reads as rejected, and the accepted one
            // appears as a loan whose 6 rounds match its term.
            Assert.Contains("proposalStatusText  TextView  \"Rejected proposal\"", g.Screen);
            Assert.Contains("roundsText  TextView  \"6 rounds left\"", g.Screen);
            g.Do("tap services_list 3 card");
            // The rejected proposal's detail carries the reason chosen through riskyBtn.
            Assert.Contains("infotv  TextView  \"Risk analysis\"", g.Screen);
            g.Do("back", "tap services_list 4 card");
            Assert.StartsWith("== ServicesLoanDetailActivity", g.Screen);
            Assert.Contains("txCreditValue  TextView  \"$ 2.000\"", g.Screen);
        }
    }
}
