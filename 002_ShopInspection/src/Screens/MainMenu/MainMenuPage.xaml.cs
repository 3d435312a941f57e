/*
 * Drives the inspection list screen in two modes. The parameterless constructor gives a normal
 * list that reloads saved inspections each time it appears and opens an inspection when tapped.
 * The second constructor gives a selection mode, where taps toggle each model's Selected flag and
 * a toolbar button runs the view model's delete command. Both ways of opening an inspection write
 * shared state in Constants (CurrentInspection, READ_ONLY_MODE, MainTabbedPage) before pushing a
 * new MainTabbedPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ShopInspection.Models.InspectionModels;
using System.Collections.ObjectModel;
using TordeRa;
using System.Threading.Tasks;
using ShopInspection.Globals;

namespace ShopInspection.MainMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : BaseContentPage
    {
        private MainMenuViewModel viewModel;
        /// <summary>
        /// Set true only by the selection-mode constructor; OnAppearing then skips reloading and
        /// clearing selection, so the preselected row survives.
        /// </summary>
        private bool IsSelectModePage;

        public MainMenuPage()
        {
            this.IsSelectModePage = false;
            this.viewModel = new MainMenuViewModel(this);
            this.BindingContext = this.viewModel;
            this.InitializeComponent();
        }

        public MainMenuPage(int position, ObservableCollection<InspectionModel> models)
        {
            this.viewModel = new MainMenuViewModel(this, position, models);
            this.BindingContext = this.viewModel;
            this.InitializeComponent();
            // Runs after the view model holds the passed models, since it indexes
            // Inspections[position]; a position outside that collection throws.
            this.SetupSelectionModeConstructor(position);
        }

        private void SetupSelectionModeConstructor(int position)
        {
            this.viewModel.InSelectionMode = true;
            this.viewModel.Inspections[position].Selected = true;
            this.IsSelectModePage = true;

            this.ToolbarItems.Add(new ToolbarItem()
            {
                Command = this.viewModel.DeleteListClicked,
                IsDestructive = true,
                Icon = "smallDelete.png"
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!this.IsSelectModePage)
            {
                // Replaces the collection with freshly loaded saved data, so changes made on the
                // inspection pages show when returning; ExitSelectMode then clears Selected on
                // these new models.
                this.viewModel.Inspections = Functions.Inspections.GetSavedCurrentInspectionData();
                this.viewModel.InSelectionMode = false;
                this.ExitSelectMode();
            }

            // Hacky way to tell if we're back from being on the inspection pages, the only reason for hacky checking if the
            // page is selection mode is because weird delay animations
            if (this.StartButton.Scale > 0.02 && this.IsSelectModePage)
            {
                // Only runs while the start button's scale is above 0.02, meaning it has not
                // already been scaled down.
                this.ExtraSelectionModeChanges();
            }
        }

        private void ExitSelectMode()
        {
            Utils.CorrectNavBarColor(this);

            this.viewModel.InSelectionMode = false;
            foreach (InspectionModel model in this.viewModel.Inspections)
            {
                model.Selected = false;
            }

        }

        private void ExtraSelectionModeChanges()
        {
            Animations.HideButtonWithScale(this.StartButton);
        }

        private void Start_Clicked(object sender, System.EventArgs e)
        {
            // A new inspection replaces the global current one, tagged with the configured user
            // and shop, and read-only mode is cleared so it can be edited.
            Constants.CurrentInspection = new InspectionModel();
            Constants.CurrentInspection.Username = Constants.USERNAME;
            Constants.CurrentInspection.ShopId = Constants.SHOP_ID;
            Constants.READ_ONLY_MODE = false;

            MainTabbedPage mainTabbedPage = new MainTabbedPage(true);
            Constants.MainTabbedPage = mainTabbedPage;
            NavigationPage.SetHasNavigationBar(mainTabbedPage, true);
            Navigation.PushAsync(mainTabbedPage);
        }

        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return;
            InspectionModel model = ((ListView)sender).SelectedItem as InspectionModel;
            ((ListView)sender).SelectedItem = null; // de-select the row

            // A tap here only flips the Selected flag; the row was deselected above so the same
            // row can be tapped again.
            if (this.viewModel.InSelectionMode)
            {
                model.Selected = !model.Selected;
            }
            else
            {
                Functions.UI.ShowLoadingAsync("Loading inspection...");

                MainTabbedPage page = null;
                // The page is built off the UI thread while the loading indicator shows; global
                // state is set before MainTabbedPage is constructed.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // A submission date whose Kind is Local or Utc marks the inspection as
                    // submitted and opens it read-only; Unspecified, as a default DateTime has,
                    // keeps it editable.
                    Constants.READ_ONLY_MODE = model.InspectionSubmissionDateTime.Kind != System.DateTimeKind.Unspecified;
                    Constants.CurrentInspection = model;
                    page = new MainTabbedPage(false);
                    Constants.MainTabbedPage = page;
                });

                NavigationPage.SetHasNavigationBar(page, true);
                await Navigation.PushAsync(page, true);

                // Hidden only after the push has completed.
                Functions.UI.HideLoadingAsync();
            }
        }
    }
}
