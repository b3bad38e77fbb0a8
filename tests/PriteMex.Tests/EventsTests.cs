/*
 * Exercises the screens that mostly display data: realtime events, emails, news and rankings. Each
 * test signs in on a fresh Game and navigates by tapping list rows by index or named buttons,
 * asserting on the screen dump. The figures agree across screens. The realtime sales report and
 * the emailed sales report both total $ 240, which is also the Sales bar of Demo Fashion's cash
 * flow chart in the finances tests.
 */
using Xunit;

namespace PriteMex.Tests
{
    public class EventsTests
    {
        [Fact]
        public void RealtimeEventsOpenASaleAVisitABoostAndASalesReport()
        {
            using var g = new Game();
            g.SignIn();
            // Home row 1 is Demo Fashion, and the events card is tapped here without the back that
            // the other Demo Fashion tests use first.
            g.Do("tap home_list 1 card", "tap realtimeEventsCard");
            Assert.StartsWith("== RealtimeEventsActivity", g.Screen);
            Assert.Contains("round_text  TextView  \"Round 12\"", g.Screen);
            Assert.Contains("3 visitors in your business.", g.Screen);

            // Rows 1 and 2 of events_list are a sale and a visit, while row 0 is tapped on its
            // boostBtn to open the boost dialog.
            g.Do("tap events_list 1");
            Assert.StartsWith("== RealtimeEventsSaleDatailActivity", g.Screen);
            Assert.Contains("\"#2 installment:\"", g.Screen);
            g.Do("back", "tap events_list 2");
            Assert.StartsWith("== RealtimeEventsVisitDatailActivity", g.Screen);
            Assert.Contains("\"Nice shirts!\"", g.Screen);
            // The visit detail must show the visitor's comment and no empty-list placeholder.
            Assert.DoesNotContain("empty_list_text", g.Screen);
            g.Do("back", "tap events_list 0 boostBtn");
            Assert.Contains("dialog_title  TextView  \"Clothing Boost\"", g.Screen);

            g.Do("back", "tap reportsBtn");
            Assert.Contains("\"Sales Report from 11:00 to 21:00\"", g.Screen);
            // Report row 1 opens the sales report, whose $ 240 total matches the sales figure seen
            // elsewhere.
            g.Do("tap reports_list 1");
            Assert.StartsWith("== RealtimeEventsSaleReportActivity", g.Screen);
            Assert.Contains("TotalPayment  TextView  \"$ 240\"", g.Screen);
            Assert.Contains("Early access: see the purchase channels", g.Screen);
        }

        [Fact]
        public void EmailsOpenAMessageAndASalesReportThenDeleteTwo()
        {
            using var g = new Game();
            g.SignIn();
            g.Do("tap home_email_btn", "tap recycler_view 1 emailRowCard");
            Assert.StartsWith("== EmailSalesReportActivity", g.Screen);
            Assert.Contains("emp_nome_fantasia_txt  TextView  \"Demo Fashion\"", g.Screen);
            Assert.Contains("total_venda_txt  TextView  \"$ 240\"", g.Screen);
            g.Do("back", "tap recycler_view 2 emailRowCard");
            Assert.StartsWith("== EmailMessageActivity", g.Screen);
            Assert.Contains("mail_message_txt  TextView  \"Welcome to PriteMex!\"", g.Screen);

            // Pressing delete before anything is selected brings up the alert asserted next, and
            // emails are then selected by their row checkboxes.
            g.Do("back", "tap emailHeaderSelectBtn", "tap emailHeaderDeleteImg");
            Assert.Contains("Select emails to be removed.", g.Screen);
            g.Do("button OK", "tap recycler_view 1 emailRowCheckbox", "tap recycler_view 3 emailRowCheckbox");
            Assert.Contains("\"2 selected\"", g.Screen);
            // After rows 1 and 3 are removed, only the welcome message from row 2 remains, hence
            // the singular count.
            g.Do("tap emailHeaderDeleteImg", "button Remove");
            Assert.Contains("emailHeaderNumberEmailsText  TextView  \"1 email\"", g.Screen);
            Assert.Contains("\"Welcome\"", g.Screen);
            Assert.DoesNotContain("\"Tip\"", g.Screen);
        }

        [Fact]
        public void NewsListsTheNews()
        {
            using var g = new Game();
            g.SignIn();
            g.Do("tap home_news_btn");
            Assert.StartsWith("== NewsActivity", g.Screen);
            Assert.Contains("alert_text  TextView  \"Real estate is here\"", g.Screen);
        }

        [Fact]
        public void RankingsByPatrimonyAndCashOpenAnotherPlayersProfile()
        {
            using var g = new Game();
            g.SignIn();
            g.Do("tap home_menu_btn", "tap rankingsBtn");
            Assert.StartsWith("== RankingsActivity", g.Screen);
            // Assert.Matches lets any whitespace sit between the [1] rank marker and the name
            // field, so row indentation does not affect the match.
            Assert.Matches("\\[1\\]\\s+character_name  TextView  \"Ana Rival\"", g.Screen);
            // The signed-in character's row also carries its border and avatar images, matched by
            // file name only.
            Assert.Matches("\"Dora Demo\"\\s+rank_border_image  ImageView  image \\S+border_gold.png\\s+rank_image  ImageView  image \\S+avatar_classic.png", g.Screen);
            Assert.Contains("rank_value  TextView  \"$ 382K\"", g.Screen);
            // Cash ranking puts a different character first, and itemsList row 1 opens that
            // player's profile with money rank #1.
            g.Do("tap cashBtn");
            Assert.Matches("\\[1\\]\\s+character_name  TextView  \"Vera Veteran\"", g.Screen);
            g.Do("tap itemsList 1");
            Assert.Contains("-- CharacterProfileFragment", g.Screen);
            Assert.Contains("playerNameText  TextView  \"Vera Veteran\"", g.Screen);
            Assert.Contains("money_rank_text  TextView  \"Rank #1\"", g.Screen);
        }
    }
}
