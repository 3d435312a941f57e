/*
 * Runs a console demo of TordeRa helpers that need no screen and writes each result to standard
 * output in turn. The results are a distance between two fixed coordinate pairs for three unit
 * letters, a Base64 encode and decode of one string, a ColorFromTo blend at 0.5, the text of a
 * serialized anonymous object, a secure string's length and a counted Repeat.
 */
using System;
using TordeRa;
using Xamarin.Forms;

namespace TordeRa.Example
{
    // Calls TordeRa's functions that need no screen and prints what each returns.
    public static class Program
    {
        public static void Main()
        {
            // New York to London
            Console.WriteLine("DistanceBetween M: " + Utils.DistanceBetween(40.7128, -74.0060, 51.5074, -0.1278, 'M').ToString("F1"));
            Console.WriteLine("DistanceBetween K: " + Utils.DistanceBetween(40.7128, -74.0060, 51.5074, -0.1278, 'K').ToString("F1"));
            Console.WriteLine("DistanceBetween N: " + Utils.DistanceBetween(40.7128, -74.0060, 51.5074, -0.1278, 'N').ToString("F1"));

            var encoded = Utils.Base64Encode("Shop inspection");
            Console.WriteLine("Base64Encode: " + encoded);
            Console.WriteLine("Base64Decode: " + Utils.Base64Decode(encoded));

            var color = Utils.ColorFromTo(Color.FromRgb(96, 88, 101), Color.FromRgb(176, 0, 34), 0.5);
            // Xamarin.Forms keeps color components as doubles from 0 to 1, so each is scaled by
            // 255 and truncated to print a 0 to 255 channel, e.g. 0.5 prints as 127.
            Console.WriteLine($"ColorFromTo 50%: {(int)(color.R * 255)},{(int)(color.G * 255)},{(int)(color.B * 255)}");

            Console.WriteLine("SerializeObjectToJson: " + Utils.SerializeObjectToJson(new { Unit = "T100", Trailers = 2 }).ReadAsStringAsync().Result);

            Console.WriteLine("ConvertStringToSecureString length: " + Utils.ConvertStringToSecureString("secret").Length);

            int count = 0;
            // The lambda captures the local count, so each time Repeat runs the action the same
            // variable goes up, and the printed number shows how many runs there were.
            Utils.Repeat(3, () => count++);
            Console.WriteLine("Repeat 3: " + count);
        }
    }
}
