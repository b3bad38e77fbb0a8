/*
 * Checks buying, storage and showcase placement for Demo Tools, starting from the state described
 * in the comment above OpenDemoTools. Each figure asserted follows from those starting values and
 * the earlier steps of the same test.
 */
using Xunit;

namespace PriteMex.Tests
{
    public class StockTests
    {
        // Demo Tools (home row 2): $ 4.000, 40 turns, 40 hammers in a storage of 500, an empty front showcase of 200.
        static Game OpenDemoTools()
        {
            var g = new Game();
            g.SignIn();
            g.Do("tap home_list 2 card");
            return g;
        }

        [Fact]
        public void BuysTwoProductsAndStorageShowsThemByCategoryWithCostAndQuantity()
        {
            using var g = OpenDemoTools();
            // A quantity of 0 brings up a prompt instead of a cost.
            g.Do("tap recyclerView 2 card", "tap purchase_btn", "tap products_list 0 card", "type quantityEdt 0", "tap confirmBtn");
            Assert.Contains("Enter the number of units you want to buy.", g.Screen);
            g.Do("button OK", "type quantityEdt 5", "tap confirmBtn");
            // 5 hammers cost $ 60, which is $ 12 each, the unit cost shown later as R$ 12,00.
            Assert.Contains("operation_cost_money_text  TextView  \"$ 60\"", g.Screen);
            g.Do("tap confirm_btn");
            Assert.Contains("quantity_storage_text  TextView  \"995\"", g.Screen);
            g.Do("tap products_list 1 card", "type quantityEdt 2", "tap confirmBtn", "tap confirm_btn");
            // $ 4.000 − 60 − 3.820 leaves $ 120 for the 2 drills, and each purchase takes one
            // turn, from 40 to 38.
            Assert.Contains("tvDinheiro  TextView  \"$ 3.820\"", g.Screen);
            Assert.Contains("tvTurnos  TextView  \"38\"", g.Screen);

            g.Do("back");
            Assert.StartsWith("== StorageCategoriesListActivity", g.Screen);
            Assert.Contains("category_name_text  TextView  \"Tools\"", g.Screen);
            // The Tools count is 47: 40 + 5 = 45 hammers plus 2 drills.
            Assert.Contains("product_count_text  TextView  \"47\"", g.Screen);
            g.Do("tap categories_list 0 card");
            Assert.Contains("title  TextView  \"Storage (Tools)\"", g.Screen);
            // The pattern requires the Drill row to show 0 on the showcase and 2 in storage, in
            // that view order.
            Assert.Matches("\"Drill\"\\s+quantity_showcase_text  TextView  \"0\"\\s+quantity_storage_text  TextView  \"2\"", g.Screen);
            g.Do("tap products_list 0 card");
            Assert.StartsWith("== StorageProductDetailActivity", g.Screen);
            Assert.Contains("productName  TextView  \"Hammer\"", g.Screen);
            Assert.Contains("productCost  TextView  \"R$ 12,00\"", g.Screen);
            Assert.Contains("productStock  TextView  \"45\"", g.Screen);
        }

        [Fact]
        public void PutsAProductOnAShowcaseAreaWithTheMarginSliderThenChangesIt()
        {
            using var g = OpenDemoTools();
            g.Do("tap recyclerView 1 card", "tap areas_list 0 card", "tap add_btn", "tap categories_list 0 card", "tap products_list 0 card");
            Assert.Contains("productMarkup  TextView  \"108,33%\"", g.Screen);
            Assert.Contains("sliderMarkup  Slider  value 100,00%", g.Screen);
            g.Do("pick quantitySp 10", "slide sliderMarkup 50");
            // At the $ 12 cost, a 50% markup gives 12 × 1.5 = 18,00.
            Assert.Contains("sellPriceEdt  EditText  \"18,00\"", g.Screen);
            g.Do("tap confirmBtn", "tap confirm_btn");
            Assert.StartsWith("== ShowcaseAreaProductsActivity   back stack: HomeActivity > ManageBusinessActivity > ShowcaseAreasListActivity > ShowcaseAreaProductsActivity\n", g.Screen);
            Assert.Contains("quantity_area_text  TextView  \"10\"", g.Screen);
            Assert.Contains("sell_price_text  TextView  \"$ 18\"", g.Screen);
            Assert.Contains("markup_text  TextView  \"50,00%\"", g.Screen);

            // Typing a sell price of 30 after sliding to 60 leaves the slider at 100,00%, and 30
            // becomes the price.
            g.Do("tap products_list 0 card", "pick quantitySp 4", "slide sliderMarkup 60", "type sellPriceEdt 30");
            Assert.Contains("sliderMarkup  Slider  value 100,00%", g.Screen);
            g.Do("tap confirmBtn", "tap confirm_btn");
            Assert.Contains("quantity_area_text  TextView  \"4\"", g.Screen);
            // Cutting the showcase from 10 to 4 leaves storage at 40 − 4 = 36.
            Assert.Contains("quantity_storage_text  TextView  \"36\"", g.Screen);
            Assert.Contains("sell_price_text  TextView  \"$ 30\"", g.Screen);
            g.Do("back");
            // The area list shows 4 items against the showcase's capacity of 200.
            Assert.Contains("product_count_text  TextView  \"4/200\"", g.Screen);
        }
    }
}
