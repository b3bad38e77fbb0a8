/*
 * Founds businesses through the create-business flow: filter the offers, pick a region or an owned
 * property, name the business, confirm its cost, and then restart to see the result on home.
 * Restart keeps the data folder, so home after the restart shows what the server saved. The second
 * test shows that a character with one business must buy the expansion licence before founding
 * another. It also shows that founding is refused when the balance cannot cover it.
 */
using Xunit;

namespace PriteMex.Tests
{
    public class FoundBusinessTests
    {
        [Fact]
        public void FoundsABusinessInTheChosenRegionAndItJoinsHomeAndTheBusinessList()
        {
            using var g = new Game();
            g.SignIn();
            // Each of the three filter dialogs closes with apply_btn, and the assertions pin the
            // filter texts the screen shows afterwards.
            g.Do("tap home_list 0 addBtn", "tap modalityCard", "check rent_chx", "tap apply_btn", "tap industryCard", "check roupas_chx",
                 "check ferragens_chx", "tap apply_btn", "tap valueCard", "type max_value_edt 20000", "tap apply_btn");
            Assert.Contains("modalityText  TextView  \"Buy\"", g.Screen);
            Assert.Contains("industryText  TextView  \"Liquor Store\"", g.Screen);

            // Offer row 2 is chosen first, and then region row 1, which is Riverside.
            g.Do("tap searchOffersBtn", "tap recyclerView 2 card", "tap recyclerView 0 region_layout", "tap createBusinessSelRegionRecyclerView 1 card");
            Assert.Contains("regionDetailTitle  TextView  \"Riverside\"", g.Screen);
            g.Do("tap regionDetailConfirmBtn");
            Assert.Contains("region_text  TextView  \"Riverside\"", g.Screen);

            g.Do("tap recyclerView 0 card", "type businessNameEdt Dora Drinks", "tap confirmBtn");
            // Founding costs $ 12.000 and one turn, so after the restart home shows 50.000 −
            // 12.000 = 38.000 and 40 − 1 = 39 turns.
            Assert.Contains("operation_cost_money_text  TextView  \"$ 12.000\"", g.Screen);
            Assert.Contains("operation_cost_turns_text  TextView  \"1\"", g.Screen);
            // Confirming ends on the transfer screen rather than home, so Restart is what brings
            // the test back to home.
            g.Do("tap confirm_btn");
            Assert.StartsWith("== FinancesTransferActivity", g.Screen);

            g.Restart();
            Assert.Contains("name_text  TextView  \"Dora Drinks\"", g.Screen);
            Assert.Contains("segment_text  TextView  \"Retail / Liquor Store\"", g.Screen);
            Assert.Contains("home_balance_text  TextView  \"$ 38.000\"", g.Screen);
            Assert.Contains("home_turns_text  TextView  \"39\"", g.Screen);
            g.Do("tap home_business_types_btn", "tap card_companies");
            Assert.StartsWith("== BusinessListActivity", g.Screen);
            Assert.Contains("name_text  TextView  \"Dora Drinks\"", g.Screen);
        }

        [Fact]
        public void ASecondBusinessNeedsTheExpansionLicenceAndTheSheetStopsWhatTheMoneyCannotPay()
        {
            using var g = new Game();
            g.SignIn();
            // The first business is founded on a property the character already owns, which is
            // shown as Paid.
            g.Do("tap home_list 0 addBtn", "tap searchOffersBtn", "tap recyclerView 0 card", "tap recyclerView 0 properties_btn");
            Assert.Contains("value_text  TextView  \"Paid\"", g.Screen);
            g.Do("tap recyclerView 0 card", "type businessNameEdt Dora Clothes", "tap confirmBtn", "tap confirm_btn");
            Assert.StartsWith("== FinancesTransferActivity", g.Screen);

            g.Restart();
            g.Do("tap home_list 0 addBtn", "tap searchOffersBtn");
            Assert.StartsWith("== CreateBusinessLicenseActivity", g.Screen);
            Assert.Contains("licenseNameV  TextView  \"Tycoon\"", g.Screen);
            // With one business already founded, the offers lead to the licence screen, whose $
            // 20.000 cost is set against the $ 35.000 left after the first business.
            g.Do("tap confirmBtn");
            Assert.Contains("operation_cost_money_text  TextView  \"$ 20.000\"", g.Screen);
            Assert.Contains("balance_text  TextView  \"$ 35.000\"", g.Screen);
            g.Do("tap confirm_btn");
            Assert.StartsWith("== CreateBusinessOffersActivity", g.Screen);

            // The offer at row 1 is refused for lack of funds, and its alert is dismissed before
            // backing out.
            g.Do("tap recyclerView 1 card", "tap recyclerView 0 card", "type businessNameEdt Dora Tools", "tap confirmBtn", "tap confirm_btn");
            Assert.Contains("Insufficient funds to perform the operation.", g.Screen);
            // Row 2 is the $ 12.000 offer from the first test, which the 35.000 − 20.000 = 15.000
            // left still covers, leaving $ 3.000.
            g.Do("button OK", "back", "back", "back", "tap recyclerView 2 card", "tap recyclerView 0 card", "type businessNameEdt Dora Drinks", "tap confirmBtn", "tap confirm_btn");
            Assert.StartsWith("== FinancesTransferActivity", g.Screen);

            g.Restart();
            Assert.Contains("name_text  TextView  \"Dora Clothes\"", g.Screen);
            Assert.Contains("name_text  TextView  \"Dora Drinks\"", g.Screen);
            Assert.DoesNotContain("Dora Tools", g.Screen);
            // The refused business leaves no trace, and turns fall by three, from 40 to 37, across
            // the three completed operations.
            Assert.Contains("home_balance_text  TextView  \"$ 3.000\"", g.Screen);
            Assert.Contains("home_turns_text  TextView  \"37\"", g.Screen);
            // the own property's structures come with the business
            g.Do("tap home_list 5 card");
            Assert.Contains("nameText  TextView  \"Dora Clothes\"", g.Screen);
            Assert.Contains("productCountText  TextView  \"0/500\"", g.Screen);
        }
    }
}
