/*
 * Code-behind for the login screen. The page builds a view model, binds it, and hands it the shop
 * picker. On appearing, it animates the controls in and fills the shop options from a JSON list
 * cached in Preferences. Unless the page was opened after signing out, it then refreshes that list
 * from the API and caches it again. SignIn checks the entered credentials against the API and, on
 * a response, stores the username, shop id and shop email in Constants. FadeInAni and ResetAni
 * show and remove a loading popup around the login.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ShopInspection.CustomViews;
using ShopInspection.Globals;
using ShopInspection.Globals.Functions;
using ShopInspection.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TordeRa;
using Rg.Plugins.Popup.Services;

namespace ShopInspection.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        LoginViewModel viewModel;
        LoadingAnimationPopupPage pop;
        /// <summary>
        /// When true, OnAppearing skips the network fetch and offers only the cached shops.
        /// </summary>
        bool FromSignOut;
        /// <summary>
        /// The shop list from the most recent deserialization; SignIn looks up the picked name here
        /// to get the shop's Id and Email.
        /// </summary>
        List<Shop> Shops = new List<Shop>();

        public LoginPage()
        {
            LoginPageConstructor();
        }

        public LoginPage(bool fromSignOut)
        {
            this.FromSignOut = fromSignOut;
            LoginPageConstructor();
        }

        /// <summary>
        /// Shared by both constructors. InitializeComponent must run before ShopPicker and the
        /// other named controls are used. The 0.01 scales let OnAppearing grow the controls from
        /// almost nothing.
        /// </summary>
        void LoginPageConstructor()
        {
            viewModel = new LoginViewModel(this);
            BindingContext = viewModel;
            InitializeComponent();
            viewModel.shopPicker = ShopPicker;
            BackgroundLayout.Scale = 0.01;
            UsernameEntry.Scale = 0.01;
            PasswordEntry.Scale = 0.01;
            LoginButton.Scale = 0.01;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            uint duration = 200;
            // The first phase overshoots to 1.1 or 1.05, taking 200 ms for the layout and 250 ms
            // for the entries and button. The second phase settles every control back to scale 1.
            await Task.WhenAll(this.FadeTo(1, duration, Xamarin.Forms.Easing.Linear), BackgroundLayout.ScaleTo(1.1, duration, Xamarin.Forms.Easing.CubicIn), UsernameEntry.ScaleTo(1.05, duration+50, Xamarin.Forms.Easing.CubicIn), PasswordEntry.ScaleTo(1.05, duration + 50, Xamarin.Forms.Easing.CubicIn), LoginButton.ScaleTo(1.05, duration + 50, Xamarin.Forms.Easing.CubicIn));
            await Task.WhenAll(BackgroundLayout.ScaleTo(1.00, duration, Xamarin.Forms.Easing.CubicOut), UsernameEntry.ScaleTo(1, duration, Xamarin.Forms.Easing.CubicOut), PasswordEntry.ScaleTo(1, duration, Xamarin.Forms.Easing.CubicOut), LoginButton.ScaleTo(1, duration, Xamarin.Forms.Easing.CubicOut));

            string storedShopListData = Preferences.Get(Constants.SHOP_LIST_DATA_KEY, "");
            string lastShopId = Preferences.Get(Constants.LAST_SHOP_ID_KEY, "");
            string lastShopName = "";
            if (!string.IsNullOrEmpty(storedShopListData))
            {
                Shops = JsonConvert.DeserializeObject<List<Shop>>(storedShopListData);
                if(Shops != null)
                {
                    Shops.ForEach(s => {
                        // The name whose Id equals the last saved shop id becomes the preselected
                        // picker item.
                        if(!string.IsNullOrEmpty(lastShopId) && s.Id == lastShopId)
                        {
                            lastShopName = s.Name;
                        }
                        // Names are appended to the options already in the view model rather than
                        // replacing them.
                        viewModel.ShopOptions.Add(s.Name);
                    });
                }
                if (!string.IsNullOrEmpty(lastShopName))
                {
                    ShopPicker.SelectedItem = lastShopName;
                }
            }

            if (!FromSignOut)
            {
                ObservableCollection<string> tempList = new ObservableCollection<string>();
                string responseContent = await API.GetRequestAsync(API.GET_SHOP_LIST, this);
                if (!string.IsNullOrEmpty(responseContent))
                {
                    // Shops is replaced by the fetched list even when the picker keeps the cached
                    // options, so SignIn matches names against fresh data.
                    Shops = JsonConvert.DeserializeObject<List<Shop>>(responseContent);
                    if (Shops != null && Shops.Count > 0)
                    {
                        Shops.ForEach(s => { tempList.Add(s.Name); });
                    }
                    // The option list is swapped only when nothing is selected, so a shop
                    // preselected from the cache is not cleared.
                    if (ShopPicker == null || ShopPicker.SelectedItem == null || String.IsNullOrEmpty(ShopPicker.SelectedItem.ToString()))
                    {
                        viewModel.ShopOptions = tempList;
                    }
                    Preferences.Set(Constants.SHOP_LIST_DATA_KEY, responseContent);
                }
            }
            
            // If a previous username is stored, focus goes straight to the password field.
            if (Preferences.Get(Constants.LAST_USERNAME_TO_LOGIN, "") == "")
            {
                UsernameEntry.Focus();
            }
            else
            {
                PasswordEntry.Focus();
            }
        }

        void UsernameCompleted(object sender, EventArgs e)
        {
            PasswordEntry.Focus();
        }

        internal async void FadeInAni()
        {
            pop = new LoadingAnimationPopupPage("Logging in...");
            await PopupNavigation.PushAsync(pop, true);
        }

        private void UsernameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            (sender as Entry).Text = e.NewTextValue.ToUpperInvariant();
        }

        void Handle_SizeChanged(object sender, System.EventArgs e)
        {
           
            if(this.Height > 0)
            {
                // The font size scales with the screen's long side in portrait and its width
                // otherwise. For example, a height of 800 with a divider of 40 would give a size
                // of 20.
                double heightOrWidth = Utils.IsPortrait(this) ? Height : Width;
                double baseFontDivider = Device.Idiom == TargetIdiom.Phone ? Constants.PHONE_FONT_SIZE_DIVIDER : Constants.TABLET_FONT_SIZE_DIVIDER;
                Constants.FONT_SIZE = heightOrWidth / baseFontDivider;
                viewModel.FontSize = 0; // Do this to force the Binding to trigger.
            }  
            else
            {
                // Before layout the height is 0, so the divider itself is used as the font size.
                Constants.FONT_SIZE = Device.Idiom == TargetIdiom.Phone ? Constants.PHONE_FONT_SIZE_DIVIDER : Constants.TABLET_FONT_SIZE_DIVIDER;
                viewModel.FontSize = 0; // Do this to force the Binding to trigger.
            } 
        }

        internal async void ResetAni()
        {
            // PopAsync removes whatever popup is on top of the stack. The catch covers the stack
            // emptying between this check and the pop.
            if (pop != null && PopupNavigation.Instance != null && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                try
                {
                    await PopupNavigation.Instance.PopAsync(true);
                }
                catch (IndexOutOfRangeException)
                {
                    // Do nothing.
                }
            }
        }

        public async Task<LoginResponse> SignIn()
        {
            // Starts as invalid, so an empty API response returns a failure without showing an
            // alert.
            LoginResponse response = new LoginResponse() { loginValid = false };
            string responseContent = await API.GetRequestAsync(API.GET_LOGIN_INFO(viewModel.Username, viewModel.Password), this);

            if (!string.IsNullOrEmpty(responseContent))
            {
                response = JsonConvert.DeserializeObject<LoginResponse>(responseContent);

                // Execution continues after this alert, so the username and shop below are
                // recorded even when the login is not valid.
                if (!response.loginValid)
                {
                    await DisplayAlert("Login Failed", response.error, Constants.DISPLAY_ALERT_OK_BUTTON_TEXT);
                }

                Constants.USERNAME = viewModel.Username;
                string shopName = "";

                if(ShopPicker != null && ShopPicker.SelectedItem != null)
                {
                    shopName = ShopPicker.SelectedItem.ToString();
                    Shop shop = new Shop();
                    // If several shops share a name, the last one wins. If none matches, shop
                    // stays a new Shop, and its default Id and Email are stored.
                    Shops.ForEach(s => {
                        if(shopName == s.Name)
                        {
                            shop = s;
                        }
                    });
                    Constants.SHOP_ID = shop.Id;
                    Constants.SHOP_EMAIL = shop.Email;
                    Preferences.Set(Constants.LAST_SHOP_ID_KEY, shop.Id);
                }
                else
                {
                    // Without a selected shop, the login is forced to fail with its own message.
                    response.loginValid = false;
                    response.error = "Error with shop picker. No shop name found.";
                    await DisplayAlert("Login Failed", response.error, Constants.DISPLAY_ALERT_OK_BUTTON_TEXT);
                }
            }

            return response;
        }

        /// <summary>
        /// Copies the characters one by one into a new SecureString, which the caller must dispose.
        /// A null str throws at ToCharArray.
        /// </summary>
        public SecureString ConvertStringToSecureString(string str)
        {
            var secure = new SecureString();
            var chars = str.ToCharArray();

            foreach (var chr in chars)
            {
                secure.AppendChar(chr);
            }

            return secure;
        }
    }
}
