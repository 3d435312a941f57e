/*
 * Backs the login page: it binds the username and password, shows a busy state while signing in,
 * and on success replaces the app's main page with the main menu inside a NavigationPage. The
 * sign-in request and the animations are on the LoginPage passed to the constructor, which the
 * handler calls back into. The field starts filled with the last username that logged in
 * successfully, read from preferences.
 */
using System.Collections.ObjectModel;
using ShopInspection.Globals;
using ShopInspection.Globals.Functions;
using ShopInspection.MainMenu;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ShopInspection.Login
{
    public class LoginViewModel : ViewModelBase
    {
        LoginPage page;
        public Picker shopPicker;

        string _username;
        public string Username
        {
            set
            {
                _username = value;
                OnPropertyChanged("Username");
            }
            get { return _username; }
        }

        string _password;
        public string Password
        {
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
            get { return _password; }
        }

        ObservableCollection<string> _shopOptions = new ObservableCollection<string>();
        public ObservableCollection<string> ShopOptions
        {
            set
            {
                _shopOptions = value;
                OnPropertyChanged("ShopOptions");
            }
            get { return _shopOptions; }
        }

        bool _attemptingLogin;
        public bool AttemptingLogin
        {
            set
            {
                _attemptingLogin = value;
                OnPropertyChanged("AttemptingLogin");
                // NotAttemptingLogin has no setter of its own, so its change is raised here
                // whenever AttemptingLogin changes; without this, bindings to it would not update.
                OnPropertyChanged("NotAttemptingLogin");
            }
            get { return _attemptingLogin; }
        }

        public bool NotAttemptingLogin
        {
            get { return !_attemptingLogin; }
        }

        public ImageSource LogoSource { get; set; }
        public Command ClickCommand { get; set; }
        public Command PasswordReturnCommand { get; set; }

        public LoginViewModel(LoginPage page)
        {
            this.page = page;
            // Prefills the last username saved after a valid login, or an empty string when none
            // was saved.
            Username = Preferences.Get(Constants.LAST_USERNAME_TO_LOGIN, "");
            LogoSource = ImageSource.FromFile(General.GetCompanyName(Constants.SELECTED_COMPANY) + "Logo.png");
            ClickCommand = new Command(LoginHandleAction);
            // Pressing return in the password field runs the same handler as the button.
            PasswordReturnCommand = new Command(LoginHandleAction);
        }

        async void LoginHandleAction()
        {
            // Both commands share this handler, so a second tap or return while a sign-in is
            // running is ignored.
            if (AttemptingLogin)
            {
                return;
            }

            AttemptingLogin = true;
            page.FadeInAni();
            // The animation is reset and the busy flag cleared before the result is checked, so
            // after a failed login the page is ready for another try.
            var response = await page.SignIn();
            page.ResetAni();
            AttemptingLogin = false;

            if (response.loginValid)
            {
                // The username is stored only after a valid login, so a mistyped name never
                // becomes the prefilled one.
                Preferences.Set(Constants.LAST_USERNAME_TO_LOGIN, Username);
                // Replacing MainPage drops the login page from navigation, so going back cannot
                // return to it.
                Application.Current.MainPage = new NavigationPage(new MainMenuPage());
            }
        }
    }
}
