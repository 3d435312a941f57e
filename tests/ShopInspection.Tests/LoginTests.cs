/*
 * Tests of the login page through scripted commands: the initial form, a successful login that
 * stores the username in Preferences and remembers the shop across a restart, and failed attempts
 * that raise alerts and stay on the page.
 */
using Xamarin.Essentials;
using ShopInspection.Globals;
using Xunit;

namespace ShopInspection.Tests
{
    public class LoginTests : PhoneTest
    {
        public LoginTests(ApiFixture api) : base(api) { }

        [Fact]
        public void TheHostStartsOnTheLoginPage()
        {
            Assert.Contains("== Login ==", Shown);
            Assert.Contains("picker \"Select Shop\": (none)  items: Phoenix | Salt Lake City | Tolleson", Shown);
            Assert.Contains("entry \"Username\"", Shown);
            Assert.Contains("entry \"Password\"", Shown);
            Assert.Contains("button: Login", Shown);
        }

        [Fact]
        public void AValidLoginOpensTheMainMenu()
        {
            Do("pick \"Select Shop\" Phoenix", "type Username jsmith");
            // The username is upper-cased as it is typed.
            Assert.Contains("entry \"Username\": JSMITH", Screen());
            Do("type Password shop123", "enter Password");
            Assert.Contains("Start New Inspection", Screen());
            // The stored username lands in preferences.json under the data folder, where it
            // survives the Restart below.
            Assert.Equal("JSMITH", Preferences.Get(Constants.LAST_USERNAME_TO_LOGIN, ""));

            // the shop list is kept and the last shop is chosen on the next start
            Restart();
            Assert.Contains("picker \"Select Shop\": Phoenix", Shown);

            // a password with & and + reaches the server as typed
            Login("rlee", "tires&rims+1");
            // The login succeeds only if the & and + in the password are not altered on the way to
            // the server.
            Assert.Contains("Start New Inspection", Shown);
        }

        [Fact]
        public void ALoginThatFailsStaysOnTheLoginPage()
        {
            Do("tap Login");
            Assert.Contains("!! alert: Login Failed: Please enter a username.", Shown);
            Do("answer Ok", "answer Ok");

            Do("type Username jsmith", "type Password shop123", "tap Login");
            // Valid credentials still fail when no shop has been picked.
            Assert.Contains("!! alert: Login Failed: Error with shop picker. No shop name found.", Shown);
            Do("answer Ok");

            Login(password: "wrong");
            // The error names the user in upper case, as stored.
            Assert.Contains("!! alert: Login Failed: The password for JSMITH is incorrect.", Shown);
            Do("answer Ok");
            Assert.Contains("== Login ==", Screen());
        }
    }
}
