// Stand-in for the app's Android platform head (the INativePages implementation the Android project registers):
// printing goes to a printer stand-in that writes the HTML to a file, and the Budini tire gauge app is played
// by the person at the Phone host's prompt.
using System;
using System.IO;
using ShopInspection.Models.Razor;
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

        public void StartActivityInAndroid(string json)
        {
            PendingBudiniJson = json;
            Console.WriteLine("Budini gauge started: " + json);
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
