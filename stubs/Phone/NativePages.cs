// Stand-in for the app's Android platform head (the INativePages implementation the Android project registers):
// printing goes to a printer stand-in that writes the HTML to a file, and the Budini tire gauge app is played
// by the person at the Phone host's prompt.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ShopInspection.Models.Budini;
using ShopInspection.Models.Razor;
using ShopInspection.QualifyingInfo;
using ShopInspection.NativeServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(Phone.NativePages))]

namespace Phone
{
    public class NativePages : INativePages
    {
        public static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("SHOPINSPECTION_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".shopinspection");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        // The JSON the app last handed to the Budini gauge app, until the person returns its readings.
        public static string PendingBudiniJson;
        // The readings the person takes on the gauge, per vehicle, returned as the activity result.
        public static BudiniReceiveContainer BudiniReadings;

        public void StartActivityInAndroid(string json)
        {
            PendingBudiniJson = json;
            BudiniReadings = new BudiniReceiveContainer { DATA = new BudiniReceive() };
            foreach (var vehicle in JsonConvert.DeserializeObject<BudiniSendContainer>(json).DATA.VEHICLES)
                BudiniReadings.DATA.VEHICLES.Add(new BudiniReceiveVehicle { VehicleID = vehicle.VehicleID });
            Console.WriteLine("Budini gauge started: " + json);
        }

        // The gauge's screen: the vehicles it was given and the readings taken so far.
        public static string BudiniScreen()
        {
            if (PendingBudiniJson == null)
                return "the Budini gauge is not open (the app opens it: Launch Budini App, or Auto Open Budini on a pull)\n";
            var text = "== Budini gauge ==\n";
            foreach (var vehicle in BudiniReadings.DATA.VEHICLES)
                text += "vehicle " + vehicle.VehicleID + ": " + string.Join(", ", vehicle.TIRES.Select(t => t.WP + " " + t.PsiM + " psi " + t.LTD + "/32")) + "\n";
            return text;
        }

        // The person takes one reading on the gauge; a vehicle the app did not send is typed in as a new one.
        public static string BudiniReading(string vehicleId, string position, string psi, string tread)
        {
            if (PendingBudiniJson == null)
                return BudiniScreen();
            var vehicle = BudiniReadings.DATA.VEHICLES.FirstOrDefault(v => v.VehicleID == vehicleId);
            if (vehicle == null)
                BudiniReadings.DATA.VEHICLES.Add(vehicle = new BudiniReceiveVehicle { VehicleID = vehicleId });
            vehicle.TIRES.RemoveAll(t => t.WP == position.ToUpperInvariant());
            vehicle.TIRES.Add(new BudiniTire { WP = position.ToUpperInvariant(), PsiM = psi, LTD = tread });
            return BudiniScreen();
        }

        // The person finishes on the gauge: its result comes back as the Android activity result would,
        // JSON read by the app's head and merged by the app's own ConvertBudiniTireDataToCurrentInspection.
        public static string BudiniDone()
        {
            if (PendingBudiniJson == null)
                return BudiniScreen();
            var result = JsonConvert.SerializeObject(BudiniReadings);
            PendingBudiniJson = null;
            BudiniReadings = null;
            var settings = new JsonSerializerSettings { ContractResolver = new SubstituteNullWithEmptyStringContractResolver() };
            ShopInspection.Globals.Functions.TireData.ConvertBudiniTireDataToCurrentInspection(JsonConvert.DeserializeObject<BudiniReceiveContainer>(result, settings));
            return "Budini gauge returned: " + result + "\n";
        }

        public void PrintWorkCards()
        {
            var template = new WorkCardTemplate() { Model = new WorkCardsModel() };
            Printer.Print(template.GenerateString());
        }

        public string GetDirectoryPath()
        {
            var folder = Path.Combine(DataFolder, "Documents");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    // Stand-in for the tablet's printer: writes what it is sent to a file under the data folder.
    public static class Printer
    {
        public static string LastPrinted;

        public static void Print(string html)
        {
            var folder = Path.Combine(NativePages.DataFolder, "printed");
            Directory.CreateDirectory(folder);
            LastPrinted = Path.Combine(folder, "workcards-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".html");
            File.WriteAllText(LastPrinted, html);
            Console.WriteLine("Printed: " + LastPrinted);
        }
    }
}
