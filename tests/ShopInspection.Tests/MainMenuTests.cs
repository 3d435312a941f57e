/*
 * Exercises the main menu through the phone driver: starting and leaving inspections, the saved
 * inspection list and how it survives restarts, reopening, multi-select delete, the settings
 * switches, sign out and company selection. Each Do call runs text commands and leaves the
 * resulting screen text in Shown, and the tests assert on that text. Inspect creates inspections
 * through the screens, while Saved writes them straight through the app's save routine, so a later
 * Restart and Login shows what the list reloads from the data folder. Row builds the text the list
 * shows for one truck inspection.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;
using ShopInspection.CustomViews;
using ShopInspection.Globals;
using ShopInspection.Models.InspectionModels;
using ShopInspection.Screens.CompanySelect;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Xunit;
using Functions = ShopInspection.Globals.Functions;

namespace ShopInspection.Tests
{
    /// <summary>
    /// Each test gets a new instance, so the base constructor gives it its own empty data folder
    /// and a freshly started app.
    /// </summary>
    public class MainMenuTests : PhoneTest
    {
        /// <summary>
        /// All phone tests share one API fixture through the "Phone" collection.
        /// </summary>
        public MainMenuTests(ApiFixture api) : base(api) { }

        // Pulls a unit (or a trailer alone) in a new inspection and goes back to the main menu.
        void Inspect(string unit = null, string trailer = null)
        {
            // The inspection only becomes a kept list entry once data is pulled; leaving before
            // the pull keeps nothing, as the first test shows.
            Do("tap Start New Inspection");
            if (unit != null) Do("type Unit " + unit);
            if (trailer != null) Do("type Trailer " + trailer);
            // "back" returns to the main menu, so consecutive Inspect calls each start from the
            // menu.
            Do("tap Pull Data", "back");
        }

        // Stores an inspection through the app's own saving, as an earlier session of the tablet would have.
        static InspectionModel Saved(string unit, double daysAgo)
        {
            // daysAgo is subtracted from the current time, so 6.1 gives a start more than six days
            // old and 5.9 one just under it.
            var model = new InspectionModel { Username = "JSMITH", InspectionDateTime = DateTime.Now.AddDays(-daysAgo) };
            model.Truck.VIN = "VIN" + unit;
            model.Truck.UnitNumber = unit;
            // SaveCurrentInspectionData takes no argument and saves whatever
            // Constants.CurrentInspection holds, so the model must be assigned first.
            Constants.CurrentInspection = model;
            Functions.Inspections.SaveCurrentInspectionData();
            return model;
        }

        /// <summary>
        /// The default image is the one the list shows for an inspection not yet submitted; a
        /// submitted one shows checkmarkgreen.png instead.
        /// </summary>
        static string Row(InspectionModel model, string image = "arrowyellow.png")
        {
            // Fields are separated by two spaces, and the start time uses DateTime's default
            // string form, so it must match how the list prints it.
            return $"Inspector  JSMITH  Unit#  {model.Truck.UnitNumber}  Starting Time  {model.InspectionDateTime}  {image}";
        }

        [Fact]
        public void StartNewInspectionOpensTheTabs()
        {
            Login();
            Do("tap Start New Inspection");
            Assert.Contains("== JSMITH Inspection ==\ntabs: [Qualifying]\n", Shown);
            Assert.Contains("button: Pull Data", Shown);

            // an inspection left before any data was pulled is not kept
            Do("back");
            // Back from an unpulled inspection leaves both the list and the saved data empty.
            Assert.Contains("list: 0 rows", Shown);
            Assert.Empty(Functions.Inspections.GetSavedCurrentInspectionData());
        }

        [Fact]
        public void LeavingAnInspectionListsItAndTheListSurvivesARestart()
        {
            Login();
            Inspect(unit: "4501");
            var truck = Constants.CurrentInspection;
            Inspect(trailer: "53150");
            var trailer = Constants.CurrentInspection;
            // The list is newest first, so the later trailer inspection is row 1 and the truck row
            // 2.
            Assert.Contains("list: 2 rows", Shown);
            // Trailer rows say "Trailer#" where truck rows say "Unit#", so this row is spelled out
            // rather than built with Row.
            string rows = "\n      1. Inspector  JSMITH  Trailer#  53150  Starting Time  " + trailer.InspectionDateTime + "  arrowyellow.png"
                + "\n      2. " + Row(truck) + "\n";
            Assert.Contains(rows, Shown);

            // Restart wipes the static state but keeps the data folder, so the same rows after
            // Login prove the list was read back from disk.
            Restart();
            Login();
            Assert.Contains(rows, Shown);
        }

        [Fact]
        public void SleepSavesTheCurrentInspection()
        {
            Login();
            // "sleep" sends the app to the background while the inspection is still open on its
            // tabs, not through back.
            Do("tap Start New Inspection", "type Unit 4501", "tap Pull Data", "sleep");
            var inspection = Constants.CurrentInspection;
            Assert.Contains("tabs: [Qualifying] | Damages", Shown);

            // The row after the restart shows the sleep itself saved the inspection.
            Restart();
            Login();
            Assert.Contains("list: 1 rows\n      1. " + Row(inspection) + "\n", Shown);
        }

        [Fact]
        public void InspectionsOlderThanSixDaysDropOff()
        {
            // 5.9 and 6.1 days sit on either side of the six-day cutoff; both are written before
            // the restart that reloads the list.
            var kept = Saved("4502", 5.9);
            Saved("4501", 6.1);
            Restart();
            Login();
            Assert.Contains("list: 1 rows\n      1. " + Row(kept) + "\n", Shown);
        }

        [Fact]
        public void TappingASavedInspectionReopensIt()
        {
            Login();
            Inspect(unit: "4501");
            Do("tap Start New Inspection", "type Trailer 53150", "tap Pull Data");
            // Setting the submission time here, before back saves the inspection, is what makes
            // its row show the green checkmark.
            Constants.CurrentInspection.InspectionSubmissionDateTime = DateTime.Now;
            Do("back");
            Assert.Contains("1. Inspector  JSMITH  Trailer#  53150  Starting Time  " + Constants.CurrentInspection.InspectionDateTime + "  checkmarkgreen.png", Shown);
            Assert.Contains("2. Inspector  JSMITH  Unit#  4501", Shown);

            // the loading popup is up right after the tap, and gone once the inspection is shown
            bool loading = false;
            // The posted check runs on the UI loop while the tap is being handled, catching the
            // loading popup before it is removed.
            UiLoop.Post(() => loading = PopupNavigation.Instance.PopupStack.Any(p => p is LoadingAnimationPopupPage));
            // "4 2" taps the second row of control 4, the older unit 4501 inspection, which is not
            // submitted and so opens editable.
            Do("tap 4 2");
            Assert.True(loading);
            Assert.DoesNotContain("== popup", Shown);
            Assert.Contains("tabs: [Qualifying] | Damages | Inspections | Tire Data | Review", Shown);
            Assert.Contains("entry \"Unit Number #\": 4501\n", Shown);
            Assert.Contains("button: Pull Data\n", Shown);

            // a submitted inspection opens read-only
            Do("back", "tap 4 1");
            Assert.Contains("tabs: [Qualifying] | Inspections | Tire Data | Review", Shown);
            Assert.Contains("entry \"Trailer Number #\": 53150 (disabled)", Shown);
            Assert.Contains("button: Pull Data (disabled)", Shown);
        }

        [Fact]
        public void HoldSelectsRowsAndDeleteRemovesThem()
        {
            // One day apart so the list order is fixed: newer in row 1, older in row 2.
            var older = Saved("4501", 1);
            var newer = Saved("4502", 0);
            Restart();
            Login();

            // Holding a row enters selection mode: Settings and Sign Out are disabled, a delete
            // icon appears, Start New Inspection is hidden and the held row is highlighted.
            Do("hold 4 2");
            Assert.Contains("[1] toolbar: Settings (disabled)\n[2] toolbar: Sign Out (disabled)\n[3] toolbar: smallDelete.png\n", Shown);
            Assert.DoesNotContain("Start New Inspection", Shown);
            Assert.Contains("1. " + Row(newer) + "\n", Shown);
            Assert.Contains("2. " + Row(older) + "  (highlighted)", Shown);

            // A tap in selection mode toggles a row: row 1 is selected and row 2, held before, is
            // deselected.
            Do("tap 4 1", "tap 4 2");
            Assert.Contains("1. " + Row(newer) + "  (highlighted)", Shown);
            Assert.Contains("2. " + Row(older) + "\n", Shown);

            Do("tap smallDelete.png");
            Assert.Contains("button: Start New Inspection", Shown);
            Assert.Contains("list: 1 rows\n      1. " + Row(older) + "\n", Shown);
            // Only the newer inspection was deleted, both on screen and in the saved data.
            Assert.Equal(older.InspectionDateTime, Functions.Inspections.GetSavedCurrentInspectionData().Single().InspectionDateTime);

            // leaving the selection page without deleting keeps everything
            Do("hold 4 1", "back");
            Assert.Contains("list: 1 rows\n      1. " + Row(older) + "\n", Shown);
        }

        [Fact]
        public void TheSettingsSwitchesPersist()
        {
            Login();
            Do("tap Settings");
            Assert.Contains("== Settings ==", Shown);
            // The print-only switch stays hidden until manual printing is on, so the toggles below
            // must come in this order.
            Assert.DoesNotContain("Enable Print only option", Shown);
            Do("toggle \"Enable Manual Printing\"", "toggle \"Enable Print only option\"", "toggle \"Using Haltec Tire System\"", "back");
            Assert.True(Constants.MANUAL_PRINTING_ENABLED && Constants.PRINT_ONLY_OPTION && Constants.HALTEC_ON);

            // on the next start, from the inspection tabs
            Restart();
            Login();
            // Settings is also reachable from the inspection tabs, and after a restart its
            // switches show the stored values.
            Do("tap Start New Inspection", "tap Settings");
            Assert.Contains("label: Enable Manual Printing\n[1] switch: on\nlabel: Enable Print only option\n[2] switch: on\nlabel: Using Haltec Tire System\n[3] switch: on\n", Shown);
            // Turning manual printing off hides the print-only switch again and leaves the
            // tire-system setting alone.
            Do("toggle 1");
            Assert.DoesNotContain("Enable Print only option", Shown);
            Assert.False(Constants.MANUAL_PRINTING_ENABLED);
            Assert.True(Constants.HALTEC_ON);
        }

        [Fact]
        public void SignOutReturnsToLoginAndForgetsTheUsername()
        {
            Login();
            Assert.Contains("[2] toolbar: Sign Out\n", Shown);
            Do("tap Sign Out");
            Assert.Contains("== Login ==", Shown);
            Assert.Contains("entry \"Username\": \n", Shown);
            // The default "x" is returned only if the key is absent, so this checks the key was
            // written as empty rather than removed.
            Assert.Equal("", Preferences.Get(Constants.LAST_USERNAME_TO_LOGIN, "x"));

            Restart();
            // After a restart the app opens on Login with the username still empty.
            Assert.Contains("entry \"Username\": \n", Shown);
        }

        [Fact]
        public void EachCompanyButtonStoresItsCompanyAndOpensLogin()
        {
            // Each tuple gives the button label, the name stored in preferences and the enum
            // value; the first label differs from its stored name, so the stored key is checked
            // directly.
            foreach (var (button, name, company) in new[] { ("Northwind Carriers", "Contoso", Enums.Company.Swift), ("Fabrikam Freight", "Fabrikam", Enums.Company.Knight) })
            {
                // Setting MainPage goes straight to the company page without logging in, and
                // resets it on each pass.
                Phone.App.MainPage = new CompanySelectPage();
                // Screen is needed because setting MainPage did not go through Do, so Shown still
                // holds the previous screen.
                Assert.Contains("label: Select your company", Screen());
                Do("tap " + button);
                Assert.Contains("== Login ==", Shown);
                Assert.Equal(name, Preferences.Get(Constants.SELECTED_COMPANY_KEY, ""));
                Assert.Equal(company, Constants.SELECTED_COMPANY);
            }
        }
    }
}
