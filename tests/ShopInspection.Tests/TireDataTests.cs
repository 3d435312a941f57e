/*
 * Exercises the Tire Data tab: one card per unit with colored tire images, the tire popup and its
 * walk from tire to tire, spares, the inflation-system switch and gauge readings coming back from
 * the gauge app. Pull logs in, can turn on the tire-system setting and the auto-open switch, then
 * enters a unit and a trailer and pulls data. Images reads the tire image names off the screen in
 * order, and Walk opens a tire's popup and presses Next Tire until Finish, collecting each popup's
 * unit and position. The last tests call TireImage's color rules directly with chosen tread
 * depths.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ShopInspection.CustomViews;
using ShopInspection.Globals;
using ShopInspection.Models.Units;
using Xunit;

namespace ShopInspection.Tests
{
    /// <summary>
    /// Runs in the shared "Phone" collection with its own data folder from the base constructor.
    /// </summary>
    public class TireDataTests : PhoneTest
    {
        /// <summary>
        /// The fixture is passed on to PhoneTest, which stores it and starts the app.
        /// </summary>
        public TireDataTests(ApiFixture api) : base(api) { }

        /// <summary>
        /// The three image names the tab shows for good, warning and bad tread.
        /// </summary>
        const string Good = "TireGreen.png", Warning = "TireYellow.png", Bad = "TireRed.png";

        void Pull(string unit, string trailer, bool haltec = false, bool autoOpen = false)
        {
            Login();
            if (haltec)
                Do("tap Settings", "toggle \"Using Haltec Tire System\"", "back");
            Do("tap Start New Inspection");
            // The auto-open switch is on the new inspection page and is toggled before Pull Data.
            if (autoOpen)
                Do("toggle \"Auto Open Budini\"");
            if (unit != null)
                Do("type \"Unit Number #\" " + unit);
            Do("type \"Trailer Number #\" " + trailer, "tap Pull Data");
        }

        // The tire images of the tab in reading order (truck card, then trailers; the spare last on its card).
        List<string> Images() => Regex.Matches(Shown, @"image: (Tire\w*\.png)").Select(m => m.Groups[1].Value).ToList();

        // Opens a tire and presses Next Tire up to Finish: the popup titles in walk order.
        List<string> Walk(int first)
        {
            // Each title is the two words before "Tire Data", such as "53150 LFO".
            var titles = new List<string>();
            Do("tap " + first);
            while (true)
            {
                titles.Add(Regex.Match(Shown, @"label: (\S+ \S+) Tire Data").Groups[1].Value);
                // The last tire shows Finish instead of Next Tire; tapping it closes the popup.
                if (Shown.Contains("button: Finish"))
                    break;
                Do("tap Next Tire");
            }
            Do("tap Finish");
            return titles;
        }

        [Fact]
        public void TheTabShowsACardPerUnitWithItsTires()
        {
            Pull("4501", "53001");
            Do("tab Tire Data");
            // The truck card opens with its first tire image as [2], then PSI 110 and tread 10.
            Assert.Contains("label: 4501\n[2] image: TireGreen.png\nlabel: 110\nlabel: 10", Shown);
            Assert.Contains("label: 53001\nlabel: Equipped with Tire Inflation System\n[12] switch: off", Shown);
            // Only the trailer card offers the inflation-system switch.
            Assert.Single(Regex.Matches(Shown, "Equipped with"));
            // Ten truck tires then eight trailer tires; neither card has a spare, so both show Add
            // Spare.
            Assert.Equal(new[] { Good, Good, Good, Good, Good, Good, Warning, Warning, Warning, Warning,
                Good, Good, Good, Good, Bad, Bad, Warning, Warning }, Images());
            Assert.Contains("[21] button: Add Spare", Shown);
            // The launch button appears only with the tire-system setting on.
            Assert.DoesNotContain("Launch Budini", Shown);
        }

        [Fact]
        public void ATirePopupTakesReadingsWalksAndMarksTheTireReviewed()
        {
            Pull(null, "53150");
            Do("tab Tire Data", "tap 2");
            // Tapping 2 opens the trailer's LFO popup with the pulled PSI 100 filled in.
            Assert.Contains("label: 53150 LFO Tire Data\nlabel: Enter PSI\n[12] entry \"Enter PSI...\": 100", Shown);
            Do("type \"Enter PSI\" 200", "type \"Enter Tread\" 40", "tap Next Tire");
            // A tread above the initial value raises a warning before moving on.
            Assert.Contains("!! alert: Warning: Tread depth is higher than initial value.", Shown);
            // Go Back keeps the popup on the same tire.
            Do("answer Go Back");
            Assert.Contains("label: 53150 LFO Tire Data", Shown);
            // After Override the walk moves from LFO to LRI, matching the trailer walk order
            // below.
            Do("tap Next Tire", "answer Override");
            Assert.Contains("label: 53150 LRI Tire Data", Shown);
            Do("tap Previous Tire");
            // Going back shows LFO's kept readings, which the test expects as 150 and 35 rather
            // than the 200 and 40 typed.
            Assert.Contains("entry \"Enter PSI...\": 150\nlabel: Enter Tread Depth\n[13] entry \"Enter Tread...\": 35", Shown);
            // LFO gets tread 7 and LRI tread 2; "outside" closes the popup by tapping past it.
            Do("type \"Enter Tread\" 7", "tap Next Tire", "type \"Enter Tread\" 2", "outside");
            Assert.DoesNotContain("popup", Shown);
            // LFO 7 next to LFI 10 differ by 3; LRI 2 is bad on its own
            Assert.Equal(new[] { Bad, Bad, Good, Good, Warning, Bad, Bad, Warning, "TireRotated.png" }, Images());

            Do("tab Review", "tap Submit");
            // LFO and LRI were reviewed, so they are missing from the warning's list.
            Assert.Contains("Missing Trailer 53150 Tires: LFI, RFI, RFO, LRO, RRI, RRO, SPARE", Shown);
        }

        [Fact]
        public void SparesAreAddedAndRemovedAndTheAtiSwitchFillsThePsi()
        {
            Pull("4502", "53001");
            Do("tab Tire Data");
            // Unit 4502 has a spare: its image [12], tread 12 and a Remove Spare button.
            Assert.Contains("[12] image: TireRotated.png\nlabel: 12\n[13] button: Remove Spare", Shown);
            Do("tap Remove Spare");
            Assert.Contains("[12] button: Add Spare", Shown);
            // Removing it also drops SPARE from the truck's tire list.
            Assert.DoesNotContain(Constants.CurrentInspection.Truck.Tires, t => t.Code == "SPARE");

            // Tapping 22 is the trailer's Add Spare; the new spare starts with tread 0.
            Do("tap 22");
            Assert.Contains("[22] image: TireRotated.png\nlabel: 0\n[23] button: Remove Spare", Shown);
            Do("tap 22", "type \"Enter Tread\" 11", "tap Next Tire");
            // Next Tire from the trailer spare moves on to the truck's RRI, as in the walk order
            // below.
            Assert.Contains("label: 4502 RRI Tire Data", Shown);
            Do("outside");
            Assert.Contains("[22] image: TireRotated.png\nlabel: 11", Shown);

            // Switch 13 is the trailer's inflation-system switch; turning it on sets every trailer
            // tire to PSI 100 and leaves the truck's alone.
            Do("toggle 13");
            Assert.All(Constants.CurrentInspection.Trailers[0].Tires, t => Assert.Equal(100, t.psi));
            Assert.Contains(Constants.CurrentInspection.Truck.Tires, t => t.psi != 100);
        }

        [Fact]
        public void LaunchBudiniReturnsTheGaugeReadingsToTheTab()
        {
            Pull("4501", "53001", haltec: true);
            Do("tab Tire Data");
            // With the tire-system setting on, the tab names the gauge app as the input method.
            Assert.Contains("label: Input method is currently set to Budini.", Shown);
            // Before launching, the gauge is not open, and tapping a tire opens no popup.
            Assert.Contains("the Budini gauge is not open", Do("budini"));
            Do("tap 3");
            Assert.DoesNotContain("popup", Shown);

            Do("tap Launch Budini App");
            // Launching sends both vehicles to the gauge with no readings yet.
            Assert.Contains("vehicle 4501: \nvehicle 53001: ", Do("budini"));
            // Each reading is vehicle, position, PSI and tread; vehicle 9999, position XYZ and a
            // spare on a trailer without one match nothing.
            Do("budini 4501 LF 112 3", "budini 4501 RF 111 9.5", "budini 53001 LRO 101 7",
               "budini 9999 LF 50 1", "budini 53001 XYZ 50 1", "budini 53001 SP 99 8", "budini done");
            // RF's tread 9.5 shows as 10, and the LF tread of 3 is red.
            Assert.Contains("label: 4501\n[3] image: TireRed.png\nlabel: 112\nlabel: 3\nimage: Axle.png\nlabel: 111\nlabel: 10\n[4] image: TireRed.png", Shown);
            Assert.Contains("label: 101\nlabel: 7\n[18] image: TireRed.png\n[19] image: TireRed.png\nlabel: 95\nlabel: 2", Shown);
            Assert.True(Constants.CurrentInspection.Truck.Tires[0].Reviewed);
            // a reading for a vehicle or position the inspection doesn't have changes nothing
            Assert.Equal(3, Constants.CurrentInspection.Truck.Tires.Concat(Constants.CurrentInspection.Trailers[0].Tires).Count(t => t.Reviewed));
            // A spare reading does not create a spare on the trailer.
            Assert.DoesNotContain(Constants.CurrentInspection.Trailers[0].Tires, t => t.Code == "SPARE");
            // "budini done" closes the gauge, so a second one finds it closed.
            Assert.Contains("the Budini gauge is not open", Do("budini done"));
        }

        [Fact]
        public void AutoOpenBudiniSendsTheVehiclesRightAfterThePull()
        {
            // With auto-open on, the vehicles go to the gauge straight after the pull, without
            // tapping Launch.
            Pull("4501", "53001", haltec: true, autoOpen: true);
            var gauge = Do("budini");
            Assert.Contains("vehicle 4501: \nvehicle 53001: ", gauge);
            Assert.Contains("\"Driver\":\"John Smith\"", global::Phone.NativePages.PendingBudiniJson);
            // The lowercase "lfo" still updates the trailer's LFO tire, seen in the 98 and 4 on
            // the tab.
            Do("budini 53001 lfo 98 4", "budini done", "tab Tire Data");
            Assert.Contains("label: 53001\nlabel: Equipped with Tire Inflation System\n[13] switch: off\nlabel: 98\nlabel: 4\n[14] image: TireRed.png", Shown);
        }

        [Fact]
        public void TireImagesFollowTheLimitsAndDifferences()
        {
            Tire T(string code, string tread) => new Tire { Code = code, treadDepth = tread };
            // A steer tire with no neighbour is rated on its own tread.
            string Steer(string tread) => TireImage.GetSourceByRule(T("LF", tread), null);
            // Tread 4 is bad, 5 and 7 are warnings, 8 is good, and an empty tread is bad.
            Assert.Equal(new[] { Bad, Warning, Warning, Good, Bad }, new[] { "4", "5", "7", "8", "" }.Select(Steer));
            var rf = new TireImage { Tire = T("RF", "7") };
            // LF 10 next to RF 7 differ by 3, which makes LF bad, and the rule also sets RF's
            // image Source to bad.
            Assert.Equal(Bad, TireImage.GetSourceByRule(T("LF", "10"), rf));
            Assert.Equal("File: " + Bad, rf.Source.ToString());

            // Dual pairs follow the same rules whether the unit is a truck or not.
            foreach (var truck in new[] { true, false })
            {
                string[] Pair(string l, string r) => TireImage.GetSourceByRuleForPairs(T("LRO", l), T("LRI", r), truck);
                // (2, 3) gives bad and warning, (5, 6) gives warning and good, (6, 9) makes both
                // bad because they differ by 3, and a non-numeric tread is bad while its partner
                // stays good.
                Assert.Equal(new[] { Bad, Warning }, Pair("2", "3"));
                Assert.Equal(new[] { Warning, Good }, Pair("5", "6"));
                Assert.Equal(new[] { Bad, Bad }, Pair("6", "9"));
                Assert.Equal(new[] { Bad, Good }, Pair("x", "9"));
            }

            // Rates both dual pairs of one axle together, left outer to right outer.
            string[] Across(params string[] t) => TireImage.GetSourceByRuleForPairsAcrossAxle(T("LRO", t[0]), T("LRI", t[1]), T("RRI", t[2]), T("RRO", t[3]), true);
            // 9, 9 against 5, 5 stays good, but any tire at tread 4 turns all four bad.
            Assert.Equal(new[] { Good, Good, Good, Good }, Across("9", "9", "5", "5"));
            Assert.Equal(new[] { Bad, Bad, Bad, Bad }, Across("9", "9", "4", "5"));
            Assert.Equal(new[] { Bad, Bad, Bad, Bad }, Across("5", "4", "9", "9"));
        }

        [Fact]
        public void TiresAreOrganisedAndWalkedAroundTheUnits()
        {
            // the server's order doesn't matter: the tab organises by code, the spare last
            Pull("4502", "53150");
            var inspection = Constants.CurrentInspection;
            // Reversing both tire lists checks that the tab reorders them itself.
            inspection.Truck.Tires = new(inspection.Truck.Tires.Reverse());
            inspection.Trailers[0].Tires = new(inspection.Trailers[0].Tires.Reverse());
            Do("tab Tire Data");
            Assert.Equal("LF RF LFO LFI RFI RFO LRO LRI RRI RRO SPARE", string.Join(" ", inspection.Truck.Tires.Select(t => t.Code)));
            Assert.Equal("LFO LFI RFI RFO LRO LRI RRI RRO SPARE", string.Join(" ", inspection.Trailers[0].Tires.Select(t => t.Code)));
            // Starting at the truck's LF, the walk goes to the spare, down the truck's left side
            // inner before outer, around the trailer ending with its spare, then back up the
            // truck's right side to RF.
            Assert.Equal("4502 LF|4502 SPARE|4502 LFI|4502 LFO|4502 LRI|4502 LRO|53150 LFI|53150 LFO|53150 LRI|53150 LRO|53150 RRI|53150 RRO|"
                + "53150 RFI|53150 RFO|53150 SPARE|4502 RRI|4502 RRO|4502 RFI|4502 RFO|4502 RF", string.Join("|", Walk(2)));

            Restart();
            Pull(null, "53150");
            Do("tab Tire Data");
            // A trailer-only walk starts at LFI and ends with the spare.
            Assert.Equal("53150 LFI|53150 LFO|53150 LRI|53150 LRO|53150 RRI|53150 RRO|53150 RFI|53150 RFO|53150 SPARE", string.Join("|", Walk(3)));

            // a truck with one drive axle, and a chassis trailer with a spare
            Restart();
            // Truck 4503 has one drive axle and trailer C4410 has a spare; organizing them raises
            // no alert.
            Pull("4503", "C4410");
            Do("tab Tire Data");
            Assert.DoesNotContain("!! alert", Shown);
            Assert.Equal("LF RF LRO LRI RRI RRO", string.Join(" ", Constants.CurrentInspection.Truck.Tires.Select(t => t.Code)));
            // The trailer's spare is placed last.
            Assert.Equal("SPARE", Constants.CurrentInspection.Trailers[0].Tires.Last().Code);
        }
    }
}
