/*
 * Drives the business-management screens end to end through the Game harness. Each test builds its
 * own Game, signs in, sends text commands such as "tap list row view", "back" or "button OK"
 * through Do, and checks the text that Screen returns. That text starts with an "== Activity"
 * header and lists "-- Fragment" lines and each view as id, view type and quoted value, which is
 * what the StartsWith and Contains checks match. Cash, area and capacity figures depend on the
 * steps taken earlier in the same test, so reordering steps changes the expected numbers.
 */
using Xunit;

namespace PriteMex.Tests
{
    public class RunBusinessTests
    {
        [Fact]
        public void ManageScreenListsTheModulesAndEachOpensItsScreen()
        {
            using var g = new Game();
            g.SignIn();
            g.Do("tap home_list 1 card");
            // home_list row 1 opens Demo Fashion; the header shows its name, chain code, product
            // count against capacity and the current round's hours.
            Assert.StartsWith("== ManageBusinessActivity", g.Screen);
            Assert.Contains("nameText  TextView  \"Demo Fashion\"", g.Screen);
            Assert.Contains("chainAbreviation  TextView  \"DEM-2\"", g.Screen);
            Assert.Contains("productCountText  TextView  \"210/500\"", g.Screen);
            Assert.Contains("Round 11 from 08:00 to 18:00 hrs", g.Screen);
            // Module cards start at recyclerView row 1, so row i + 1 maps to screens[i]. Row 0 is
            // the header, which carries its own buttons such as realtimeEventsCard, alertsCard and
            // settingsBtn.
            var screens = new[] { "ShowcaseAreasListActivity", "StorageCategoriesListActivity", "EmployeesActivity", "ServicesActivity", "StructuresActivity", "FinancesActivity" };
            for (int i = 0; i < screens.Length; i++)
            {
                g.Do($"tap recyclerView {i + 1} card");
                Assert.StartsWith("== " + screens[i], g.Screen);
                // Going back to ManageBusinessActivity before the next tap keeps the row indexes
                // pointing at the same list.
                g.Do("back");
            }
            g.Do("tap recyclerView 0 realtimeEventsCard");
            Assert.StartsWith("== RealtimeEventsActivity", g.Screen);
        }

        [Fact]
        public void AlertsAndTheBusinessProfileWithMetricsAndValuation()
        {
            using var g = new Game();
            g.SignIn();
            g.Do("tap home_list 1 card", "tap recyclerView 0 alertsCard");
            Assert.StartsWith("== BusinessAlertsActivity", g.Screen);
            Assert.Contains("alert_text  TextView  \"Jeans are running low\"", g.Screen);
            // settingsBtn then btnInventory reaches the business profile from the owner's side.
            g.Do("back", "tap recyclerView 0 settingsBtn", "tap btnInventory");
            Assert.Contains("-- BusinessProfileFragment", g.Screen);
            Assert.Contains("businessName  TextView  \"Demo Fashion\"", g.Screen);

            // Four backs unwind to HomeActivity. The rankings path then opens the same profile
            // fragment from a ranking entry, where the 11 rounds of uptime match the Round 11
            // shown in the header.
            g.Do("back", "back", "back", "back", "tap home_menu_btn", "tap rankingsBtn", "tap itemsList 0", "tap recyclerView 1");
            Assert.Contains("-- BusinessProfileFragment", g.Screen);
            Assert.Contains("valuationText  TextView  \"$ 16.000\"", g.Screen);
            Assert.Contains("uptimeText  TextView  \"11 rounds\"", g.Screen);
            Assert.Contains("scoreText  TextView  \"650\"", g.Screen);
        }

        [Fact]
        public void MoveUpgradeTwoStructuresAndRestructureEachShowOnTheNextRead()
        {
            using var g = new Game();
            g.SignIn();
            // For this business, module row 4 is Structures, while for Demo Fashion the same
            // module sits at row 5, so module rows depend on the business opened.
            g.Do("tap home_list 3 card", "tap recyclerView 4 card");
            Assert.Contains("totalAreaText  TextView  \"Useful Area: 120 m²\"", g.Screen);
            // changeBuildingBtn lists buildings to move into; row 1 is a listing priced at $ 30K.
            g.Do("tap stuctursList 0 changeBuildingBtn", "tap recyclerView 1 card");
            Assert.Contains("base_price  TextView  \"$ 30K\"", g.Screen);
            // Row 4 of the restructure list holds its confirm button. After the move, the useful
            // area rises from 120 to 200 m².
            g.Do("tap restructureBuilding_structuresList 4 restructure_btn", "tap confirm_btn");
            Assert.StartsWith("== StructuresActivity", g.Screen);
            Assert.Contains("totalAreaText  TextView  \"Useful Area: 200 m²\"", g.Screen);
            Assert.Contains("usuarioDinheiro  TextView  \"$ 30K\"", g.Screen);
            g.Do("tap stuctursList 0 changeBuildingBtn");
            // Property #000502 must no longer be offered once the move is done.
            Assert.DoesNotContain("Property #000502", g.Screen);

            // Upgrading structure rows 1 and 3 raises one capacity to 800 items and another to 2
            // checkouts.
            g.Do("back", "tap stuctursList 1 structureUpgradeBtn", "tap confirm_btn", "tap stuctursList 3 structureUpgradeBtn", "tap confirm_btn");
            Assert.Contains("structureCapText  TextView  \"Capacity: 800 items\"", g.Screen);
            Assert.Contains("structureCapText  TextView  \"Capacity: 2 checkouts\"", g.Screen);

            // restructuring moves a level from Storage to Showcase; only the level bought is paid
            g.Do("tap stuctursList 0 restructureBuildingBtn");
            Assert.Contains("base_price  TextView  \"Paid\"", g.Screen);
            // Downgrade row 1 and upgrade row 2, then confirm through row 4. The capacities 500
            // and 300 items replace the 800 reached above, and an area of 110m² no longer appears
            // anywhere.
            g.Do("tap restructureBuilding_structuresList 1 structure_downgrade_btn", "tap restructureBuilding_structuresList 2 structure_upgrade_btn",
                 "tap restructureBuilding_structuresList 4 restructure_btn", "tap confirm_btn");
            Assert.StartsWith("== StructuresActivity", g.Screen);
            Assert.Contains("structureCapText  TextView  \"Capacity: 500 items\"", g.Screen);
            Assert.Contains("structureCapText  TextView  \"Capacity: 300 items\"", g.Screen);
            Assert.Contains("structureAreaText  TextView  \"Area: 60m²\"", g.Screen);
            Assert.DoesNotContain("110m²", g.Screen);
            // Cash falls from the $ 30K read after the move to $ 25.5K across both upgrades and
            // the restructure.
            Assert.Contains("usuarioDinheiro  TextView  \"$ 25.5K\"", g.Screen);
            Assert.Contains("usuarioTurnos  TextView  \"36\"", g.Screen);
        }

        [Fact]
        public void MovingIntoAnOwnPropertyIsFreeAndIntoAListingPaysIt()
        {
            using var g = new Game();
            g.SignIn();
            // properties_btn switches the move list to the player's own properties. Choosing one
            // shows "Paid" and an empty 0/500 capacity.
            g.Do("tap home_list 3 card", "tap recyclerView 4 card", "tap stuctursList 0 changeBuildingBtn", "tap recyclerView 0 properties_btn", "tap recyclerView 0 card");
            Assert.Contains("base_price  TextView  \"Paid\"", g.Screen);
            Assert.Contains("structure_capacity_textView  TextView  \"0/500\"", g.Screen);
            g.Do("tap restructureBuilding_structuresList 4 restructure_btn", "tap confirm_btn");
            Assert.Contains("totalAreaText  TextView  \"Useful Area: 100 m²\"", g.Screen);
            // Cash reads $ 60K after the free move, the baseline for the paid move below.
            Assert.Contains("usuarioDinheiro  TextView  \"$ 60K\"", g.Screen);

            g.Do("tap stuctursList 0 changeBuildingBtn", "tap recyclerView 3 card");
            Assert.Contains("base_price  TextView  \"$ 25K\"", g.Screen);
            g.Do("tap restructureBuilding_structuresList 4 restructure_btn", "tap confirm_btn");
            Assert.Contains("totalAreaText  TextView  \"Useful Area: 130 m²\"", g.Screen);
            // Taking the $ 25K listing moves cash from $ 60K to $ 35K, and the useful area becomes
            // 130 m².
            Assert.Contains("usuarioDinheiro  TextView  \"$ 35K\"", g.Screen);
            g.Do("tap stuctursList 0 changeBuildingBtn");
            // Property #002201 is no longer offered for moving, while Property #002101 is now
            // listed under properties_btn.
            Assert.DoesNotContain("Property #002201", g.Screen);
            g.Do("tap recyclerView 0 properties_btn");
            Assert.Contains("Property #002101", g.Screen);
        }

        [Fact]
        public void AnUpgradeTheBusinessCannotPayOrTheBuildingCannotHoldIsRefused()
        {
            using var g = new Game();
            g.SignIn();
            // chain_list 1 selects the chain's second business before it is opened; its Structures
            // module is at row 5. The first upgrade goes through and the second is refused for
            // cash.
            g.Do("tap chain_list 1 chainBusinessItem", "tap home_list 1 card", "tap recyclerView 5 card", "tap stuctursList 2 structureUpgradeBtn", "tap confirm_btn",
                 "tap stuctursList 1 structureUpgradeBtn");
            Assert.Contains("Your business does not have enough cash balance.", g.Screen);
            // Cash is still $ 1.5K after the refusal, so a refused upgrade charges nothing; the
            // same check follows the area refusal.
            Assert.Contains("usuarioDinheiro  TextView  \"$ 1.5K\"", g.Screen);
            // 50 + 60 + 15 m² would not fit the 120 m² building
            g.Do("button OK", "tap stuctursList 3 structureUpgradeBtn", "tap confirm_btn");
            Assert.Contains("Your business does not have a avalaible area for this expansion.", g.Screen);
            Assert.Contains("usuarioDinheiro  TextView  \"$ 1.5K\"", g.Screen);
        }

        [Fact]
        public void ClosingListsTheOpenAccountsAndRemovesTheBusiness()
        {
            using var g = new Game();
            g.SignIn();
            // Closing is started from the settings menu on the business header.
            g.Do("tap home_list 1 card", "tap recyclerView 0 settingsBtn", "tap btnCloseBusiness");
            Assert.StartsWith("== CloseBusinessActivity", g.Screen);
            // Open accounts appear as signed cash-flow rows, here a $ -1.200 outflow and a $ 3.55K
            // inflow. No bankruptcy checkbox is shown for this business.
            Assert.Contains("closeAccountsCashFlowValueRow  TextView  \"$ -1.200\"", g.Screen);
            Assert.Contains("closeAccountsCashFlowValueRow  TextView  \"$ 3.55K\"", g.Screen);
            Assert.DoesNotContain("bankruptCheck", g.Screen);
            g.Do("tap confirmBtn", "tap confirm_btn");
            Assert.StartsWith("== BusinessListActivity", g.Screen);
            // After both confirmations the player's cash shows $ 53.55K and Demo Fashion is gone
            // from the business list.
            Assert.Contains("dinheiro_txt  TextView  \"$ 53.55K\"", g.Screen);
            Assert.DoesNotContain("\"Demo Fashion\"", g.Screen);
            // Restart returns the first screen after relaunch. Demo Fashion II is still listed
            // while Demo Fashion stays closed, so the closing persists.
            Assert.Contains("\"Demo Fashion II\"", g.Restart());
            Assert.DoesNotContain("\"Demo Fashion\"", g.Screen);
        }
    }
}
