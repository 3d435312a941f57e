/*
 * Tests the rules for saving inspections and the tire helpers directly, without starting the phone
 * app. The class joins the "Phone" collection so it never runs alongside the phone tests, which
 * share the static Constants and the data-folder environment variable. Each test's constructor
 * points that variable at a new temporary folder, so saved data always starts empty. Saving is
 * checked through Constants.CurrentInspection, since the save routine reads its inspection from
 * there.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ShopInspection.Globals;
using ShopInspection.Models.InspectionModels;
using ShopInspection.Models.Units;
using Xunit;

namespace ShopInspection.Tests
{
    using Inspections = ShopInspection.Globals.Functions.Inspections;
    using TireData = ShopInspection.Globals.Functions.TireData;

    // The rules under the saved inspection list and the tire helpers (Functions.Inspections, Functions.TireData).
    [Collection("Phone")]
    public class SavedInspectionsTests
    {
        /// <summary>
        /// A fresh folder per instance keeps saved inspections from one test out of the next.
        /// </summary>
        public SavedInspectionsTests()
        {
            Environment.SetEnvironmentVariable("SHOPINSPECTION_DATA", Path.Combine(Path.GetTempPath(), "shopinspection-tests-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Gives the truck a unit number; the first test shows an inspection without one is not
        /// saved.
        /// </summary>
        static InspectionModel Pulled(string unit, DateTime started)
        {
            return new InspectionModel { Username = "JSMITH", InspectionDateTime = started, Truck = new Truck { UnitNumber = unit, VIN = "VIN" + unit } };
        }

        [Fact]
        public void SavingAPulledInspectionReplacesItsSavedCopy()
        {
            Constants.CurrentInspection = new InspectionModel { Username = "JSMITH" };
            Inspections.SaveCurrentInspectionData();
            Assert.Empty(Inspections.GetSavedCurrentInspectionData());   // nothing pulled yet: not saved

            var current = Pulled("4501", DateTime.Now);
            Constants.CurrentInspection = current;
            Inspections.SaveCurrentInspectionData();
            // The second save after a change updates the existing copy rather than adding one.
            current.Truck.Make = "Volvo";
            Inspections.SaveCurrentInspectionData();

            var saved = Inspections.GetSavedCurrentInspectionData();
            Assert.Equal("4501", Assert.Single(saved).Truck.UnitNumber);   // one copy, updated
            Assert.Equal("Volvo", saved[0].Truck.Make);
        }

        [Fact]
        public void AxlesAreCountedInOrderAndTheSpareIsFound()
        {
            // Six tires on axles 1 and 2 and a spare on axle 0, listed in that order.
            var tires = new ObservableCollection<Tire>(new[] { ("LF", 1), ("RF", 1), ("LRO", 2), ("LRI", 2), ("RRI", 2), ("RRO", 2), ("SPARE", 0) }
                .Select(t => new Tire { Code = t.Item1, Axle = t.Item2 }));
            // Counts follow the order axles first appear: axle 1 has 2, axle 2 has 4, axle 0 has
            // 1, giving [2, 4, 1] rather than a sorted order.
            Assert.Equal(new[] { 2, 4, 1 }, TireData.GetAxleCount(tires));
            Assert.Equal("SPARE", TireData.GetSpareTire(tires).Code);
            // Index 6 is the spare, so afterwards no tire has code SPARE and the lookup returns
            // null.
            tires.RemoveAt(6);
            Assert.Null(TireData.GetSpareTire(tires));
        }
    }
}
