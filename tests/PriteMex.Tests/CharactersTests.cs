/*
 * Covers a player's characters through Game's text commands: the first character made at sign-up,
 * adding, switching and deleting characters, accepting retirement, and equipping an inventory item
 * shown on the profile.
 */
using Xunit;

namespace PriteMex.Tests
{
    public class CharactersTests
    {
        [Fact]
        public void CreateSwitchAndDeleteCharacters()
        {
            using var g = new Game();
            g.Do("tap registerButton", "type usernameEditText maria", "type emailEditText maria@pritemex.test",
                 "type passwordEditText secret1", "type repeatpasswordEditText secret1", "tap signUpButton", "tap confirmBtn");
            Assert.Contains("Enter a first name with at least 3 characters.", g.Screen);
            g.Do("button OK", "type firstName Maria", "type lastName Silva", "tap confirmBtn");
            Assert.Contains("home_name_text  TextView  \"Maria Silva\"", g.Screen);

            // A newly added character becomes the active one on home.
            g.Do("tap home_menu_btn", "tap charactersBtn", "tap characters_list 0 addBtn", "type firstName Pedro", "type lastName Souza", "tap confirmBtn");
            Assert.Contains("home_name_text  TextView  \"Pedro Souza\"", g.Screen);
            // Card 0 of the list is Maria, and tapping it switches back to her.
            g.Do("tap home_menu_btn", "tap charactersBtn", "tap characters_list 0 cardView");
            Assert.Contains("home_name_text  TextView  \"Maria Silva\"", g.Screen);

            // Row 1 is Pedro, and deleting him asks for confirmation first.
            g.Do("tap home_menu_btn", "tap charactersBtn", "tap characters_list 1 delBtn");
            Assert.Contains("ConfirmCharacterDeletionFragment", g.Screen);
            g.Do("tap confirmBtn");
            Assert.DoesNotContain("Pedro", g.Screen);
            Assert.Contains("Maria Silva", g.Screen);
        }

        [Fact]
        public void AcceptingRetirementRestartsHomeWithoutTheCharacter()
        {
            using var g = new Game();
            // This account starts with a retirement offer.
            g.SignIn("vera@pritemex.test", "vera123");
            Assert.Contains("CharacterRetirementFragment", g.Screen);
            Assert.Contains("Vera Veteran can retire now", g.Screen);
            g.Do("tap home_store_btn", "back");
            // The offer appears once, not again after leaving and coming back.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(g.Screen, "-- CharacterRetirementFragment"));
            g.Do("tap cardAcceptRetirement");
            Assert.StartsWith("== ChooseCharacterActivity", g.Screen);
            Assert.DoesNotContain("Vera", g.Screen);
            // The character made after retiring starts with 50 diamonds.
            g.Do("tap characters_list 0 addBtn", "type firstName Valeria", "type lastName Nova", "tap confirmBtn", "tap home_store_btn");
            Assert.Contains("diamondsBalanceText  TextView  \"50 diamonds\"", g.Screen);
        }

        [Fact]
        public void ProfileEquipsAnInventoryItemAndAlertsShow()
        {
            using var g = new Game();
            g.SignIn();
            g.Do("tap home_menu_btn", "tap inventoryBtn", "tap recyclerView 2", "tap equipItemBtn");
            Assert.Contains("equipItemBtn  Button  \"Unequip\"", g.Screen);
            Assert.Contains("playerAvatarBorderImg  ImageView  image https://uploads.cdn.example/cosmeticos/border_silver.png", g.Screen);
            g.Do("back", "back", "tap home_menu_btn");
            // The same silver border appears on each screen under a different image URL.
            Assert.Contains("avatarBorderImg  ImageView  image https://assets.example/items/border_silver.png", g.Screen);
            Assert.Contains("avatarImg  ImageView  image https://assets.example/items/avatar_classic.png", g.Screen);
            g.Do("tap inventoryBtn");
            // The row whose text ends in "#2503" has an image line and then the name "Silver
            // border".
            Assert.Matches("#2503\"\\s+itemImg[^\\n]*\\n\\s+itemNameText  TextView  \"Silver border\"", g.Screen);
            g.Do("back", "back", "tap home_alerts_btn");
            Assert.Contains("alert_title_text  TextView  \"Bill due\"", g.Screen);
        }
    }
}
