/*
 * Helpers over the tire lists of the units in the current inspection: counting tires per axle,
 * finding the spare, and writing readings from the Budini reply onto the tires. Readings are
 * matched first by vehicle ID against the truck unit number or the trailer numbers. They are then
 * matched by tire position code, with the Budini spare code SP mapped to Constants.SPARE_CODE.
 * After the update, the open tire data page, if there is one, is told on the main thread to redraw
 * its tire images.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using ShopInspection.Models.Budini;
using ShopInspection.Models.Units;
using Xamarin.Forms;

namespace ShopInspection.Globals.Functions
{
    public static class TireData
    {
        //Returns the number of tires on each axle, in the order the axles first appear in the list.
        public static List<int> GetAxleCount(ObservableCollection<Tire> tires)
        {
            // axles and axleCounts stay index-aligned: axles[i] is an axle number and
            // axleCounts[i] is its tire count.
            var axles = new List<int>();
            var axleCounts = new List<int>();

            foreach (var tire in tires)
            {
                if (!axles.Contains(tire.Axle))
                {
                    axles.Add(tire.Axle);
                    axleCounts.Add(0);
                }
                // Example: tires on axles 2,1,1 give axles [2,1] and counts [1,2]. A tire on axle
                // 0 is counted as an axle of its own.
                axleCounts[axles.IndexOf(tire.Axle)]++;
            }

            return axleCounts;
        }

        //Returns the spare tire of the unit, or null when it has none.
        public static Tire GetSpareTire(ObservableCollection<Tire> tires)
        {
            // A tire carrying the spare code wins even when another tire sits at axle 0, sequence
            // 0.
            foreach (var tire in tires)
            {
                if (tire.Code == Constants.SPARE_CODE)
                {
                    return tire;
                }
            }

            // Fallback: the first tire that has any code and sits at axle 0, sequence 0 is
            // returned as the spare.
            foreach (var tire in tires)
            {
                if (!string.IsNullOrEmpty(tire.Code) && tire.Axle == 0 && tire.Seq == 0)
                {
                    return tire;
                }
            }

            return null;
        }

        //Puts the readings sent back by the Budini app on the tires of the current inspection.
        public static void ConvertBudiniTireDataToCurrentInspection(BudiniReceiveContainer data)
        {
            var inspection = Constants.CurrentInspection;
            // Missing reply data or no current inspection leaves every tire untouched and also
            // skips the page refresh.
            if (data == null || data.DATA == null || inspection == null)
            {
                return;
            }

            foreach (var vehicle in data.DATA.VEHICLES)
            {
                ObservableCollection<Tire> tires = null;
                // The truck is checked first, so a vehicle ID that matches the truck never reaches
                // the trailers.
                if (inspection.Truck != null && inspection.Truck.UnitNumber == vehicle.VehicleID)
                {
                    tires = inspection.Truck.Tires;
                }
                else if (inspection.Trailers != null)
                {
                    // The loop does not stop at a match, so if two trailers share a number, the
                    // last one gets the readings.
                    foreach (var trailer in inspection.Trailers)
                    {
                        if (trailer.TrailerNumber == vehicle.VehicleID)
                        {
                            tires = trailer.Tires;
                        }
                    }
                }

                if (tires == null)
                {
                    // Vehicles in the reply that are not part of the inspection are ignored.
                    continue;
                }

                foreach (var budiniTire in vehicle.TIRES)
                {
                    var code = budiniTire.WP == "SP" ? Constants.SPARE_CODE : budiniTire.WP;
                    // Every tire whose Code equals the position receives the same reading.
                    foreach (var tire in tires)
                    {
                        if (tire.Code == code)
                        {
                            // A tread depth that does not parse as an invariant-culture number
                            // becomes 0.
                            double.TryParse(budiniTire.LTD, NumberStyles.Float, CultureInfo.InvariantCulture, out double treadDepth);
                            tire.psi = General.IntParseSafe(budiniTire.PsiM);
                            // Example: LTD "8.5" rounds away from zero to "9", "7.4" gives "7",
                            // and a failed parse gives "0".
                            tire.treadDepth = ((int)Math.Round(treadDepth, MidpointRounding.AwayFromZero)).ToString();
                            tire.Reviewed = true;
                            tire.StartedInput = true;
                            tire.PsiEdited = true;
                        }
                    }
                }
            }

            // The call is posted to the main thread so the page is changed from the UI thread; ?.
            // skips it when no tire page is set.
            Device.BeginInvokeOnMainThread(() => Constants.CurrentTireDataPage?.UpdateTireImages());
        }
    }
}
