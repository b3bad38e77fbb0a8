/*
 * Checks home right after sign-in: the character's name, balance, turns and round, and the four
 * demo businesses. Each header button must open its screen directly on top of HomeActivity, and
 * back must return to home.
 */
using Xunit;

namespace PriteMex.Tests
{
    public class HomeTests
    {
        [Fact]
        public void HomeShowsTheCharacterAndItsBusinessesAndEachButtonOpensItsScreen()
        {
            using var g = new Game();
            g.SignIn();
            foreach (var shown in new[] { "home_name_text  TextView  \"Dora Demo\"", "home_balance_text  TextView  \"$ 50.000\"",
                                          "home_turns_text  TextView  \"40\"", "home_round_text  TextView  \"12\"",
                                          "\"Demo Fashion\"", "\"Demo Tools\"", "\"Demo Bank\"", "\"Demo Realty\"" })
                Assert.Contains(shown, g.Screen);

            foreach (var (button, screen) in new[] { ("home_menu_btn", "MenuActivity"), ("home_store_btn", "StoreActivity"),
                         ("home_news_btn", "NewsActivity"), ("home_email_btn", "EmailListActivity"), ("home_alerts_btn", "CharacterAlertsActivity"),
                         ("home_business_types_btn", "BusinessTypesActivity"), ("home_vip_pix_btn", "BecomeVipPixActivity"),
                         ("home_chain_payments_btn", "ChainFinancesPaymentsViewerActivity") })
            {
                // Device.Do is called directly here, which skips Game.Do's error check and leaves
                // g.Screen unchanged, so the screen is read through Device.Screen() instead.
                g.Device.Do("tap " + button);
                Assert.StartsWith("== " + screen + "   back stack: HomeActivity > " + screen, g.Device.Screen());
                g.Device.Do("back");
                Assert.StartsWith("== HomeActivity", g.Device.Screen());
            }
        }
    }
}
