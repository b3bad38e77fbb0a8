/*
 * Covers the store: the catalogue of consumables, cosmetics and VIP, payment attempts through
 * Google Play billing and Pix, and rewarded ads for turns and cash. In the purchase tests the
 * diamond balance stays at 0 and VIP stays inactive, so failed or unconfirmed payments are checked
 * to grant nothing.
 */
using Android.BillingClient.Api;
using Xunit;

namespace PriteMex.Tests
{
    public class StoreTests
    {
        [Fact]
        public void StoreShowsConsumablesCosmeticsOfTwoTypesAndVipWithItsSupporterFeatures()
        {
            using var g = new Game();
            g.SignIn();
            g.Do("tap home_store_btn");
            foreach (var shown in new[] { "\"100 diamonds\"", "\"20 turns\"", "\"$ 10,000\"", "diamondsBalanceText  TextView  \"0 diamonds\"", "\"Avatars\"", "\"Borders\"" })
                Assert.Contains(shown, g.Screen);

            g.Do("tap cosmeticsTypesRv 0 cosmetic_type_card");
            Assert.Contains("cosmeticTypeTitleText  TextView  \"Avatars\"", g.Screen);
            // Do returns the resulting screen text, so its result can be asserted directly.
            Assert.Contains("\"Tycoon avatar\"", g.Do("tap recyclerView 0 card"));
            Assert.Contains("Item already purchased.", g.Screen);
            g.Do("tap recyclerView 1 card", "tap buyCosmeticBtn");
            // With 0 diamonds, the cosmetic in row 1 cannot be bought.
            Assert.Contains("You don't have enough diamonds for this purchase.", g.Screen);
            g.Do("button Cancel", "back", "tap cosmeticsTypesRv 1 cosmetic_type_card");
            Assert.Contains("\"Gold border\"", g.Screen);

            g.Do("back", "tap store_list 0 card");
            Assert.StartsWith("== BecomeVipActivity", g.Screen);
            foreach (var shown in new[] { "featureTitleText  TextView  \"Early access\"", "featureDescriptionText  TextView  \"A supporter badge\"", "subscriptionPrice  TextView  \"" })
                Assert.Contains(shown, g.Screen);
            // No active-subscription button is shown for an account without VIP.
            Assert.DoesNotContain("activeSubscriptionBtn", g.Screen);
        }

        [Fact]
        public void GooglePlayEndsUnpaidAndPixOnlyHandsOverACodeSoNothingIsGranted()
        {
            using var g = new Game();
            g.SignIn();
            g.Do("tap home_store_btn", "tap consumableRv 0 card");
            Assert.Contains("product_name  TextView  \"100 diamonds\"", g.Screen);
            g.Do("tap credit_card_btn");
            // Billing fails with Cod 02 for both the consumable and the subscription, and VIP
            // stays inactive.
            Assert.Contains("Could not get data (Cod 02)", g.Screen);
            g.Do("button Cancel", "tap home_store_btn", "tap store_list 0 card", "tap creditCardBtn");
            Assert.Contains("There was an error on processing (Cod 02)", g.Screen);
            Assert.DoesNotContain("activeSubscriptionBtn", g.Screen);

            g.Do("button Cancel", "back", "tap home_vip_pix_btn");
            // Pix hands a VIEW intent carrying a payment code outside the app. Returning to the
            // store shows no diamonds credited and no active VIP.
            Assert.Matches("-- outside the app: android.intent.action.VIEW 00020126PIX\\S+", g.Screen);
            g.Do("back", "tap home_store_btn");
            Assert.Contains("diamondsBalanceText  TextView  \"0 diamonds\"", g.Screen);
            g.Do("tap store_list 0 card");
            Assert.Contains("subscriptionCard  CardView", g.Screen);
            Assert.DoesNotContain("activeSubscriptionBtn", g.Screen);
        }

        [Fact]
        public void APurchaseGooglePlayReportsIsStillCheckedByTheServer()
        {
            // SetTestPurchase is a static call, so the finally block clears it with null even when
            // an assertion fails.
            BillingClient.SetTestPurchase("diamantes_1", "token-not-paid");
            try
            {
                using var g = new Game();
                g.SignIn();
                g.Do("tap home_store_btn");
                // A purchase the billing client reports as done still gives the Cod 02 error when
                // the store opens, and no diamonds are credited.
                Assert.Contains("Could not get data (Cod 02)", g.Screen);
                g.Do("button Cancel", "tap home_store_btn");
                Assert.Contains("diamondsBalanceText  TextView  \"0 diamonds\"", g.Screen);
            }
            finally { BillingClient.SetTestPurchase(null); }
        }

        [Fact]
        public void RewardedAdGrantsTurnsOnceAndHomeShowsThem()
        {
            using var g = new Game();
            g.SignIn();
            g.Do("tap home_turns_add_btn");
            Assert.Contains("ads_count  TextView  \"Watch 1 of", g.Screen);
            g.Do("tap confirm");
            // Once the ad is counted, success_view replaces default_view and the home turns read
            // 45.
            Assert.Contains("success_view", g.Screen);
            Assert.DoesNotContain("default_view", g.Screen);
            Assert.Contains("home_turns_text  TextView  \"45\"", g.Screen);
            g.Do("back", "tap home_turns_add_btn");
            // The ad counter moves from 1 to 2 after one watched ad.
            Assert.Contains("ads_count  TextView  \"Watch 2 of", g.Screen);
        }

        [Fact]
        public void CashAdOfAnotherPlayerCountsItsAdsAndGrantsMoney()
        {
            using var g = new Game();
            // Signs in as a second player, whose first cash ad of 5 brings the home balance to $
            // 81.000.
            g.SignIn("ana@pritemex.test", "ana123");
            g.Do("tap home_cash_add_btn");
            Assert.Contains("ads_count  TextView  \"Watch 1 of 5\"", g.Screen);
            g.Do("tap confirm");
            Assert.Contains("home_balance_text  TextView  \"$ 81.000\"", g.Screen);
        }
    }
}
