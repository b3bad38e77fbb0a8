/*
 * Drives the game's business chains through Game's text commands and checks g.Screen. The tests
 * cover forming a chain from a headquarters and branches and moving money between a chain and its
 * units. They also cover paying bills directly or through a financial assistant, and hiring,
 * firing and using chain employees. ToChain holds the shared steps that open one chain's screen.
 */
using Xunit;

namespace PriteMex.Tests
{
    public class ChainsTests
    {
        /// <summary>
        /// Business types, then chains, then row 1's card. Do takes the array as its list of
        /// commands.
        /// </summary>
        static readonly string[] ToChain = { "tap home_business_types_btn", "tap card_chains", "tap recyclerView 1 card" };

        [Fact]
        public void CreateAChainRefusingAnEmptyNameThenAddTwoBusinessesAndManageIt()
        {
            using var g = new Game();
            g.SignIn("bruno@pritemex.test", "bruno123");
            // addtBtn on row 0 starts a chain, and the spinners pick the headquarters and its
            // first branch.
            g.Do("tap home_business_types_btn", "tap card_chains", "tap recyclerView 0 addtBtn", "pick hqSpinner 1", "pick branch1Spinner 1", "tap confirmBtn");
            // The headquarters' new name gets "(Headquarters)" appended.
            Assert.Contains("hqNewNameText  TextView  \"Bruno Hardware (Headquarters)\"", g.Screen);
            // The name typed here is a single space, which fails the four-character minimum.
            g.Do("type chainNameEdt  ", "tap confirmBtn");
            Assert.Contains("at least 4 characters", g.Screen);
            g.Do("button OK", "type chainNameEdt Bruno Group", "tap confirmBtn", "tap confirm_btn");
            // The screen dump starts with the activity and its back stack.
            Assert.StartsWith("== ChainsListActivity   back stack: HomeActivity > BusinessTypesActivity > ChainsListActivity\n", g.Screen);
            Assert.Contains("nameText  TextView  \"Bruno Group\"", g.Screen);
            // A new chain has two companies: the headquarters and the branch.
            Assert.Contains("\"2 companies\"", g.Screen);

            // Each pass adds one branch, bringing the chain from 2 to 4 companies.
            g.Do("tap recyclerView 1 addBusinessText", "pick branchSpinner 1", "tap confirmBtn", "tap confirm_btn");
            g.Do("tap recyclerView 1 addBusinessText", "pick branchSpinner 1", "tap confirmBtn", "tap confirm_btn");
            Assert.Contains("\"4 companies\"", g.Screen);
            Assert.Contains("\"Bruno Tools II\"", g.Screen);

            g.Do("tap recyclerView 1 card");
            Assert.StartsWith("== ManageChainActivity", g.Screen);
            Assert.Contains("nameText  TextView  \"Bruno Group\"", g.Screen);
            Assert.Contains("turnsText  TextView  \"27\"", g.Screen);
        }

        [Fact]
        public void ChainFinancesPaymentsReceivedTransfersBillsAssistantAndManager()
        {
            using var g = new Game();
            g.SignIn();
            // The chain payments shortcut on home lists received payments such as card sales.
            g.Do("tap home_chain_payments_btn");
            Assert.Contains("description  TextView  \"Card sales\"", g.Screen);
            // Demo Fashion (DEM-1) hires a financial assistant; Demo Fashion II (DEM-2) has none
            g.Do("back", "tap home_list 1 card", "back", "tap recyclerView 3 card", "tap employeesList 0 employeesHeaderHireBtn", "tap recyclerView 2", "tap confirmBtn", "tap confirm_btn", "back", "back");
            g.Do(ToChain);
            // Depositing 10000 brings the balance to $ 15.000, so it held $ 5.000 before.
            g.Do("tap recyclerView 2 card", "tap recyclerView 0 depositBtn", "type transferValueEdt 10000", "tap confirmBtn", "tap confirm_btn");
            Assert.Contains("balanceText  TextView  \"$ 15.000\"", g.Screen);

            // Unit DEM-2 cannot cover 5000, so the transfer is refused, while 500 then goes
            // through.
            g.Do("tap recyclerView 0 unitsTransferBtn", "check chain_checkBox", "type transfer_value_edt 5000", "tap confirm_btn");
            Assert.Contains("Insufficient balance in the unit DEM-2", g.Screen);
            g.Do("button OK", "type transfer_value_edt 500", "tap confirm_btn", "tap confirm_btn");
            Assert.Contains("balanceText  TextView  \"$ 15.500\"", g.Screen);

            // Tapping a bill opens it, so the list's cards leave the screen.
            g.Do("tap recyclerView 1 itemCard");
            Assert.DoesNotContain("itemCard", g.Screen);
            g.Do("tap payBillBtn", "tap confirm_btn");
            // This balance is in balance_text, which abbreviates to K; balanceText elsewhere shows
            // full amounts.
            Assert.Contains("balance_text  TextView  \"$ 14.3K\"", g.Screen);

            // This hires a financial assistant for the chain's second card and opens its function.
            g.Do("back", "back", "tap recyclerView 1 card", "tap employeesList 0 hire_btn", "tap recyclerView 1",
                 "tap contratarFuncionarioBtn", "tap confirm_btn", "tap employeesList 0 employee_fn_btn");
            // The assistant offers DEM-2's electricity bill at $ 300.
            Assert.Contains("contaText  TextView  \"Electricity\"", g.Screen);
            Assert.Contains("assistAreaText  TextView  \"DEM-2\"", g.Screen);
            Assert.Contains("confirmBtn  Button  \"Pay - $ 300\"", g.Screen);
            g.Do("tap confirmBtn", "tap confirm_btn");
            Assert.Contains("balanceText  TextView  \"$ 11.54K\"", g.Screen);
            Assert.DoesNotContain("Electricity", g.Screen);

            g.Do("back", "back", "tap recyclerView 2 card", "tap recyclerView 1 itemCard", "tap itemCard");
            Assert.Contains("\"Pay - $ 900\"", g.Screen);
            // Tab 1 switches from the bills to salaries.
            g.Do("tap empresa_chain_finances_payable_assistant_confirm_btn", "tap confirm_btn", "pick tabLayout 1");
            Assert.Contains("description  TextView  \"Salaries\"", g.Screen);
            g.Do("tap empresa_chain_finances_payable_assistant_confirm_btn", "tap confirm_btn");
            Assert.Contains("balanceText  TextView  \"$ 7.840\"", g.Screen);
            // With nothing left to pay, the pay button shows $ 0 and is disabled.
            Assert.Contains("\"Pay - $ 0\"  (disabled)", g.Screen);
        }

        [Fact]
        public void ChainEmployeesHireOpenFireAndTheMarketingManagerRenewsAds()
        {
            using var g = new Game();
            g.SignIn();
            // Demo Fashion equips the silver border on its profile; its chain row wears it.
            g.Do("tap home_list 1 card", "tap recyclerView 0 settingsBtn", "tap btnInventory", "tap recyclerViewRanking 1 itemCard", "tap equipItemBtn", "back", "back", "back", "back");
            g.Do("tap home_business_types_btn", "tap card_chains");
            // The chain row shows the border that Demo Fashion equipped on its own profile.
            Assert.Contains("businessBorderImg  ImageView  image https://cdn.assets.example/cosmeticos/border_silver.png", g.Screen);
            g.Do("tap recyclerView 1 card", "tap recyclerView 1 card", "tap employeesList 0 hire_btn");
            Assert.Contains("employee_name_text  TextView  \"Laura Pinto\"", g.Screen);
            // Laura Pinto is listed first, but candidate 1, Marcos Teles, is hired.
            g.Do("tap recyclerView 1", "tap contratarFuncionarioBtn", "tap confirm_btn");
            Assert.Contains("employee_name_text  TextView  \"Marcos Teles\"", g.Screen);
            g.Do("tap employeesList 0 manage_employee_btn");
            Assert.Contains("independentTv  TextView  \"$ 2.540\"", g.Screen);
            // Firing returns to the employees screen without him.
            g.Do("tap fireEmployeeBtn", "tap confirm_btn");
            Assert.StartsWith("== ChainEmployeesActivity", g.Screen);
            Assert.DoesNotContain("Marcos Teles", g.Screen);

            // Employee row 1 is the marketing manager, whose function renews ads.
            g.Do("tap employeesList 1 hire_btn", "tap recyclerView 1", "tap contratarFuncionarioBtn", "tap confirm_btn", "tap employeesList 1 employee_fn_btn");
            Assert.Contains("futureFee  TextView  \"Rounds left: 1. Cash signal: $ 30\"", g.Screen);
            // Checking the box makes the renewal cost $ 0. The second check clears it, so the
            // renewal is confirmed unchecked.
            g.Do("check checkbox");
            Assert.Contains("confirmBtn  Button  \"Renew - $ 0\"", g.Screen);
            g.Do("check checkbox", "tap confirmBtn", "tap confirm_btn");
            // The renewal raises the rounds left from 1 to 2.
            Assert.Contains("futureFee  TextView  \"Rounds left: 2. Cash signal: $ 30\"", g.Screen);
            Assert.Contains("balanceText  TextView  \"$ 168\"", g.Screen);
        }
    }
}
