/*
 * Tests that drive the inspection tabs through scripted commands and check the text of what is
 * shown, plus direct checks of view models, damage lookups, licence status and API paths. The
 * screen tests start with Login and Pull Data, then move between the Qualifying, Damages and
 * Inspections tabs, and assert on the state of the Constants.CurrentInspection model as well as
 * the screen text. Constants.CurrentInspection and Constants.TRAILER_ONLY are static, so the
 * direct tests set or read them explicitly rather than relying on earlier tests.
 */
using System;
using System.Text.RegularExpressions;
using ShopInspection.Enums;
using ShopInspection.Globals;
using ShopInspection.Globals.Functions;
using ShopInspection.Inspections;
using ShopInspection.Models;
using ShopInspection.Models.InspectionItems;
using ShopInspection.Models.InspectionModels;
using ShopInspection.QualifyingInfo;
using Xunit;

namespace ShopInspection.Tests
{
    public class InspectionTabsTests : PhoneTest
    {
        public InspectionTabsTests(ApiFixture api) : base(api) { }

        /// <summary>
        /// Carriage returns are stripped so that multi-line expectations joined with \n match on
        /// any platform's line endings.
        /// </summary>
        string Lines => Shown.Replace("\r", "");

        /// <summary>
        /// Expected dates are built from today in the current culture's short format, so the
        /// assertions hold whatever day they run; Day(20) is twenty days ahead and Day(-10) ten
        /// days back.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToShortDateString();

        /// <summary>
        /// The trailer defaults to empty, so Pull("4501") types an empty trailer number before
        /// pulling.
        /// </summary>
        void Pull(string unit, string trailer = "")
        {
            Login();
            Do("tap Start New Inspection", "type \"Unit Number\" " + unit, "type \"Trailer Number #\" " + trailer, "tap Pull Data");
        }

        [Fact]
        public void QualifyingPullsTheUnitsAndShowsTheirCards()
        {
            Login();
            Do("tap Start New Inspection", "tap Pull Data");
            // With nothing typed, both the unit and the trailer entries carry the same error text.
            Assert.Contains("entry \"Unit Number #\":   (error: Please enter a unit number)", Shown);
            Assert.Contains("entry \"Trailer Number #\":   (error: Please enter a unit number)", Shown);

            Do("type \"Unit Number\" 9999", "tap Pull Data");
            Assert.Contains("!! alert: Request Error: Unit 9999 was not found.", Shown);
            Do("answer Ok", "type \"Unit Number\" 4501", "type \"Trailer Number #\" 5300");
            // Further trailer entries appear one at a time: 5300 shows no second entry, 53001
            // does, and filling the second shows the third.
            Assert.DoesNotContain("Trailer Number 2 #", Shown);
            Do("type \"Trailer Number #\" 53001", "type \"Trailer Number 2 #\" R7702");
            Assert.Contains("entry \"Trailer Number 3 #\"", Shown);

            Do("tap Pull Data");
            Assert.Contains("tabs: [Qualifying] | Damages | Inspections | Tire Data | Review", Shown);
            Assert.Contains("entry \"Odometer\": 412350", Shown);
            Assert.Contains("entry \"Trailer 2 Reefer Hour Meter\": 8350", Shown);
            Assert.Contains("entry \"\": SMITJO", Shown);
            Assert.Contains("entry \"\": John Smith", Shown);
            // The licence that expires in twenty days is drawn on a yellow ARGB background; after
            // the re-pull at 359, the one ten days past is drawn on red.
            Assert.Contains("label: " + Day(20) + "  (background #FFFFFF00)", Shown);
            Assert.Contains("label: " + Day(300), Shown);
            Assert.Contains("label: Next Stop\nlabel: Ontario, CA", Lines);
            Assert.Contains("label: FC-2291\nlabel: Steering gear bolt torque check", Lines);
            Assert.Contains("label: 53001\nlabel: Dry", Lines);
            Assert.Contains("label: R7702\nlabel: Reefer", Lines);

            // pulling over pulled data asks first; an expired licence shows red
            Do("type \"Unit Number\" 4502", "type \"Trailer Number #\" \"\"", "tap Pull Data");
            Assert.Contains("!! alert: Warning: Doing this will overwrite all changes", Shown);
            Do("answer No");
            Assert.Contains("entry \"\": John Smith", Shown);
            Do("tap Pull Data", "answer Yes");
            Assert.Contains("label: " + Day(-10) + "  (background #FFFF0000)", Shown);
            Assert.Contains("label: Next Stop\nlabel: UT", Lines);

            // a trailer alone: no operations data and no Damages tab
            Do("type \"Unit Number\" \"\"", "type \"Trailer Number #\" 53150", "tap Pull Data", "answer Yes");
            Assert.Contains("tabs: [Qualifying] | Inspections | Tire Data | Review", Shown);
            Assert.DoesNotContain("Operations Data", Shown);
            Assert.Contains("label: 53150\nlabel: Dry", Lines);
        }

        [Fact]
        public void DamagesAreAddedClearedAndCountedPerSide()
        {
            Pull("4501", "53001");
            Do("tab Damages");
            Assert.Contains("radio: (o) #CLM-20417", Shown);
            Assert.Contains("label: Damage in Section(s): F4", Shown);
            Assert.Contains("label: Damage in Section(s): D3", Shown);
            Do("type \"Backed into loading dock post at customer\" \"Hit the dock post\"");
            // Typing into the entry found by the claim's description writes the claim's comments
            // on the model.
            Assert.Equal("Hit the dock post", Constants.CurrentInspection.Damages.GetClaimByNumber("CLM-20417").claimComments);

            Do("tap 4");
            Assert.Contains("== Front Side ==", Shown);
            Assert.Contains("image: F4.png", Shown);
            // Cell (20, 8) of the front side lies in quadrant 2, which is why the new damage shows
            // as F2.png; the pulled damage at cell (6, 8) is quadrant 4, shown as F4.png.
            Do("cell 20 8", "type \"Enter here\" \"Dent in hood\"", "tap Take Photo");
            Assert.Contains("list: 1 rows", Shown);
            Do("tap Save");
            Assert.Contains("image: F2.png", Shown);
            Do("back");
            Assert.Contains("label: 2 counts of Damage", Shown);
            Assert.Contains("label: Damage in Section(s): F4, F2", Shown);

            Do("tap 4", "cell 20 8");
            Assert.Contains("entry \"Enter here...\": Dent in hood", Shown);
            // Deleting the damage added here removes it completely, while deleting the pulled one
            // at 399 leaves it in the list and only sets DamageCleared.
            Do("tap Delete");
            Assert.DoesNotContain("F2.png", Shown);
            Do("cell 6 8");
            Assert.Contains("entry \"Enter here...\": Cracked bumper corner", Shown);
            Do("tap Cancel");
            Assert.DoesNotContain("popup", Shown);
            Do("cell 6 8", "tap Delete");
            Assert.DoesNotContain("F4.png", Shown);
            var pulled = Assert.Single(Constants.CurrentInspection.Damages.Front);
            Assert.True(pulled.DamageCleared);

            // the Done toggles of the four sides
            Do("back", "tap 3", "tap 5", "tap 7", "tap 9");
            // After the four Done taps, every side counts as done.
            Assert.True(Constants.AllDamagesDone);
        }

        [Fact]
        public void DiagramCellsBelongToTheirSidesQuadrants()
        {
            Pull("4501");
            Do("tab Damages");
            // Opens a cell and reads its quadrant from the popup. It returns 0 when no popup
            // opens, meaning the cell is outside the side's diagram. Otherwise it cancels the
            // popup so that the next cell starts from the side view.
            int Quadrant(int row, int col)
            {
                var match = Regex.Match(Do($"cell {row} {col}").Replace("\r", ""), @"label: Quandrant #\nlabel: (\d+)");
                if (!match.Success)
                    return 0;
                Do("tap Cancel");
                return int.Parse(match.Groups[1].Value);
            }
            // Each triple is row, column and expected quadrant, with 0 for a cell outside the
            // diagram; for example, on side "8", cell (19, 16) must open quadrant 10.
            var sides = new (string arrow, int[][] cells)[]
            {
                ("4", new[] { new[] { 6, 8, 4 }, new[] { 12, 1, 3 }, new[] { 20, 8, 2 }, new[] { 25, 8, 1 }, new[] { 0, 0, 0 } }),
                ("6", new[] { new[] { 5, 5, 3 }, new[] { 10, 10, 2 }, new[] { 22, 8, 1 }, new[] { 30, 0, 0 } }),
                ("8", new[] { new[] { 19, 0, 1 }, new[] { 16, 2, 2 }, new[] { 18, 6, 3 }, new[] { 12, 9, 6 }, new[] { 19, 16, 10 }, new[] { 5, 5, 0 } }),
                ("10", new[] { new[] { 19, 16, 1 }, new[] { 10, 10, 5 }, new[] { 12, 7, 6 }, new[] { 19, 1, 10 }, new[] { 0, 0, 0 } }),
            };
            foreach (var (arrow, cells) in sides)
            {
                Do("tap " + arrow);
                foreach (var cell in cells)
                    Assert.True(cell[2] == Quadrant(cell[0], cell[1]), $"side {arrow}, cell {cell[0]},{cell[1]}");
                // Going back returns to the side picker before the next arrow is tapped.
                Do("back");
            }
        }

        [Fact]
        public void InspectionItemsAreMarkedGoodOrBad()
        {
            Pull("4501");
            Do("tab Inspections");
            Assert.Contains("label: Brakes", Shown);
            Assert.DoesNotContain("Spare Tire", Shown);
            // A plain tap marks an item good; the tap at 447 opens the popup, which records a bad
            // item with comments and the fixed toggle.
            Do("tap 2");
            Assert.True(Constants.CurrentInspection.Inspections.ExteriorLights.IsGood == true);
            Do("tap 5");
            Assert.Contains("== popup InspectionItemPopupPage ==", Shown);
            Do("type \"Enter Comments\" \"horn weak\"", "toggle 28", "enter \"Enter Comments\"");
            Assert.DoesNotContain("popup", Shown);
            var horns = Constants.CurrentInspection.Inspections.Horns;
            Assert.True(horns.IsGood == false);
            Assert.Equal("horn weak", horns.Comments);
            Assert.True(horns.IsFixed);
            Do("type 24 \"all fine\"");
            Assert.Equal("all fine", Constants.CurrentInspection.InspectionNotes);

            // a trailer alone gets the trailer list, with its spare
            Do("tab Qualifying", "type \"Unit Number\" \"\"", "type \"Trailer Number #\" 53150", "tap Pull Data", "answer Yes", "tab Inspections");
            // Animation and image lines are removed so that the item labels are adjacent; the
            // trailer-only list ends with Spare Tire and has no Horns.
            Assert.Contains("label: Exterior Lights\nlabel: Mud Flaps\nlabel: Warning Lights\nlabel: Brakes\nlabel: Spare Tire",
                Regex.Replace(Lines, @"(\[\d+\] animation|image): .*\n", ""));
            Assert.DoesNotContain("Horns", Shown);
        }

        [Fact]
        public void AdditionalIssuesAreAddedEditedAndDeleted()
        {
            Pull("4502");
            Do("tab Inspections", "tap Add Issue");
            Assert.Contains("picker \"Select Unit#\": 4502", Shown);
            Do("outside");
            Assert.Contains("== popup AdditionalIssuePopupPage ==", Shown);
            Do("pick \"Select System Code\" \"013 - Brakes\"");
            Assert.Contains("items: 013-001 - Brake Assembly - Air | 013-003 - Brake Chamber | 013-004 - Slack Adjuster", Shown);
            Do("pick \"Select Assembly Code\" 2", "type \"Enter Comments\" \"chamber leaking\"", "tap Take Photo", "tap Save");
            // Pickers are chosen by a 1-based position: "pick ... 2" selected 013-003, the second
            // of the three listed assembly codes; the row shows unit, system code and assembly
            // code.
            Assert.Contains("list: 1 rows\n      1. 4502  013  013-003", Lines);

            // The list's element number is read from the screen, so row taps and holds reach that
            // list wherever it sits.
            string issues = Regex.Match(Shown, @"\[(\d+)\] list:").Groups[1].Value;
            Do($"tap {issues} 1");
            Assert.Contains("entry \"Enter Comments...\": chamber leaking", Shown);
            Do("type \"Enter Comments\" \"chamber replaced\"", "tap Save");
            var issue = Assert.Single(Constants.CurrentInspection.Inspections.AdditionalItems);
            Assert.Equal("chamber replaced", issue.Comments);
            // Editing the comments keeps the photo taken when the issue was added.
            Assert.Single(issue.Images);

            Do("tap Add Issue", "pick \"Select System Code\" 2", "pick \"Select Assembly Code\" 1", "type \"Enter Comments\" spring", "tap Save");
            Assert.Contains("list: 2 rows", Shown);
            // Holding a row switches the page into selection mode, where Delete Issue(s) replaces
            // Add Issue until the delete is done.
            Do($"hold {issues} 2");
            Assert.Contains("button: Delete Issue(s)", Shown);
            Do($"tap {issues} 2", "tap Delete Issue(s)");
            Assert.Contains("button: Add Issue", Shown);
            Assert.Contains("list: 1 rows\n      1. 4502  013  013-003", Lines);
        }

        [Fact]
        public void QualifyingAndDamageLookupsStandMissingData()
        {
            // With no current inspection, the view model can still be built and its reefer meters
            // set; Trailers stays null and the date keeps its default.
            Constants.CurrentInspection = null;
            var model = new QualifyingInfoViewModel();
            model.ReeferHourMeter = model.ReeferHourMeter2 = model.ReeferHourMeter3 = 120;
            Assert.Null(model.Trailers);
            Assert.Equal(default, model.InspectionDateTime);

            // With Damages null, adding a damage still reports success, a lookup finds nothing,
            // and a side listing is empty rather than null.
            Constants.CurrentInspection = new InspectionModel { Damages = null };
            Assert.True(Damage.NewDamage(2, TruckSide.Front));
            Assert.Null(Damage.GetDamage(2, TruckSide.Rear));
            Assert.Empty(Damage.GetDamageListBySideByClaimNumber(TruckSide.Driver, ""));
        }

        [Fact]
        public void LicenceStatusFollowsTheExpiryDate()
        {
            // Dates are passed through the current culture's ToString form, and an empty date
            // counts as expired.
            DriverLicenseExpStatus Status(string date) => new OperationDataModel { DriversLicenseExpirationDate = date }.GetDriverLicenseExpStatus();
            Assert.Equal(DriverLicenseExpStatus.GOOD, Status(DateTime.Now.AddDays(100).ToString()));
            Assert.Equal(DriverLicenseExpStatus.EXPIRES_45_DAYS_OR_LESS, Status(DateTime.Now.AddDays(20).ToString()));
            Assert.Equal(DriverLicenseExpStatus.EXPIRED, Status(DateTime.Now.AddDays(-1).ToString()));
            Assert.Equal(DriverLicenseExpStatus.EXPIRED, Status(""));
        }

        [Fact]
        public void InspectionDataPathsSwitchToTrailerOnly()
        {
            // Trailer numbers are upper-cased, null or empty arguments are dropped, and an empty
            // vehicle switches to the trailer path with only the first trailer; each call also
            // sets Constants.TRAILER_ONLY, which the asserts at 524 and 527 check.
            Assert.Equal("/GetInspectionData?vehicle=4501&trailer1=53001&trailer2=R7702", API.GET_INSPECTION_DATA("4501", "53001", "r7702", null));
            Assert.False(Constants.TRAILER_ONLY);
            Assert.Equal("/GetInspectionData?vehicle=4502", API.GET_INSPECTION_DATA("4502", "", "", ""));
            Assert.Equal("/GetTrailerInspectionData?trailer=R7702", API.GET_INSPECTION_DATA("", "r7702", "53001", ""));
            Assert.True(Constants.TRAILER_ONLY);
        }

        [Fact]
        public void SaveToInspectionObjectPutsEachItemInItsField()
        {
            // Starts from a fresh model. The fields array is in the same order as
            // Constants.INSPECTIONS_LIST, and reflection fetches each public field so that
            // Assert.Same proves the very item object was stored under its label's field.
            Constants.CurrentInspection = new InspectionModel();
            var viewModel = new InspectionsViewModel(null);
            var fields = new[] { "ExteriorLights", "Horns", "Windshield", "FireExtinguisher", "MudFlaps", "InteriorLights",
                "WarningLights", "InteriorCondition", "FluidAndBelts", "AirLinesPigrail", "TrailerBrakes", "SpareTire" };
            for (int i = 0; i < fields.Length; i++)
            {
                var item = new InspectionItem { Label = Constants.INSPECTIONS_LIST[i] };
                viewModel.SaveToInspectionObject(item);
                Assert.Same(item, typeof(InspectionsModel).GetField(fields[i]).GetValue(Constants.CurrentInspection.Inspections));
            }
        }
    }
}
