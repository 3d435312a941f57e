/*
 * Collects independent static helpers for encoding, timing, layout, geolocation, connectivity,
 * colour and JSON request bodies. They share no state. DistanceBetween relies on the private
 * degree/radian converters, and CorrectNavBarColor calls ColorFromTo on each animation frame.
 */
using System;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using System.Security;

namespace TordeRa
{
    public static class Utils
    {
        /// <summary>
        /// A count of zero or less runs the action no times.
        /// </summary>
        public static void Repeat(int count, Action action)
        {
            for (int i = 0; i < count; i++)
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Boxes a struct in a reference type, so every holder of the same wrapper sees each
        /// other's writes to Value.
        /// </summary>
        [Obsolete]
        public class ValueWrapper<T> where T : struct
        {
            public T Value { get; set; }
            public ValueWrapper(T value)
            {
                Value = value;
            }
        }

        /// <summary>
        /// Encodes the UTF-8 bytes of the text; Base64Decode reverses this, and malformed Base64
        /// makes it throw FormatException.
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        public static void RunDelayed(int miliseconds, Action task)
        {
            // Returning false from the timer callback stops the timer, so the task runs once.
            Device.StartTimer(TimeSpan.FromMilliseconds(miliseconds), () =>
            {
                task();
                return false;
            });
        }

        public static bool IsPortrait(Page p)
        {
            // A square page, or one not yet laid out (both sizes -1), counts as not portrait.
            return p.Width < p.Height;
        }

        /// <summary>
        /// Get distance between two gps coordinates in miles ('K' for kilometers, 'N' for nautical miles)
        /// Example: Utils.DistanceBetween(latitude1, longitude1, latitude2, longitude2, 'M');
        /// </summary>
        public static double DistanceBetween(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            // Uses the spherical law of cosines. One degree of arc is 60 nautical miles, and
            // ×1.1515 gives statute miles. For example, one degree of latitude gives 69.09 miles,
            // or 111.19 km with 'K'. Any unit other than 'K' or 'N' returns miles.
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            // Rounding can push the cosine slightly past ±1, and Acos would then return NaN.
            dist = Math.Min(1.0, Math.Max(-1.0, dist));
            dist = Math.Acos(dist);
            dist = rad2deg(dist);
            dist = dist * 60 * 1.1515;
            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }
            return dist;
        }
        private static double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }
        private static double rad2deg(double rad)
        {
            return rad / Math.PI * 180.0;
        }

        public static bool HasInternetAccess()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        /// <summary>
        /// The caller owns the returned SecureString and should dispose it.
        /// </summary>
        public static System.Security.SecureString ConvertStringToSecureString(string str)
        {
            SecureString secureString = new SecureString();
            char[] characters = str.ToCharArray();
            foreach (char character in characters) 
            {
                secureString.AppendChar(character);
            }
            return secureString;
        }

        /// <summary>
        /// Returns the color at the given percentage of the way from one color to another.
        /// </summary>
        public static Color ColorFromTo(Color from, Color to, double percentage)
        {
            // Each channel moves the given fraction of its distance toward the target and is then
            // truncated. For example, red from 96 to 176 at 0.5 gives 96 + 40 = 136. Alpha is
            // ignored, so the result is opaque.
            var fromR = from.R * 255;
            var toR = to.R * 255;
            double distR = Math.Abs(fromR - toR);
            int resultR = 0;
            if (fromR > toR)
                resultR = (int)(fromR - (percentage * distR));
            else
                resultR = (int)((percentage * distR) + fromR);
            
            var fromG= from.G * 255;
            var toG = to.G * 255;
            double distG = Math.Abs(fromG- toG);
            int resultG = 0;
            if (fromG > toG)
                resultG = (int)(fromG - (percentage * distG));
            else
                resultG = (int)((percentage * distG) + fromG);

            var fromB = from.B * 255;
            var toB = to.B * 255;
            double distB = Math.Abs(fromB- toB);
            int resultB = 0;
            if (fromB > toB)
                resultB = (int)(fromB - (percentage * distB));
            else
                resultB = (int)((percentage * distB) + fromB);

            return Color.FromRgb(resultR, resultG, resultB);
        }


        public static void CorrectNavBarColor(ContentPage page)
        {
            NavigationPage navigationPage = null;
            // The NavigationPage may be the page's parent or its grandparent.
            if (page != null && page.Parent is NavigationPage)
                navigationPage = (NavigationPage)page.Parent;
            else if (page != null && page.Parent != null && page.Parent.Parent is NavigationPage)
                navigationPage = (NavigationPage)page.Parent.Parent;

            // Only that exact bar colour triggers the change, so once the bar has changed, later
            // calls do nothing.
            if (navigationPage != null && navigationPage.BarBackgroundColor == Color.FromRgb(96, 88, 101))
            {
                var animation = new Animation();
                // Each frame blends from the first colour to the second over 500 ms, with 16 ms
                // frames.
                var colorChange = new Animation(v => navigationPage.BarBackgroundColor = ColorFromTo(Color.FromRgb(96, 88, 101), Color.FromRgb(176, 0, 34), v), 0, 1, Easing.CubicOut);
                animation.Add(0, 1, colorChange);
                animation.Commit(navigationPage, "NavigationColorCHnage", 16, 500);
            }
        }

        public static StringContent SerializeObjectToJson(object data)
        {
            // Reference loops are skipped instead of throwing, and the compact JSON is wrapped as
            // a UTF-8 application/json body for HttpClient.
            string json = JsonConvert.SerializeObject(data, Formatting.None, new JsonSerializerSettings
                                 { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });

            return new StringContent(json, Encoding.UTF8, "application/json");
        }
    }
}
