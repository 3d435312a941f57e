/*
 * Small shared helpers for lenient string parsing, company selection, a network check before
 * requests, and saving objects to Preferences as JSON. SetCompany writes the company name under
 * Constants.SELECTED_COMPANY_KEY. Constants' other preference keys keep the values computed at
 * type initialization.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ShopInspection.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ShopInspection.Globals.Functions
{
    public static class General
    {

        //Tries to parse the string as an int. If it fails it returns the number 0.
        internal static int IntParseSafe(this string str)
        {
            return int.TryParse(str, out int result) ? result : 0;
        }

        internal static void SetCompany(Company company)
        {
            Constants.SELECTED_COMPANY = company;
            Preferences.Set(Constants.SELECTED_COMPANY_KEY, GetCompanyName(company));
        }

        /// <summary>
        /// Maps Swift and Knight to their configured names; any other value gives an empty string.
        /// </summary>
        internal static string GetCompanyName(Company company)
        {
            string name = "";
            if (company == Company.Swift)
            {
                name = Constants.SWIFT_NAME;
            }
            else if (company == Company.Knight)
            {
                name = Constants.KNGIHT_NAME;
            }

            return name;
        }

        /// <summary>
        /// Parses with the current culture's formats; unparseable or null input gives
        /// DateTime.MinValue.
        /// </summary>
        internal static DateTime DateTimeParseSafe(string str)
        {
            return DateTime.TryParse(str, out DateTime result) ? result : DateTime.MinValue;
        }

        /// <summary>
        /// Requests the network-state permission only when its status is Denied. When the
        /// permission is granted, it returns true only if Connectivity reports internet access, and
        /// alerts the user otherwise.
        /// </summary>
        internal static async Task<bool> HasInternetAsync(Page p)
        {
            var hasInternet = false;
            var network = await Permissions.CheckStatusAsync<Permissions.NetworkState>();
            if (network == PermissionStatus.Denied)
            {
                network = await Permissions.RequestAsync<Permissions.NetworkState>();
            }
            if (network == PermissionStatus.Granted)
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await p.DisplayAlert("Error", "No internet connection found. Please double check that you are connected to the wifi or cell network if applicable.", Constants.DISPLAY_ALERT_OK_BUTTON_TEXT);
                    hasInternet = false;
                }
                else
                {
                    hasInternet = true;
                }
            }
            else
            {
                await p.DisplayAlert("Permission Denied", "Permission to check network state has not been given.", Constants.DISPLAY_ALERT_OK_BUTTON_TEXT);
                hasInternet = true;
            }
            return hasInternet;
        }

        /// <summary>
        /// Writes indented JSON with reference loops skipped and stores it as a string under the
        /// given key, replacing any earlier value.
        /// </summary>
        internal static void SerializeObjectAndSetPreferences(object obj, string key)
        {
            var objString = JsonConvert.SerializeObject(obj, Formatting.Indented,
                new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });

            Preferences.Set(key, objString);
        }
    }
}
