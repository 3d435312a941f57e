/*
 * Picks the first page at startup and saves the current inspection data when the app goes to
 * sleep. When company selection is enabled, the company-select page is shown until a company is
 * stored in preferences; otherwise login opens directly.
 */
using TordeRa;
using ShopInspection.Globals;
using ShopInspection.Login;
using ShopInspection.Screens.CompanySelect;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ShopInspection
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            if (Constants.COMPANY_SELECT_ENABLED)
            {
                // An empty stored value, which is also the default when the key is absent, means
                // no company has been chosen yet.
                if (Xamarin.Essentials.Preferences.Get(Constants.SELECTED_COMPANY_KEY, "") == "")
                    MainPage = new CompanySelectPage();
                else
                    MainPage = new LoginPage();
            }
            else
            {
                // With selection disabled, the company is fixed in code before login.
                Functions.General.SetCompany(Enums.Company.Knight);
                MainPage = new LoginPage();
            }
        }

        protected override void OnSleep()
        {
            Functions.Inspections.SaveCurrentInspectionData();

            base.OnSleep();
        }
    }
}
