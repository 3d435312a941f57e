/*
 * Builds the payload the Budini app expects from Constants.CurrentInspection, serializes it with
 * Json.NET and hands it to the platform INativePages service to start an Android activity. The
 * overload that takes names stores them in Constants and then runs the same launch.
 */
using Newtonsoft.Json;
using ShopInspection.Models.Budini;
using ShopInspection.NativeServices;
using Xamarin.Forms;

namespace ShopInspection.Globals.Functions
{
    public static class Navigation
    {
        //Opens the Budini tire gauge app with the units of the current inspection.
        public static void LaunchBudini()
        {
            // CurrentInspection is read without a null check, so it must be set before launching.
            var inspection = Constants.CurrentInspection;
            // The driver falls back to the logged-in Constants.USERNAME when OperationsData is
            // missing or has no driver name.
            var send = new BudiniSend
            {
                Driver = inspection.OperationsData != null && !string.IsNullOrEmpty(inspection.OperationsData.DriverName) ? inspection.OperationsData.DriverName : Constants.USERNAME
            };

            // A truck without a unit number is left out, while every trailer in the list is sent,
            // even one without a number.
            if (inspection.Truck != null && !string.IsNullOrEmpty(inspection.Truck.UnitNumber))
            {
                // The odometer and ATI values are sent as their ToString text; trailers carry no
                // odometer.
                send.VEHICLES.Add(new BudiniSendVehicle
                {
                    VehicleID = inspection.Truck.UnitNumber,
                    VehicleType = "Truck",
                    Odometer = inspection.Truck.OdometerEntry.ToString(),
                    ATI = inspection.Truck.ATISystem.ToString(),
                    VIN = inspection.Truck.VIN
                });
            }

            if (inspection.Trailers != null)
            {
                foreach (var trailer in inspection.Trailers)
                {
                    send.VEHICLES.Add(new BudiniSendVehicle
                    {
                        VehicleID = trailer.TrailerNumber,
                        VehicleType = "Trailer",
                        ATI = trailer.ATISystem.ToString(),
                        VIN = trailer.VIN
                    });
                }
            }

            // The vehicles sit inside DATA of a container, the same DATA.VEHICLES layout that
            // ConvertBudiniTireDataToCurrentInspection reads from the reply.
            var json = JsonConvert.SerializeObject(new BudiniSendContainer { DATA = send });
            DependencyService.Get<INativePages>().StartActivityInAndroid(json);
        }

        //Test mode: opens the given activity and package instead of the Budini ones.
        public static void LaunchBudini(string activityName, string packageName)
        {
            Constants.TEST_ACTIVITY_NAME = activityName;
            Constants.TEST_PACKAGE_NAME = packageName;
            LaunchBudini();
        }
    }
}
