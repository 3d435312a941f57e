/*
 * Holds the app's process-wide settings and shared state as static members. These include fixed
 * mode flags, animation timings, font sizes, preference keys, inspection item names, tire
 * thresholds, and mutable fields for the current user, shop and inspection. The preference keys
 * are derived once, during type initialization, by passing each base string through
 * GetCompanySafeKey with whatever SELECTED_COMPANY holds at that moment. Several boolean
 * properties read Preferences on every access. INSPECTIONS_LIST and AllTiresReviewed read
 * CurrentInspection, so they depend on other code assigning that field before use.
 */
using ShopInspection.Enums;
using ShopInspection.Models.InspectionModels;
using ShopInspection.Models.Units;
using ShopInspection.TireData;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ShopInspection.Globals
{
    public static class Constants
    {

        /// <summary>
        /// Static initializers run in textual order, so this value is already set when the
        /// preference keys below are computed. Assigning a new company later, as General.SetCompany
        /// does, does not recompute those readonly keys.
        /// </summary>
        internal static Enums.Company SELECTED_COMPANY = Enums.Company.Knight;
        #region MODES
        public static readonly bool TEST_MODE = false;
        public static readonly bool LOGIN_TEST_PREFILL = false;
        public static readonly bool TEST_BUDINI_RECIEVE = false;
        /// <summary>
        /// Selects which base address API.BASE_URI returns; a stage other than DEV or PROD gives an
        /// empty base.
        /// </summary>
        public static readonly Stage STAGE_STATE = Stage.PROD;
        #endregion
        public static readonly bool COMPANY_SELECT_ENABLED = false;
        #region ANIMATION DURATIONS
        public static readonly int SHOW_HIDE_ANIMATION_DURATION_IN_MILLISECONDS = 300;
        public static readonly int FASTER_SHOW_HIDE_ANIMATION_DURATION_IN_MILLISECONDS = 200;
        public static readonly int BUTTON_ANIMATION_DURATION_MILLISECONDS = 50;
        public static readonly int SUBMISSION_ANIMATION_TIMER_INTERVAL_SPEED_MILLISECONDS = 100;
        public static readonly int LONG_PRESS_DELAY_IN_MILLISECONDS = 500;
        #endregion
        #region FONT SIZES
        public static readonly double PHONE_FONT_SIZE_DIVIDER = 30;
        public static readonly double TABLET_FONT_SIZE_DIVIDER = 45;

        /// <summary>
        /// Each size is resolved once through Xamarin.Forms' FontSizeConverter from the named size,
        /// so these hold numeric values rather than the names.
        /// </summary>
        public static readonly double FONT_SIZE_LARGE = (double)new FontSizeConverter().ConvertFromInvariantString("Large");
        public static readonly double FONT_SIZE_MEDIUM = (double)new FontSizeConverter().ConvertFromInvariantString("Medium");
        public static readonly double FONT_SIZE_SMALL = (double)new FontSizeConverter().ConvertFromInvariantString("Small");
        #endregion

        #region PREFERENCE STRINGS
        /// <summary>
        /// Each key is fixed when the class is first initialized. Changing SELECTED_COMPANY
        /// afterwards leaves stored preferences under the originally computed names.
        /// </summary>
        internal static readonly string SHOP_INSPECTION_DATA_KEY = GetCompanySafeKey("knight.shopinspection.data");
        internal static readonly string SHOP_LIST_DATA_KEY = GetCompanySafeKey("shop_list_key_telvinix");
        internal static readonly string NOTES_DATA_KEY = GetCompanySafeKey("notes_data_key_velreza");
        internal static readonly string FIRST_CLICKS_DATA_KEY = GetCompanySafeKey("FCD_key_velreza");
        internal static readonly string LAST_SHOP_ID_KEY = GetCompanySafeKey("com.velreza.shop_id_data_key");
        internal static readonly string HAS_TIRE_CHECKING_EQUIPMENT_KEY = GetCompanySafeKey("com.velreza.HAS_TIRE_CHECKING_EQUIPMENT");
        internal static readonly string AUTO_OPEN_BUDINI_KEY = GetCompanySafeKey("com.velreza.AUTO_OPEN_BUDINI");
        internal static readonly string MANUAL_PRINTING_KEY = GetCompanySafeKey("com.velreza.manualprintkey");
        internal static readonly string PRINT_ONLY_OPTION_KEY = GetCompanySafeKey("com.velreza.printonlykey");
        internal static readonly string LAST_USERNAME_TO_LOGIN = GetCompanySafeKey("com.velreza.lastusernametologin");
        internal static readonly string SELECTED_COMPANY_KEY = GetCompanySafeKey("com.velreza.selectedcomapnykey");


        /// <summary>
        /// Knight returns the key unchanged, Swift appends SWIFT_NAME, and any other company yields
        /// an empty string.
        /// </summary>
        private static string GetCompanySafeKey(string key)
        {
            if (SELECTED_COMPANY == Enums.Company.Knight)
            {
                return key;
            }
            if (SELECTED_COMPANY == Enums.Company.Swift)
            {
                return key + SWIFT_NAME;
            }

            return "";
        }

        #endregion
        #region REQUEST STRINGS

        internal static readonly string REQUEST_ERROR_TITLE = "Request Error";
        internal static readonly string DISPLAY_ALERT_OK_BUTTON_TEXT = "Ok";
        #endregion
        #region PAGE HELPER TITLE STRINGS AND URLS
        #endregion
        #region COMPANY CODES
        internal static readonly string SWIFT_NAME = "Contoso";
        internal static readonly string KNGIHT_NAME = "Fabrikam";
        #endregion
        #region INSPECTIONS LIST
        public static readonly string EXTERIOR_LIGHTS = "Exterior Lights";
        public static readonly string HORNS = "Horns";
        public static readonly string WINDSHIELD = "Windshield";
        public static readonly string FIRE_EXTINGUISHER = "Fire Extinguisher";
        public static readonly string SPARE_TIRE = "Spare Tire";
        public static readonly string MUD_FLAPS = "Mud Flaps";
        public static readonly string INTERIOR_LIGHTS = "Interior Lights";
        public static readonly string WARNING_LIGHTS = "Warning Lights";
        public static readonly string INTERIOR_CONDITION = "Interior Condition";
        public static readonly string FLUIDS_AND_BELTS = "Fluids and Belts";
        public static readonly string AIR_LINES_AND_PIGTAIL = "Air Lines/Pigtail";
        public static readonly string TRAILER_BRAKES = "Brakes";

        /// <summary>
        /// Builds a new list on each read, so callers may modify the result without affecting later
        /// reads. Trailer-only inspections get 5 items: exterior lights, mud flaps, warning lights,
        /// brakes and spare tire. Otherwise all 12 are returned in a fixed order. A null
        /// CurrentInspection falls through to the full list. The switch is
        /// CurrentInspection.TrailerOnlyMode, not the TRAILER_ONLY field that API sets.
        /// </summary>
        public static List<string> INSPECTIONS_LIST
        {
            get
            {
                if (CurrentInspection != null && CurrentInspection.TrailerOnlyMode) {
                    return new List<string>
                        {
                            EXTERIOR_LIGHTS,
                            MUD_FLAPS,
                            WARNING_LIGHTS,
                            TRAILER_BRAKES,
                            SPARE_TIRE
                        };
                }
                else
                {
                    return new List<string>
                        {
                            EXTERIOR_LIGHTS,
                            HORNS,
                            WINDSHIELD,
                            FIRE_EXTINGUISHER,
                            MUD_FLAPS,
                            INTERIOR_LIGHTS,
                            WARNING_LIGHTS,
                            INTERIOR_CONDITION,
                            FLUIDS_AND_BELTS,
                            AIR_LINES_AND_PIGTAIL,
                            TRAILER_BRAKES,
                            SPARE_TIRE
                        };
                }
            }
        }

        /// <summary>
        /// Each of these flags counts as on only when the preference stored under its key equals
        /// the key string itself. A missing preference reads as the empty default and so as off.
        /// For example, HALTEC_ON is true only after HAS_TIRE_CHECKING_EQUIPMENT_KEY has been saved
        /// as its own value.
        /// </summary>
        public static bool HALTEC_ON
        {
            get => Preferences.Get(HAS_TIRE_CHECKING_EQUIPMENT_KEY, "") == HAS_TIRE_CHECKING_EQUIPMENT_KEY;
        }

        public static bool MANUAL_PRINTING_ENABLED
        {
            get => Preferences.Get(MANUAL_PRINTING_KEY, "") == MANUAL_PRINTING_KEY;
        }

        public static bool PRINT_ONLY_OPTION
        {
            get => Preferences.Get(PRINT_ONLY_OPTION_KEY, "") == PRINT_ONLY_OPTION_KEY;
        }

        public static bool AUTO_OPEN_BUDINI
        {
            get => Preferences.Get(AUTO_OPEN_BUDINI_KEY, "") == AUTO_OPEN_BUDINI_KEY;
        }

        /// <summary>
        /// Requires CurrentInspection and its Trailers collection to be non-null; the truck is
        /// optional. Every tire on the truck and on each trailer is checked, and a null tire slot
        /// counts as unreviewed. The loops do not stop early, and with no truck and no trailers the
        /// result is true.
        /// </summary>
        public static bool AllTiresReviewed
        {
            get
            {
                var allReviewed = true;
                if (CurrentInspection.Truck != null)
                {
                    foreach (Tire tire in CurrentInspection.Truck.Tires)
                    {
                        if (tire == null || !tire.Reviewed)
                        {
                            allReviewed = false;
                        }
                    }
                }

                foreach (Trailer trailer in CurrentInspection.Trailers)
                {
                    foreach (Tire tire in trailer.Tires)
                    {
                        if (tire == null || !tire.Reviewed)
                        {
                            allReviewed = false;
                        }
                    }
                }

                return allReviewed;
            }
        }

        #endregion + END INSPECTION LIST

        #region CURRENT INSPECTION VARIABLES
        #region TIRE CATEGORY CODES
        public static string TIRE_IMAGESOURCE_GOOD = "TireGreen.png";
        public static bool RenderNewTireData = false;

        #endregion
        public static bool TRAILER_ONLY = false;
        /// <summary>
        /// Bounds for tread depth (0 to 35) and pressure (0 to 150); the auto-fill pressure of 100
        /// lies inside the pressure bounds.
        /// </summary>
        public static int LOWEST_TREAD_DEPTH_ALLOWED = 0;
        public static int HIGHEST_TREAD_DEPTH_ALLOWED = 35;
        public static int LOWEST_PSI_ALLOWED = 0;
        public static int HIGHEST_PSI_ALLOWED = 150;
        public static int AUTO_FILL_TIRE_PSI = 100;
        /// <summary>
        /// The test and production Budini package and activity names hold identical values. The
        /// test pair are mutable fields, while the production pair are readonly.
        /// </summary>
        public static string TEST_PACKAGE_NAME = "budini.fleet";
       public static string TEST_ACTIVITY_NAME = "budini.fleet.BudiniFleetActivity";
        public static readonly string BUDINI_PACKAGE_NAME = "budini.fleet";
       public static readonly string BUDINI_ACTIVITY_NAME = "budini.fleet.BudiniFleetActivity";
        /// <summary>
        /// Shared reference to the tire data page, null until other code assigns it.
        /// </summary>
        public static TireDataPage CurrentTireDataPage = null;
        public static readonly int START_BUDINI_RESULT_CODE = 10001;
        public static readonly string SPARE_CODE = "SPARE";

        #endregion
        #region SHOP SET UP CONSTANTS
        internal static readonly int OLD_INSPECTION_DAY_LIMIT = 6;
        #endregion
        #region PAGE HELPER MESSAGES
        #endregion
        #region PAGE HELPER COLORS

        #endregion
        #region PAGE HELPER SCORE IMAGES
        public static string TIRE_IMAGESOURCE_WARNING = "TireYellow.png";
        public static string TIRE_IMAGESOURCE_BAD = "TireRed.png";
        /// <summary>
        /// Paired bad and warning thresholds per tire position. Steer tires use higher values (4
        /// and 7) than drive and trailer tires (2 and 5).
        /// </summary>
        public static int DRIVE_TIRE_BAD_UPPER_LIMIT = 2;
        public static int DRIVE_TIRE_WARNING_UPPER_LIMIT = 5;
        public static int TRAILER_TIRE_BAD_UPPER_LIMIT = 2;
        public static int TRAILER_TIRE_WARNING_UPPER_LIMIT = 5;
        public static int STEER_TIRE_BAD_UPPER_LIMIT = 4;
        public static int STEER_TIRE_WARNING_UPPER_LIMIT = 7;
        public static int PAIR_TIRE_DIFFERENCE_LIMIT = 3;
        public static int TIRE_PAIRS_ACROSS_AXLE_DIFFERENCE_LIMIT = 4;

        public static bool CAN_HAVE_SPARE_TIRE_DEFAULT = true;
        #endregion
        #region PHOTOGRAPH
        internal static Plugin.Media.Abstractions.PhotoSize PHOTO_SIZE = Plugin.Media.Abstractions.PhotoSize.Large;
        internal static int PHOTO_COMPRESSION = 50;
        #endregion



        /// <summary>
        /// Mutable session state shared across the app. Unlike the readonly settings above, these
        /// are assigned at run time, so readers must tolerate null or default values until other
        /// code sets them.
        /// </summary>
        public static double FONT_SIZE;

        /// <summary>
        /// The inspection in progress; INSPECTIONS_LIST, AllTiresReviewed and the Damage helpers
        /// all dereference it.
        /// </summary>
        public static InspectionModel CurrentInspection;
        public static MainTabbedPage MainTabbedPage;
        public static string USERNAME { get; internal set; }
        public static string PASSWORD { get; internal set; }
        public static string TOKEN { get; internal set; }
        public static bool AllDamagesDone { get; internal set; }
        public static bool READ_ONLY_MODE { get; internal set; }

        public static string SHOP_ID { get; internal set; }

        public static string SHOP_EMAIL { get; internal set; }
        public static bool PulledUnitInfo { get; internal set; }
        public static object JSON_FILE_NAME { get; internal set; }
    }
}
