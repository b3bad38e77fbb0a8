/*
 * Drives the game's bank Loans module through Game's text commands and checks the text dump in
 * g.Screen. Each test starts from Loans, which signs in with the default account and opens the
 * demo bank's first module, and then disposes the Game with using. The tests cover making, editing
 * and removing credit lines and setting the lending criteria. They also cover approving and
 * rejecting proposals, and searching and cancelling contracts. The asserts expect dots as
 * thousands separators, commas as decimal marks and K for thousands in range texts, e.g. "$ 5.000
 * to $ 50K" and "2,50%".
 */
using Xunit;

namespace PriteMex.Tests
{
    public class BankTests
    {
        // Demo Bank (home row 3): Loans is its first module; its cards are credit lines, proposals, contracts.
        static Game Loans()
        {
            var g = new Game();
            g.SignIn();
            // Row 3 of home_list is the bank, and card 1 of its recyclerView opens Loans.
            g.Do("tap home_list 3 card", "tap recyclerView 1 card");
            return g;
        }

        [Fact]
        public void CreatesTwoCreditLinesAltersOneRemovesOneAndSetsCriteria()
        {
            using var g = Loans();
            // "ab" has two characters, one short of the three the name needs, so the confirm shows
            // the validation dialog.
            g.Do("tap activity_bank_loans_recyclerview 0 card_view", "tap idCreateBtn", "type lineNameEdt ab", "tap confirmBtn");
            Assert.Contains("Enter a name for your credit line with at least 3 characters.", g.Screen);
            // Starter keeps the range sliders as the screen shows them but for one thumb moved.
            g.Do("button OK", "type lineNameEdt Starter", "slide termSlider 6", "slide feePercentSlider 2.5", "tap confirmBtn", "tap confirm_btn",
                 "tap idCreateBtn", "type lineNameEdt Growth", "slide creditValueSlider 5000 50000", "slide termSlider 4 12", "slide feePercentSlider 2", "check requireGuaranteeCheck", "tap confirmBtn", "tap confirm_btn");
            // Starter's credit value range was never moved and shows the full 1.000 to 100K span.
            // Its fee slider at 2.5 prints as "2,50%".
            Assert.Contains("creditLine_name_textView  TextView  \"Starter\"\n        credit_value_textView  TextView  \"$ 1.000 to $ 100K\"\n        fee_perc_textView  TextView  \"2,50%\"", g.Screen);
            // A one-value slide moves only the lower term thumb, so the upper one stays at 24.
            Assert.Contains("term_textView  TextView  \"6 to 24 rounds\"", g.Screen);
            // Growth's two-value slides set both thumbs; 50000 prints as "$ 50K".
            Assert.Contains("credit_value_textView  TextView  \"$ 5.000 to $ 50K\"", g.Screen);

            // Card 0 gets a new name and a fee of 4, which shows as "4,00%".
            g.Do("tap idRecyclerView 0 card_view", "type lineNameEdt Small firms", "slide feePercentSlider 4", "tap confirmBtn", "tap confirm_btn");
            Assert.Contains("creditLine_name_textView  TextView  \"Small firms\"", g.Screen);
            Assert.Contains("fee_perc_textView  TextView  \"4,00%\"", g.Screen);
            // Card 1 is Starter here, as the next assert shows once it is removed.
            g.Do("tap idRecyclerView 1 card_view", "tap removeBtn", "tap confirm_btn");
            Assert.DoesNotContain("\"Starter\"", g.Screen);
            g.Do("back");
            // Two lines were made and one removed, yet two remain, so the module held one line
            // before the test.
            Assert.Contains("\"2 credit lines\"", g.Screen);

            // The criteria are the bank manager's: employees, roles, bank manager, loans.
            g.Do("back", "tap recyclerView 2 card", "tap rolesListBtn", "tap roles_list 2", "tap loansCard", "tap RecyclerView 1 card", "type minRevenueEdt abc", "tap confirmBtn");
            // "abc" is not an amount, so the confirm is refused.
            Assert.Contains("Enter the Minimum Revenue amount.", g.Screen);
            // The revenue dialog is closed with Cancel, not OK.
            g.Do("button Cancel", "type minRevenueEdt 2000", "slide minScoreSlider 600", "slide minUptimeSlider 3", "slide maxContractsSlider 2", "tap confirmBtn", "tap confirm_btn");
            Assert.Contains("minRevenueText  TextView  \"$ 2.000\"", g.Screen);
            Assert.Contains("minScoreText  TextView  \"600\"", g.Screen);
        }

        [Fact]
        public void AcceptsAProposalIntoAContractAndRejectsOneWithAReason()
        {
            using var g = Loans();
            // Card 1 of the module lists proposals grouped by round.
            g.Do("tap activity_bank_loans_recyclerview 1 card_view");
            Assert.Contains("roundText  TextView  \"Round 11\"", g.Screen);
            // Row 1 opens the proposals of one round, where Bruno Hardware applies.
            g.Do("tap recyclerView 1 card");
            Assert.Contains("requester_name_textView  TextView  \"Bruno Hardware\"", g.Screen);
            g.Do("tap activity_bank_loans_proposals_recyclerview 0 card_view");
            // The applicant as its own profile shows it: 8 rounds, no revenue, score 605.
            Assert.Contains("borrowerBusinessPeriodLabel  TextView  \"8 rounds\"\n      borrowerBusinessRevenueLabel  TextView  \"$ 0\"\n      borrowerCreditScoreAmount  TextView  \"605 points\"", g.Screen);
            g.Do("tap aproveBtn");
            // Approving shows the operation's cost, $ 8.000, before it is confirmed.
            Assert.Contains("operation_cost_money_text  TextView  \"$ 8.000\"", g.Screen);
            g.Do("tap confirm_btn");
            Assert.DoesNotContain("Bruno Hardware", g.Screen);

            // The other proposal is rejected with the risky reason.
            g.Do("back", "tap recyclerView 0 card", "tap activity_bank_loans_proposals_recyclerview 0 card_view", "tap rejectBtn", "tap riskyBtn", "back");
            // Round 11 drops from the list once its proposals are handled, and the count falls to
            // 0.
            Assert.DoesNotContain("Round 11", g.Screen);
            g.Do("back");
            Assert.Contains("\"0 proposals\"", g.Screen);
            // The contracts card now has a Round 12 group requesting $ 8.000, the amount the
            // approval showed.
            g.Do("tap activity_bank_loans_recyclerview 2 card_view");
            Assert.Contains("roundText  TextView  \"Round 12\"", g.Screen);
            Assert.Contains("requestedCreditText  TextView  \"$ 8.000\"", g.Screen);
        }

        [Fact]
        public void SearchesContractsSeesThemByRoundAndCancelsAnOverdueOne()
        {
            using var g = Loans();
            // "br" is shorter than the three characters a search term needs.
            g.Do("tap activity_bank_loans_recyclerview 2 card_view", "tap searchBtn", "type searchNameBankLoansContract_name_edt br", "key searchNameBankLoansContract_name_edt Search");
            Assert.Contains("Enter a term with at least 3 characters for your search.", g.Screen);
            g.Do("button OK", "type searchNameBankLoansContract_name_edt bruno", "key searchNameBankLoansContract_name_edt Search");
            // Only Bruno's contract matches "bruno", so Ana Liquors is filtered out.
            Assert.Contains("contractNameText  TextView  \"Contract #01701\"", g.Screen);
            Assert.DoesNotContain("Ana Liquors", g.Screen);

            g.Do("back");
            // Back on the round list, the group shows the paid and overdue shares.
            Assert.Contains("paidPercentText  TextView  \"33,33%\"", g.Screen);
            Assert.Contains("overduePercentText  TextView  \"75,00%\"", g.Screen);
            // A contract that is not overdue for more than two rounds cannot be cancelled.
            g.Do("tap recyclerView 0 card", "tap RecyclerView 0 card", "tap cancelContractBtn");
            // The button is disabled, and tapping it opens no operation screen.
            Assert.Contains("cancelContractBtn  Button  (disabled)", g.Screen);
            Assert.DoesNotContain("-- PerformOperationFragment", g.Screen);
            g.Do("back", "back", "tap recyclerView 1 card", "tap RecyclerView 0 card");
            Assert.Contains("txtContractId  TextView  \"Contract #01702\"", g.Screen);
            // Contract #01702 in round row 1 can be cancelled, and its Round 8 group disappears
            // with it.
            g.Do("tap cancelContractBtn", "tap confirm_btn");
            Assert.DoesNotContain("Contract #01702", g.Screen);
            g.Do("back");
            Assert.DoesNotContain("Round 8", g.Screen);
        }
    }
}
