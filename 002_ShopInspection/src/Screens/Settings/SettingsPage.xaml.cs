/*
 * Backs a settings page with a view model of three on/off options, each written to device
 * preferences when set. The page seeds the view model from Constants; those assignments run the
 * setters, so preferences are written before the XAML is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using ShopInspection.Globals;

namespace ShopInspection.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        SettingsViewModel viewModel;

        public SettingsPage()
        {
            viewModel = new SettingsViewModel();
            // Goes through the setter, so this starting value is also written to preferences;
            // BindingContext is set before InitializeComponent.
            viewModel.ManualPrintEnabled = Constants.MANUAL_PRINTING_ENABLED;
            viewModel.PrintOnlyOption = Constants.PRINT_ONLY_OPTION;
            viewModel.HasHaltec = Constants.HALTEC_ON;
            BindingContext = viewModel;
            InitializeComponent();

        }
    }

    public class SettingsViewModel : ViewModelBase
    {
        bool manualPrintEnabled;
        public bool ManualPrintEnabled
        {
            get => manualPrintEnabled;
            set
            {
                manualPrintEnabled = HandleSet(value, Constants.MANUAL_PRINTING_KEY);
                OnPropertyChanged("ManualPrintEnabled");
            }
        }

        bool printOnlyOption;
        public bool PrintOnlyOption
        {
            get => printOnlyOption;
            set 
            { 
                printOnlyOption = HandleSet(value, Constants.PRINT_ONLY_OPTION_KEY);
                OnPropertyChanged("PrintOnlyOption");
            }
        }

        bool hasHaltec; 
        public bool HasHaltec
        {
            get => hasHaltec;
            set 
            { 
                hasHaltec = HandleSet(value, Constants.HAS_TIRE_CHECKING_EQUIPMENT_KEY);
                OnPropertyChanged("HasHaltec");
            }
        }

        /// <summary>
        /// Stores the key string itself when val is true and an empty string when false, then
        /// returns val for the backing field; for example, true with key k stores k under k.
        /// </summary>
        private bool HandleSet(bool val, string key)
        {
            if (val)
            {
                Preferences.Set(key, key);
            }
            else
            {
                Preferences.Set(key, "");
            }
            return val;
        }
    }
}
