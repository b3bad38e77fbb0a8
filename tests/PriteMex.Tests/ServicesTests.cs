using Xunit;

namespace PriteMex.Tests
{
    public class ServicesTests
    {
        // Demo Fashion (home row 1): $ 8.000, 40 turns, a radio ad for 3 rounds and an essential cleaning for 5.
        static Game OpenServices()
        {
            var g = new Game();
            g.SignIn();
            g.Do("tap home_list 1 card", "back", "tap recyclerView 4 card");
            Assert.StartsWith("== ServicesActivity", g.Screen);
            return g;
        }

        [Fact]
        public void HiresTwoServicesOpensOneAndCancelsIt()
        {
            using var g = OpenServices();
            g.Do("tap add_btn", "tap servicos_list 1 card", "pick serviceconfirmSpinnerPrazo 2", "tap serviceconfirmConfirmBtn");
            Assert.Contains("operation_cost_money_text  TextView  \"$ 100\"", g.Screen);
            g.Do("tap confirm_btn", "tap add_btn", "tap servicos_list 2 card", "tap serviceconfirmConfirmBtn", "tap confirm_btn");
            Assert.StartsWith("== ServicesActivity   back stack: HomeActivity > ManageBusinessActivity > ServicesActivity\n", g.Screen);
            Assert.Contains("\"Flyers (Advertising)\"", g.Screen);
            Assert.Contains("roundsText  TextView  \"1 round\"", g.Screen);

            g.Do("tap services_list 2 card");
            Assert.Contains("tvRoundsLeft  TextView  \"3 rounds\"", g.Screen);
            Assert.Contains("tvMoneyInHand  TextView  \"$ 7.820\"", g.Screen);
            g.Do("tap cancelBtn", "tap confirm_btn");
            Assert.Contains("Operation performed successfully!", g.Screen);
            Assert.Equal(3, g.Screen.Split("rowTitle").Length - 1);

            g.Do("tap services_list 1 card");
            Assert.Contains("cannot be canceled", g.Screen);
            Assert.DoesNotContain("cancelBtn", g.Screen);
        }
    }
}
