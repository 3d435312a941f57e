/*
 * Exercises the Review tab, printing and submission, and the view and work-card models behind
 * them. Pull logs in, toggles any named settings, then starts an inspection and pulls data for a
 * truck and up to two trailers. After a submit, Stored reads the newest JSON body the API fixture
 * wrote to its store folder and SubmissionLog reads the app's log from its data folder, so each
 * test checks both the screen and what reached the server. The last tests build ReviewViewModel,
 * the work-card classes and WorkCardsModel directly from Constants.CurrentInspection.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using ShopInspection.Globals;
using ShopInspection.Models.InspectionItems;
using ShopInspection.Models.PostModels;
using ShopInspection.Models.Units;
using ShopInspection.Models.Razor;
using ShopInspection.Review;
using Xunit;

namespace ShopInspection.Tests
{
    /// <summary>
    /// Runs in the shared "Phone" collection with its own data folder from the base constructor.
    /// </summary>
    public class ReviewSubmitTests : PhoneTest
    {
        public ReviewSubmitTests(ApiFixture api) : base(api) { }

        /// <summary>
        /// These lists must match the alert text exactly, positions in this order; trailers have no
        /// LF or RF.
        /// </summary>
        const string TruckTires = "Missing Truck Tires: LF, RF, LFO, LFI, RFI, RFO, LRO, LRI, RRI, RRO";
        const string TrailerTires = "LFO, LFI, RFI, RFO, LRO, LRI, RRI, RRO";

        /// <summary>
        /// Settings are toggled once each before the inspection starts, so a setting already stored
        /// as on is turned off; test 466 relies on that.
        /// </summary>
        void Pull(string unit, string trailer = null, string trailer2 = null, params string[] settings)
        {
            Login();
            if (settings.Length > 0)
                Do(new[] { "tap Settings" }.Concat(settings.Select(s => "toggle \"" + s + "\"")).Concat(new[] { "back" }).ToArray());
            Do("tap Start New Inspection");
            // Fields are typed by their full quoted labels, and each is skipped when null, so a
            // trailer-only inspection passes null for the unit.
            if (unit != null) Do("type \"Unit Number #\" " + unit);
            if (trailer != null) Do("type \"Trailer Number #\" " + trailer);
            if (trailer2 != null) Do("type \"Trailer Number 2 #\" " + trailer2);
            Do("tap Pull Data");
        }

        // the newest body the server stored for a unit
        JObject Stored(string prefix) => JObject.Parse(File.ReadAllText(new DirectoryInfo(Api.StoreFolder)
            .GetFiles(prefix + "*.json").OrderBy(f => f.LastWriteTimeUtc).Last().FullName));

        /// <summary>
        /// The app writes this log under Documents in its data folder; a failed submission is
        /// recorded there too.
        /// </summary>
        string SubmissionLog() => File.ReadAllText(Path.Combine(DataFolder, "Documents", "SubmissionLog.txt"));

        [Fact]
        public void TheReviewTabShowsUnitTrailersDamagesIssuesTiresAndWorkCards()
        {
            Pull("4501", "53001");
            Do("tab Inspections", "tap 5", "type 27 Horn weak", "enter 27", "tab Review");
            // Odometer 412350 and the damage quadrants F4, D3 come from the server's data for unit
            // 4501.
            Assert.Contains("label: Unit# 4501\nlabel: Odometer 412350\nlabel: With trailer(s)\nlabel: 53001\n", Shown);
            Assert.Contains("label: Damages in Quadrants\nlabel: F4, D3\nlabel: Inspection Items with Issues\nlabel: Horns\n", Shown);
            Assert.Contains("label: Tire Date for Unit# 4501\nimage: BoxTire.png\nlabel: 110\nlabel: 10\n", Shown);
            Assert.Contains("label: Tire Data for Trailer# 53001\n", Shown);
            // Each unit gets a work-card checkbox, [2] for the truck and [3] for the trailer;
            // without manual printing there is no Print button.
            Assert.Contains("label: Unit# 4501\n[2] checkbox: [ ]\nlabel: Unit# 53001\n[3] checkbox: [ ]\n[4] button: Submit\n", Shown);
            Assert.DoesNotContain("button: Print", Shown);
        }

        [Fact]
        public void PrintSendsTheCheckedUnitsWorkCardsToThePrinter()
        {
            // R7702 is pulled as a reefer trailer, and both printing settings are turned on.
            Pull("4501", "R7702", null, "Enable Manual Printing", "Enable Print only option");
            Do("tab Review");
            // With the print-only option the tab shows Print as [4] and Submit as [5].
            Assert.Contains("[4] button: Print\nlabel: Manul Printing is Enabled.", Shown);
            Assert.Contains("[5] button: Submit", Shown);
            // Checking the trailer's work card (switch 3) turns Submit into Print and Submit.
            Assert.Contains("[5] button: Print and Submit", Do("toggle 3"));

            // Print writes one HTML file to the printed folder holding only the checked reefer
            // trailer's card, with no truck card.
            Do("tap 4");
            var html = File.ReadAllText(Directory.GetFiles(Path.Combine(DataFolder, "printed")).Single());
            Assert.Contains("REQUEST FOR REEFER TRAILER MAINTENANCE", html);
            Assert.Contains("Trailer #:<br>R7702", html);
            Assert.DoesNotContain("TRUCK MAINTENANCE", html);
        }

        [Fact]
        public void SubmitPostsTheInspectionShowsProgressAndReturnsToTheMainMenuReadOnly()
        {
            Pull("4501", "53001");
            // "toggle 2" checks the truck's work card; no tire has been reviewed, so the tire
            // warning comes first.
            Do("tab Review", "toggle 2", "tap Submit");
            Assert.Contains("!! alert: Tire Data Warning: Not all tires have been reviewed.", Shown);
            Do("pace 500", "answer Override");
            var seen = Shown;
            // Up to twelve screen captures are gathered into seen until the main menu appears, so
            // the progress labels can be checked after they leave the screen.
            for (int i = 0; i < 12 && !Shown.Contains("== Shop Inspection =="); i++)
                seen += Screen();
            // The pace is set back to zero so later steps run at normal speed.
            Do("pace 0");
            Assert.Contains("== SubmissionPage ==", seen);
            foreach (var text in new[] { "Packaging inspection Info...", "Compressing Images...", "Delivering Data...", "Successfully Submitted" })
                Assert.Contains("label: " + text, seen);
            Assert.Contains("1. Inspector  JSMITH  Unit#  4501  Starting Time", Shown);
            Assert.Contains("checkmarkgreen.png", Shown);

            // The truck was checked, so the stored body carries the truck maintenance card in
            // WorkCardData.
            var body = Stored("inspection_4501_");
            Assert.Equal("53001", (string)body["Trailers"][0]["TrailerNumber"]);
            Assert.Contains("REQUEST FOR TRUCK MAINTENANCE", (string)body["WorkCardData"]);
            Assert.Contains("/InspectionAppAPI/api/PutInspectionData\nSTATUS: 200 OK", SubmissionLog());

            // opened again it is read-only: its only action is Print
            Do("tap 4 1");
            Assert.Contains("entry \"Unit Number #\": 4501 (disabled)", Shown);
            Assert.Contains("button: Print\n", Do("tab Review"));
            Assert.DoesNotContain("button: Submit", Shown);
        }

        [Fact]
        public void AServerErrorGoesBackWithTheInspectionStillEditable()
        {
            // With the tire-system setting on there is no tire warning, so Submit goes straight to
            // posting.
            Pull("4501", null, null, "Using Haltec Tire System");
            Do("tab Review");
            // DefaultProxy is process-wide, so it is put back in finally; otherwise later tests
            // would lose the fixture server.
            var proxy = HttpClient.DefaultProxy;
            try
            {
                HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9"); // nothing answers there
                Do("tap Submit");
            }
            finally
            {
                HttpClient.DefaultProxy = proxy;
            }
            // An unreachable proxy surfaces as a 503 ServiceUnavailable alert with a Go Back
            // choice.
            Assert.Contains("!! alert: 503 ServiceUnavailable: Something went wrong with the submission. Send the log file for debugging. [Go Back]", Shown);
            Do("answer \"Go Back\"");
            // Back on Review the inspection can still be submitted; Submit is [3] because only the
            // truck checkbox [2] precedes it.
            Assert.Contains("[3] button: Submit", Shown);
            Assert.Contains("STATUS: 503 ServiceUnavailable", SubmissionLog());
            Do("back");
            Assert.Contains("Unit#  4501", Shown);
            // The menu row keeps the yellow arrow because nothing was submitted.
            Assert.Contains("arrowyellow.png", Shown);
        }

        [Fact]
        public void ATrailerOnlyInspectionIsPostedAsATrailerInspection()
        {
            // No unit number, so only the trailer is pulled.
            Pull(null, "53150");
            Do("tab Review", "toggle 2", "tap Submit");
            // The trailer's missing list ends with SPARE because 53150 has a spare.
            Assert.Contains("Please go back and enter data for these tires if possible. \nMissing Trailer 53150 Tires: " + TrailerTires + ", SPARE [Override | Cancel]", Shown);
            Do("answer Override");
            Assert.Contains("Trailer#  53150", Shown);

            // Trailer-only submissions go to a separate endpoint, stored under their own prefix
            // with a single Trailer and no Truck or Trailers.
            var body = Stored("trailer-inspection_53150_");
            Assert.Equal("53150", (string)body["Trailer"]["TrailerNumber"]);
            Assert.Null(body["Truck"]);
            Assert.Null(body["Trailers"]);
            Assert.Contains("REQUEST FOR DRY TRAILER MAINTENANCE", (string)body["WorkCardData"]);
            Assert.Contains("/InspectionAppAPI/api/PutTrailerInspectionData\nSTATUS: 200 OK", SubmissionLog());
            // A PostTrailerInspectionModel built from the same inspection carries the trailer and
            // the work-card HTML that were posted.
            var post = new PostTrailerInspectionModel(Constants.CurrentInspection);
            Assert.Equal("53150", post.Trailer.TrailerNumber);
            Assert.Equal(Constants.CurrentInspection.WorkCardData, post.WorkCardData);
        }

        [Fact]
        public void TheTireWarningListsTheMissingTiresPerUnitUnlessHaltecIsOn()
        {
            Pull("4501", "53001", "R7702");
            Do("tab Review", "tap Submit");
            // Each unit's missing tires come as a separate sentence, the truck first, then the
            // trailers in order.
            Assert.Contains("\n" + TruckTires + ". Missing Trailer 53001 Tires: " + TrailerTires + ". Missing Trailer R7702 Tires: " + TrailerTires + " [Override | Cancel]", Shown);
            // Cancel leaves the Review tab open so the tires can still be filled in.
            Assert.Contains("[Review]\n", Do("answer Cancel")); // stays to fix the tires

            // Restart clears the static state so Pull can log in again.
            Restart();
            Pull("4502", null, null, "Using Haltec Tire System");
            Do("tab Review", "tap Submit");
            // With the tire-system setting on, Submit skips the warning and posts at once, landing
            // on the menu.
            Assert.DoesNotContain("Tire Data Warning", Shown);
            Assert.Contains("Unit#  4502", Shown);
        }

        [Fact]
        public void TheReviewViewModelDisplaysAndItsButtonText()
        {
            Pull("4501", "53001", "R7702", "Enable Manual Printing");
            // Marking two items not good makes InspectionsDisplay list them, in this order.
            Constants.CurrentInspection.Inspections.Windshield.IsGood = false;
            Constants.CurrentInspection.Inspections.Horns.IsGood = false;
            var model = new ReviewViewModel();
            Assert.Equal("53001, R7702", model.TrailersDisplay);
            Assert.Equal("F4, D3", model.DamagesDisplay);
            Assert.Equal("Windshield, Horns", model.InspectionsDisplay);
            // Trailers, damages and failed items are all present, so every section shows.
            Assert.True(model.ShowTrailers && model.ShowDamages && model.ShowInspections && model.ManualPrinting);
            Assert.False(model.PrintOnlyOption);
            Assert.Equal("Submit", model.SubmitButtonText);
            // The setter writes through to Trailers[1].ReviewWorkCardChecked, and with manual
            // printing on a checked card turns Submit into Print and Submit.
            model.WorkCardTrailer2Checked = true;
            Assert.Equal("Print and Submit", model.SubmitButtonText);
            Assert.True(Constants.CurrentInspection.Trailers[1].ReviewWorkCardChecked);
            // In read-only mode, after UpdateViewModel, the only action is Print.
            model.READ_ONLY = true;
            model.UpdateViewModel();
            Assert.Equal("Print", model.SubmitButtonText);

            Restart();
            // The restart keeps the data folder, so the stored manual-printing setting is still on
            // and this toggle turns it off.
            Pull("4502", null, null, "Enable Manual Printing"); // turned off again
            model = new ReviewViewModel();
            // Unit 4502 alone has no trailers, damages or failed items, so those sections are
            // hidden.
            Assert.False(model.ShowTrailers || model.ShowDamages || model.ShowInspections);
            model.WorkCardTruckChecked = true;
            Assert.Equal("Submit", model.SubmitButtonText); // no manual printing
        }

        [Fact]
        public void TheWorkCardModelsTakeTheirValuesFromTheUnits()
        {
            Pull("4502", "53001", "R7702");
            var inspection = Constants.CurrentInspection;
            // Additional items are tagged with a unit number, and each work card takes only those
            // for its own unit: Pads worn for the truck, Dent for the reefer, none for the dry
            // trailer.
            inspection.Inspections.AdditionalItems.Add(new InspectionAdditionalItem { UnitNumber = "4502", AssemblyCode = "013-001", Comments = "Pads worn" });
            inspection.Inspections.AdditionalItems.Add(new InspectionAdditionalItem { UnitNumber = "R7702", AssemblyCode = "071-002", Comments = "Dent" });

            var truck = new TruckWC(inspection.Truck);
            string Info(UnitBaseWC unit, string label) => unit.InformationItems.Single(i => i.Label == label).Value;
            // These values come from the server's data for 4502: security code, 17 information
            // items and 688120 miles.
            Assert.Equal("7315", truck.SecurityCode);
            Assert.Equal(17, truck.InformationItems.Count);
            Assert.Equal("JSMITH", Info(truck, "INSPECTOR NAME"));
            Assert.Equal("688120", Info(truck, "MILES"));
            // The 12 inspection items are split into two halves of 6 for the card layout.
            Assert.Equal(new[] { 6, 6 }, new[] { truck.InspectionItems.Count, truck.InspectionItemsSecondHalf.Count });
            Assert.Equal(12, inspection.Inspections.GetAllInspectionItems().Count);
            // steer axle, then the spare (axle 0), then the drive axles; each axle lists its tires right to left
            Assert.Equal(new[] { "RF,LF", "SPARE", "RFO,RFI,LFI,LFO", "RRO,RRI,LRI,LRO" }, truck.Axles.Select(a => string.Join(",", a.Tires.Select(t => t.WP))));
            Assert.Equal("Pads worn", truck.AdditionalIssues.Single().Comments);
            var axleZeroOnly = new UnitBaseWC();
            // Neither tire sets Axle, so both share the default axle and the card builds a single
            // axle.
            axleZeroOnly.SetTires(new ObservableCollection<Tire> { new Tire { Code = "LF" }, new Tire { Code = "RF" } }, true);
            Assert.Single(axleZeroOnly.Axles);

            var dry = new DryTrailerWC(inspection.Trailers[0]);
            // Dry trailer cards carry these eight labels in this order.
            Assert.Equal(new[] { "INSPECTOR NAME", "SERVICE DUE", "DRIVER NAME", "ANNUAL DUE", "CELL #", "WORK PENDINGS", "RO'S SINCE LAST PM", "PM'S DUE" }, dry.InformationItems.Select(i => i.Label));
            Assert.StartsWith("Trailer PM on ", Info(dry, "SERVICE DUE"));
            Assert.Equal("1", Info(dry, "PM'S DUE"));
            Assert.Equal(2, dry.Axles.Count);
            Assert.Empty(dry.AdditionalIssues);

            var reefer = new ReeferTrailerWC(inspection.Trailers[1]);
            Assert.Equal("Yes", Info(reefer, "REEFER A SERVICE DUE"));
            Assert.Equal("8350", Info(reefer, "ENGINE HOURS"));
            Assert.Equal("2", Info(reefer, "PM'S DUE"));
            Assert.Equal("Dent", reefer.AdditionalIssues.Single().Comments);

            // only checked units get a card
            Assert.True(new WorkCardsModel().IsEmpty());
            // Checking only the reefer gives a model with no truck card, no dry trailer card and
            // one reefer card.
            inspection.Trailers[1].ReviewWorkCardChecked = true;
            var cards = new WorkCardsModel();
            Assert.Null(cards.Truck);
            Assert.Empty(cards.DryTrailers);
            Assert.Equal("R7702", cards.ReeferTrailers.Single().UnitNumber);
        }
    }
}
