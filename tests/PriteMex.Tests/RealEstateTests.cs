/*
 * Covers the real estate business and the character's properties: captations, brokerages, buying
 * and selling offers, auctions, and properties in use. Realty signs in, opens home row 4, checks
 * that it is Demo Realty, and hands the Game to the test, which disposes it. Inside the realty,
 * module rows lead to lists whose rows are tapped by index. The money checks are sums built from
 * the prices and commissions shown. Two tests skip Realty and act as Demo Bank or as the character
 * instead.
 */
using Xunit;

namespace PriteMex.Tests
{
    public class RealEstateTests
    {
        static Game Realty()
        {
            var g = new Game();
            g.SignIn();
            g.Do("tap home_list 4 card");
            Assert.Contains("nameText  TextView  \"Demo Realty\"", g.Screen);
            return g;
        }

        [Fact]
        public void RealtySeesItsOffersAndBuysAPlayersPropertyForTheBusiness()
        {
            using var g = Realty();
            // In realty module 1, list row 0 holds captations and row 1 holds brokerages, and item
            // row 1 of each gives the details asserted.
            g.Do("tap recyclerView 1 card", "tap recyclerview 0 card", "tap recyclerView 1 card");
            Assert.StartsWith("== RealestateCaptationDetailActivity", g.Screen);
            Assert.Contains("MainTxt  TextView  \"Residence #01901\"", g.Screen);
            Assert.Contains("ReviewStatusTxt  TextView  \"Evaluation completed\"", g.Screen);
            g.Do("back", "back", "tap recyclerview 1 card", "tap recyclerView 1 card");
            Assert.StartsWith("== RealestateBrokerageDetailActivity", g.Screen);
            Assert.Contains("feedback  TextView  \"The visitor liked the balcony\"", g.Screen);
            // Row 3 of module 1 holds the realty's sale offers, and row 2 holds its buying offers.
            g.Do("back", "back", "tap recyclerview 3 card");
            Assert.StartsWith("== RealestateSellOffersActivity", g.Screen);
            Assert.Contains("sellPriceText  TextView  \"$ 26.000\"", g.Screen);

            g.Do("back", "tap recyclerview 2 card");
            Assert.Contains("buildingNameText  TextView  \"Lot #02402\"", g.Screen);
            g.Do("tap recyclerView 0 propertiesBtn");
            Assert.Contains("sellerNameText  TextView  \"Bruno Broker\"", g.Screen);
            // Buying offer row 2 leaves the realty with $ 11.000 and removes that offer from the
            // list.
            g.Do("tap recyclerView 2 card", "tap popRealEstate_confirmBtn", "tap confirm_btn");
            Assert.StartsWith("== RealestateBuyOffersActivity", g.Screen);
            Assert.Contains("Operation performed successfully!", g.Screen);
            Assert.Contains("money  TextView  \"$ 11.000\"", g.Screen);
            Assert.DoesNotContain("Bruno Broker", g.Screen);
            g.Do("back", "back", "tap recyclerView 2 card", "tap recyclerview 0 card");
            Assert.Contains("buildingNameText  TextView  \"Property #02202\"", g.Screen);
        }

        [Fact]
        public void RealtyPutsABuildingOnSaleWithinItsPriceRangeAndReadsItBack()
        {
            using var g = Realty();
            // Asking 50.000 for building 2 exceeds its $ 36K cap, and the refusal dialog is closed
            // with Cancel.
            g.Do("tap recyclerView 2 card", "tap recyclerview 0 card", "tap itemList 2 card",
                 "type sellPrice 50000", "tap confirmBtn", "tap confirm_btn");
            Assert.Contains("The maximum sale value allowed for this building is $ 36K", g.Screen);
            // 24.000 fits within the range, and the sale price then shows on the building list.
            g.Do("button Cancel", "type sellPrice 24000", "tap confirmBtn", "tap confirm_btn");
            Assert.StartsWith("== RealestateBuildingsActivity", g.Screen);
            Assert.Contains("sellPriceText  TextView  \"$ 24.000\"", g.Screen);
            // The new sale offer is read back under module 1, row 3.
            g.Do("back", "back", "tap recyclerView 1 card", "tap recyclerview 3 card");
            Assert.Contains("buildingNameText  TextView  \"Lot #01802\"", g.Screen);
        }

        // The auction screen polls every second; a command there answers once the next poll has run.
        [Fact]
        public void AuctionRefusesABidNotAboveTheLastThenTakesOneAndListsItAsDisputed()
        {
            using var g = Realty();
            // The test first deposits 40.000 from the character into the realty's finances at
            // module row 6.
            g.Do("tap recyclerView 6 card", "tap financesHeaderDepositBtn", "type transfer_value_edt 40000", "tap confirm_btn", "tap confirm_btn", "back");
            g.Do("tap recyclerView 1 card", "tap recyclerview 2 card", "tap recyclerView 1 card", "tap realestate_auction_place_bid_btn", "tap confirm_btn");
            // Placing a bid without typing a value is refused, and the message names $ 21.000 as
            // the floor.
            Assert.Contains("Enter a bid greater than $ 21.000.", g.Screen);
            g.Do("button OK", "type bid_value_edt 55000", "tap confirm_btn");
            // A 55.000 bid is refused by the cap on how far a bid may exceed the last one.
            Assert.Contains("It's not allowed to place bids above 150% over the last bid or initial bid.", g.Screen);
            g.Do("button Cancel", "tap realestate_auction_place_bid_btn", "type bid_value_edt 22000", "tap confirm_btn");
            // 22.000 is accepted as bid 2 in the realty's name, and the next bid by the same
            // bidder is refused.
            Assert.Contains("Operation performed successfully!", g.Screen);
            Assert.Contains("bidNumberText  TextView  \"Bid 2\"\n        bidValueText  TextView  \"$ 22.000\"\n        realstateNameText  TextView  \"Demo Realty\"", g.Screen);
            g.Do("tap realestate_auction_place_bid_btn", "type bid_value_edt 23000", "tap confirm_btn");
            Assert.Contains("It's not allowed to place consecutive bids by the same user.", g.Screen);
            g.Do("button Cancel", "back", "back");
            // The auction now counts among the disputed offers, which show the realty's own bid.
            Assert.Contains("offersText  TextView  \"1 auction\"", g.Screen);
            g.Do("tap recyclerview 0 card");
            Assert.StartsWith("== RealestateDisputingOffersActivity", g.Screen);
            Assert.Contains("yourBidText  TextView  \"$ 22.000\"", g.Screen);
        }

        [Fact]
        public void BrokerageVisitSellsOnlyToAVisitorWhoPaysThePriceAndPaysTheCommission()
        {
            using var g = Realty();
            // The visitor on row 2 declines. Confirming row 1 closes the deal with a $ 5.520
            // commission, which brings the balance to $ 30.520.
            g.Do("tap recyclerView 1 card", "tap recyclerview 1 card", "tap recyclerView 1 card", "tap recyclerView 2 confirm_visitation_btn", "tap confirm_btn");
            Assert.Contains("brokerageResultFeedbackMsg  TextView  \"The visitor found the price too high\"", g.Screen);
            g.Do("tap brokerageResultCloseButton", "tap recyclerView 1 confirm_visitation_btn", "tap confirm_btn");
            Assert.Contains("brokerageResultCommissionValue  TextView  \"$ 5.520\"\n  brokerageResultFeedbackMsg  TextView  \"Done Deal!\"", g.Screen);
            Assert.Contains("balanceText  TextView  \"$ 30.520\"", g.Screen);
            g.Do("tap brokerageResultCloseButton", "back");
            // The sold brokerage leaves the offers list empty.
            Assert.Contains("\"0 offers\"", g.Screen);

            // A brokerage begun from a captation gets its own visitors: the first finds $ 135K too high, the next buys.
            g.Do("tap recyclerview 0 card", "tap recyclerView 1 card", "tap AcceptReviewBtn", "tap confirm_btn", "back", "tap recyclerview 1 card");
            // Accepting the captation's review creates a brokerage with two scheduled visits.
            Assert.Contains("schedulesText  TextView  \"2\"", g.Screen);
            g.Do("tap recyclerView 1 card", "tap recyclerView 2 confirm_visitation_btn", "tap confirm_btn");
            Assert.Contains("brokerageResultFeedbackMsg  TextView  \"The visitor found the price too high\"", g.Screen);
            g.Do("tap brokerageResultCloseButton", "tap recyclerView 1 confirm_visitation_btn", "tap confirm_btn");
            // The commission is added in full: 30.520 + 6.750 = 37.270.
            Assert.Contains("brokerageResultCommissionValue  TextView  \"$ 6.750\"\n  brokerageResultFeedbackMsg  TextView  \"Done Deal!\"", g.Screen);
            Assert.Contains("balanceText  TextView  \"$ 37.270\"", g.Screen);
        }

        [Fact]
        public void APropertyWithABusinessInItIsListedInUseAndCannotBeSold()
        {
            using var g = new Game();
            g.SignIn();
            // Demo Bank moves into a property the character owns and restructures it, so the
            // character's property list then shows that property tied to the bank.
            g.Do("tap home_list 3 card", "tap recyclerView 4 card", "tap stuctursList 0 changeBuildingBtn", "tap recyclerView 0 properties_btn", "tap recyclerView 0 card",
                 "tap restructureBuilding_structuresList 4 restructure_btn", "tap confirm_btn", "back", "back", "tap home_business_types_btn", "tap card_properties");
            Assert.Contains("buildingNameText  TextView  \"Property #002101\"", g.Screen);
            Assert.Contains("businessNameText  TextView  \"Demo Bank\"", g.Screen);
            g.Do("tap recyclerView 1 card");
            Assert.Contains("cannotSellText  TextView  \"This property is in use by a business and cannot be sold.\"", g.Screen);
            // A property in use offers no sale button.
            Assert.DoesNotContain("confirmBtn", g.Screen);
        }

        [Fact]
        public void CharacterBuysTwoPropertiesPutsOneOnSaleAndRemovesTheSale()
        {
            using var g = new Game();
            g.SignIn();
            // The character buys offer rows 1 and 4, spending 50.000 − 6.000 = 44.000 in all.
            g.Do("tap home_business_types_btn", "tap card_properties",
                 "tap recyclerView 0 addBtn", "tap recyclerView 1 card", "tap confirm_btn",
                 "tap recyclerView 0 addBtn", "tap recyclerView 4 card", "tap confirm_btn");
            Assert.StartsWith("== PropertiesListActivity", g.Screen);
            Assert.Contains("moneyTextView  TextView  \"$ 6.000\"", g.Screen);
            // notInUseBtn switches to the properties that have no business in them.
            g.Do("tap recyclerView 1 notInUseBtn");
            Assert.Contains("buildingNameText  TextView  \"Property #005001\"", g.Screen);
            // Bruno's lot, bought for $ 14.000, goes on sale at the base value the screen shows.
            g.Do("tap recyclerView 4 card", "tap confirmBtn", "tap confirm_btn");
            Assert.Contains("sellPriceText  TextView  \"$ 12.000\"", g.Screen);
            Assert.Contains("removeOfferBtn", g.Screen);
            // Removing the offer clears the sale price and brings the confirm button back.
            g.Do("tap removeOfferBtn", "tap confirm_btn");
            Assert.Contains("Operation performed successfully!", g.Screen);
            Assert.DoesNotContain("sellPriceText", g.Screen);
            Assert.Contains("confirmBtn", g.Screen);
        }
    }
}
