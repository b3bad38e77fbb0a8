/*
 * Walks the Employees module of Demo Fashion through hiring, role filtering and firing, and covers
 * the restocker, buyer and bank manager role screens, checking the rendered screen text after each
 * step. Each test builds its own Game, so hires and fires never carry over from one test to
 * another. Fashion signs in and leaves the Game on the Employees screen, and the caller disposes
 * it through using. Every Game.Do call also fails the test if any screen line starts with "!! ".
 */
using Xunit;

namespace PriteMex.Tests
{
    public class EmployeesTests
    {
        // Demo Fashion (home row 1): its sales summary closes with back; Employees is its fourth module.
        static Game Fashion()
        {
            var g = new Game();
            g.SignIn();
            g.Do("tap home_list 1 card", "back", "tap recyclerView 3 card");
            return g;
        }

        [Fact]
        public void HiresTwoFromOffersSeesThemByRoleThenFiresOne()
        {
            using var g = Fashion();
            // Hiring from offer row 1 opens a cost confirmation, and the $ 1.398 is read there
            // before confirm_btn pays it.
            g.Do("tap employeesList 0 employeesHeaderHireBtn", "tap recyclerView 1", "tap confirmBtn");
            Assert.Contains("operation_cost_money_text  TextView  \"$ 1.398\"", g.Screen);
            // A second hire takes offer row 0, and both hires end back on Employees with the full
            // back stack, which the next assertion pins.
            g.Do("tap confirm_btn", "tap employeesList 0 employeesHeaderHireBtn", "tap recyclerView 0", "tap confirmBtn", "tap confirm_btn");
            Assert.StartsWith("== EmployeesActivity   back stack: HomeActivity > ManageBusinessActivity > EmployeesActivity\n", g.Screen);
            Assert.Contains("\"Carla Souza\"", g.Screen);
            // Role filter 2 narrows the list, so one of the two hires drops out and the other
            // stays.
            g.Do("tap filterList 2 btnCategoria");
            Assert.DoesNotContain("Carla Souza", g.Screen);
            Assert.Contains("employeesRowNameText  TextView  \"Diego Lima\"", g.Screen);
            // With the filter still on, row 2 opens the remaining employee's detail with its $
            // 5.440 money count.
            g.Do("tap employeesList 2");
            Assert.Contains("moneyCount  TextView  \"$ 5.440\"", g.Screen);
            // Firing needs a confirmation and then lands back on the list without the fired
            // employee.
            g.Do("tap fireEmployeeBtn", "tap confirm_btn");
            Assert.StartsWith("== EmployeesActivity", g.Screen);
            Assert.DoesNotContain("Diego Lima", g.Screen);
            // Reopening the offers shows a new candidate, and the one hired earlier is no longer
            // among them.
            g.Do("tap employeesList 0 employeesHeaderHireBtn");
            Assert.Contains("\"Elisa Rocha\"", g.Screen);
            Assert.DoesNotContain("Carla Souza", g.Screen);
        }

        [Fact]
        public void RestockerRefusesAFourthItemAndKeepsItemsStrategyAndMarkups()
        {
            using var g = Fashion();
            // Role 0 leads to the restocker strategy, where ticking a fourth item raises the limit
            // toast because only three fit.
            g.Do("tap rolesListBtn", "tap roles_list 0", "tap strategies_card", "tap list 0 card",
                 "tap listview 0 checkbox", "tap listview 1 checkbox", "tap listview 2 checkbox", "tap listview 3 checkbox");
            Assert.Contains("-- toast: Maximum of 3 products reached.", g.Screen);
            // The max quantity typed here is the value read back at the end of the test.
            g.Do("tap confirmBtn", "type max_qty_edt 20", "tap confirmBtn");
            Assert.Contains("products_count  TextView  \"3/3 products\"", g.Screen);
            // Spinner picks are by index, and index 2 of replenishment_spinner_1 is the entry
            // later shown as Cheapest.
            g.Do("pick base_strategy_spinner 0", "pick replenishment_spinner_1 2", "tap confirm_btn", "tap confirm_btn");
            Assert.StartsWith("== EmployeesRestockerFunctionActivity", g.Screen);

            // A slider value of 80 is rendered with two decimals and a comma, as 80,00.
            g.Do("tap markup_card", "tap categoriesList 0 card", "slide markupSlider 80");
            Assert.Contains("markupEdt  EditText  \"80,00\"", g.Screen);
            // The chain of confirms saves the markup, and reopening the same category shows that
            // it was kept.
            g.Do("tap confirmBtn", "tap confirmBtn", "tap confirm_btn", "tap markup_card", "tap categoriesList 0 card");
            Assert.Contains("markupEdt  EditText  \"80,00\"", g.Screen);

            g.Do("back", "back", "tap strategies_card");
            Assert.Contains("replenishment_spinner_1  Spinner  selected \"Cheapest\"", g.Screen);
            // Switching base_strategy_spinner to 1 keeps the item list, whose max quantity of 20
            // is read back.
            g.Do("pick base_strategy_spinner 1", "tap list 0 card", "tap confirmBtn");
            Assert.Contains("max_qty_edt  EditText  \"20\"", g.Screen);
        }

        [Fact]
        public void BuyerChecksMinimumCashAndKeepsItemsAndMaximums()
        {
            using var g = Fashion();
            // Strategy index 4 shows as Custom once saved, and only two items are ticked, under
            // the limit of three.
            g.Do("tap rolesListBtn", "tap roles_list 1", "pick buyStrategySpinner 4", "tap employeesList 0 card",
                 "tap LisViewEmployeesBuyerFunctionSelectItems 0 checkbox", "tap LisViewEmployeesBuyerFunctionSelectItems 3 checkbox",
                 "tap ButtonEmployeesBuyerFunctionSelectItems", "type max_qty_edt 40", "tap confirmBtn");
            Assert.Contains("countText  TextView  \"2/3 products\"", g.Screen);
            // A non-numeric minimum cash is refused with an alert, and that alert is dismissed
            // with OK before retyping.
            g.Do("type minimumCashEdt abc", "tap confirmBtn");
            Assert.Contains("Enter a minimum cash amount.", g.Screen);
            g.Do("button OK", "type minimumCashEdt 150", "tap confirmBtn", "tap confirm_btn", "tap roles_list 1");
            Assert.Contains("buyStrategySpinner  Spinner  selected \"Custom\"", g.Screen);
            Assert.Contains("minimumCashEdt  EditText  \"150\"", g.Screen);
            g.Do("tap employeesList 0 card", "tap ButtonEmployeesBuyerFunctionSelectItems");
            Assert.Contains("max_qty_edt  EditText  \"40\"", g.Screen);
            Assert.Contains("product_name  TextView  \"Shorts\"", g.Screen);
            // Firing employee row 2 leaves the buyer strategy at Custom and removes that employee
            // from the role's screen.
            g.Do("back", "back", "back", "tap employeesListBtn", "tap employeesList 2", "tap fireEmployeeBtn", "tap confirm_btn", "tap rolesListBtn", "tap roles_list 1");
            Assert.Contains("buyStrategySpinner  Spinner  selected \"Custom\"", g.Screen);
            Assert.DoesNotContain("Igor Melo", g.Screen);
        }

        [Fact]
        public void BankManagerSeesAndOpensTheBanksCreditLines()
        {
            using var g = new Game();
            g.SignIn();
            // Bank manager is role 2 of the business on home row 3, and its loans card lists the
            // credit lines.
            g.Do("tap home_list 3 card", "tap recyclerView 2 card", "tap rolesListBtn", "tap roles_list 2", "tap loansCard");
            Assert.Contains("lineNameText  TextView  \"Small business\"", g.Screen);
            g.Do("tap RecyclerView 0 card");
            Assert.StartsWith("== EmployeesBankManagerLoansCreditLinesDetailActivity", g.Screen);
            Assert.Contains("minScoreSlider  Slider  value 300", g.Screen);
        }
    }
}
