/*
 * Backs the main menu's list of inspections and its selection mode. A long press switches the view
 * model into selection mode, recolours the navigation bar and opens a new MainMenuPage that
 * receives the tapped position and the same Inspections collection. On that page, the delete
 * command removes each selected inspection and recolours the bar back before popping. Sign-out
 * clears the remembered login and replaces the app's root page. Each constructor wires its own set
 * of commands, so a command left unset stays null.
 */
using TordeRa;
using ShopInspection.Globals;
using ShopInspection.Login;
using ShopInspection.Models.InspectionModels;
using ShopInspection.Settings;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ShopInspection.MainMenu
{
    public class MainMenuViewModel : ViewModelBase
    {
        private MainMenuPage page;
        /// <summary>
        /// Zero-based index of the long-pressed item, handed on to the MainMenuPage opened in
        /// selection mode.
        /// </summary>
        private int position = 0;
        private bool inSelectMode = false;
        private bool notInSelectMode = true;
        private bool loading = false;
        public bool Loading
        {
            get
            {
                return loading;
            }
            set
            {
                loading = value;
                OnPropertyChanged("Loading");
            }
        }
        public bool InSelectionMode
        {
            get
            {
                return inSelectMode;
            }
            set
            {
                // The setter also writes NotInSelectionMode, so the two flags stay inverse only
                // when the change goes through here.
                inSelectMode = value;
                NotInSelectionMode = !value;
                OnPropertyChanged("InSelectionMode");
            }
        }
        public bool NotInSelectionMode
        {
            get
            {
                return notInSelectMode;
            }
            set
            {
                notInSelectMode = value;
                OnPropertyChanged("NotInSelectionMode");
            }
        }

        private ObservableCollection<InspectionModel> _inspections = new ObservableCollection<InspectionModel>();
        public ObservableCollection<InspectionModel> Inspections
        {
            get 
            {
                return _inspections;
            }
            set
            {
                _inspections = value;
                OnPropertyChanged("Inspections");
            }
        }

        public Command LongPressedLabel { get; set; }
        public Command DeleteListClicked { get; set; }
        public Command ClickedCommand { get; set; }
        public Command LongPressedCommand { get; set; }
        public Command SignOutCommand { get; set; }
        public Command SettingsCommand { get; set; }


        public MainMenuViewModel()
        {
            LongPressedLabel = new Command(LongPressHandleAction);
            SignOutCommand = new Command(SignOutHandleAction);
        }

        public MainMenuViewModel(MainMenuPage page)
        {
            this.page = page;

            Loading = false;
            LongPressedLabel = new Command(LongPressHandleAction);
            SignOutCommand = new Command(SignOutHandleAction);
            SettingsCommand = new Command(SettingsHandleAction);
        }

        /// <summary>
        /// Used for the page opened in selection mode; it shares the caller's collection instead of
        /// copying it.
        /// </summary>
        public MainMenuViewModel(MainMenuPage page, int position, ObservableCollection<InspectionModel> models)
        {
            LongPressedLabel = new Command(LongPressHandleAction);
            DeleteListClicked = new Command(LongPressDeleteHandleAction);
            this.page = page;
            this.position = position;
            this.Inspections = models;
        }

        private void SettingsHandleAction(object obj)
        {
            TordeRa.Navigation.ChangePage(page, new SettingsPage());
        }

        private void SignOutHandleAction(object obj)
        {
            // Clearing the preference and the static credentials stops a previous user's login
            // from being reused.
            Preferences.Set(Constants.LAST_USERNAME_TO_LOGIN, "");
            Constants.USERNAME = "";
            Constants.PASSWORD = "";
            // Replacing MainPage rather than pushing onto the stack discards the current
            // navigation stack.
            Application.Current.MainPage = new LoginPage(true);
        }

        private void LongPressDeleteHandleAction(object obj)
        {
            // Nothing is deleted unless InSelectionMode is true on this instance.
            if (InSelectionMode)
            {
                // Walking backwards keeps unvisited indices valid after RemoveAt. With three items
                // where 1 and 2 are selected, removing 2 first leaves index 1 pointing at the same
                // item.
                for (int i = Inspections.Count - 1; i >= 0; i--)
                {
                    if (Inspections[i].Selected)
                    {
                        Functions.Inspections.RemoveInspection(Inspections[i]);
                        Inspections.RemoveAt(i);
                    }
                }

                // The cast throws if the page is not hosted directly in a NavigationPage.
                var parent = (NavigationPage)page.Parent;
                Animation actionBarAnimation = new Animation();
                // Over 500 ms, this tweens the bar from the selection colour back to the normal
                // colour, the reverse of the long-press tween.
                var colorChange = new Animation(v => parent.BarBackgroundColor = Utils.ColorFromTo(Color.FromRgb(96, 88, 101), Color.FromRgb(176, 0, 34), v), 0, 1, Easing.CubicOut);
                actionBarAnimation.Add(0, 1, colorChange);
                actionBarAnimation.Commit(parent, "NavigationColorCHnage", length: 500);
                page.Navigation.PopAsync();
            }
        }

        private void LongPressHandleAction(object obj)
        {
            if (!InSelectionMode)
            {
                InSelectionMode = true;
                // The command parameter must be a boxed int; for example, a parameter of 3 gives
                // position 2.
                position = (int)obj - 1;

                var parent = (NavigationPage)page.Parent;
                Animation actionBarAnimation = new Animation();
                var colorChange = new Animation(v => parent.BarBackgroundColor = Utils.ColorFromTo(Color.FromRgb(176, 0, 34), Color.FromRgb(96, 88, 101), v), 0, 1, Easing.CubicOut);
                actionBarAnimation.Add(0, 1, colorChange);
                actionBarAnimation.Commit(parent, "NavigationColorCHnage", length: 500);

                // The new page gets the same Inspections instance, so deletions made there show up
                // in this list too.
                TordeRa.Navigation.ChangePage(page ,new MainMenuPage(position, Inspections), false);
            }
        }
    }
}
