/*
 * Covers registration checks, login and logout, guest entry and password recovery. It also checks
 * that a signed-in session survives Game.Restart until the player logs out.
 */
using Xunit;

namespace PriteMex.Tests
{
    public class SignInTests
    {
        [Fact]
        public void RegisterChecksThenSignsUpAndHomeSurvivesARestartUntilLogout()
        {
            using var g = new Game();
            Assert.StartsWith("== MainActivity", g.Screen);
            g.Do("tap registerButton", "type usernameEditText abc", "type emailEditText joe@pritemex.test",
                 "type passwordEditText secret1", "type repeatpasswordEditText secret1", "tap signUpButton");
            // The username abc has three characters, under the minimum of four.
            Assert.Contains("at least 4 characters", g.Screen);
            g.Do("button OK", "type usernameEditText joeplayer", "type repeatpasswordEditText other1", "tap signUpButton");
            // Only the username and repeat password are retyped; the other fields keep the values
            // typed before.
            Assert.Contains("must be the same as the Password", g.Screen);
            g.Do("button OK", "type usernameEditText joe2player", "type emailEditText demo@pritemex.test", "type repeatpasswordEditText secret1", "tap signUpButton");
            Assert.Contains("already registered", g.Screen);
            // back leaves the error dialog on screen, as the login test shows; button OK dismisses
            // it.
            g.Do("back", "button OK", "type usernameEditText joeplayer", "type emailEditText joe@pritemex.test", "tap signUpButton");
            Assert.StartsWith("== CreateCharacterActivity", g.Screen);
            // A new account lands on character creation and, after a restart, on character choice.
            Assert.StartsWith("== ChooseCharacterActivity", g.Restart());
        }

        [Fact]
        public void LoginRefusesAWrongPasswordThenEntersHomeAndLogsOutFromMenu()
        {
            using var g = new Game();
            g.SignIn(password: "wrong");
            Assert.Contains("Email/Password invalid", g.Screen);
            g.Do("back");
            // back does not dismiss the login error dialog.
            Assert.Contains("Email/Password invalid", g.Screen);
            g.Do("button OK", "type passwordEditText demo123", "tap signInButton");
            Assert.StartsWith("== HomeActivity", g.Screen);
            Assert.Contains("home_name_text  TextView  \"Dora Demo\"", g.Screen);

            Assert.StartsWith("== HomeActivity", g.Restart());
            g.Do("tap home_menu_btn", "tap logoutBtn");
            Assert.StartsWith("== MainActivity", g.Screen);
            Assert.StartsWith("== MainActivity", g.Restart());
        }

        [Fact]
        public void GuestLoginAndPasswordRecovery()
        {
            using var g = new Game();
            g.Do("tap loginButton", "tap forgotPasswordTextView", "type email_edt demo@pritemex.test", "tap confirm_btn");
            Assert.Contains("Email sent", g.Screen);
            // Guest entry skips sign-in and goes straight to character choice.
            g.Do("button OK", "back", "tap guestLink");
            Assert.StartsWith("== ChooseCharacterActivity", g.Screen);
        }
    }
}
