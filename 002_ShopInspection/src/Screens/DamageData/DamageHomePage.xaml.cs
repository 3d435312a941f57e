/*
 * Builds the damage home page for the current inspection by adding one radio button per unique
 * claim number and storing the chosen claim, without its leading '#', in the view model. Tapping a
 * side's animation flips that side's clear flag in the view model and plays the animation forward
 * or backward. Tapping the arrow animation only plays it. In read-only mode, side animations
 * neither flip a flag nor play. Four finish handlers push the matching side's damage page for the
 * selected claim.
 */
using ShopInspection.Globals;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ShopInspection.DamageData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DamageHomePage : BaseContentPage
    {
        NavigationPage navigationPage;
        DamageHomePageViewModel viewModel;


        public DamageHomePage()
        {
            viewModel = new DamageHomePageViewModel();
            BindingContext = viewModel;
            InitializeComponent();

            // When Damages is null, no buttons are added and HasClaims and HasNoClaims keep
            // whatever values the view model starts with.
            if (Constants.CurrentInspection.Damages != null)
            {
                var claimNumbers = Constants.CurrentInspection.Damages.GetUniqueClaimNumbers();
                foreach (var claimNumber in claimNumbers)
                {
                    // Each button's text is the claim number with a '#' in front, for example
                    // "#1234". The selection handler removes that first character again with
                    // Substring(1).
                    var claimRadioButton = new Plugin.InputKit.Shared.Controls.RadioButton() { Text = $"#{claimNumber}" };
                    ClaimsRadioGroup.Children.Add(claimRadioButton);
                }

                viewModel.HasClaims = claimNumbers.Count > 0;
                viewModel.HasNoClaims = !viewModel.HasClaims;

                if (viewModel.HasClaims)
                {
                    // Setting index 0 and calling the handler directly makes the first claim the
                    // SelectedClaimNumber before any tap. The event argument passed here is null,
                    // but the handler never reads it.
                    ClaimsRadioGroup.SelectedIndex = 0;
                    ClaimsRadioGroup_SelectedItemChanged(ClaimsRadioGroup, null);
                }
            }
        }

        protected override void OnAppearing()
        {
            // base.OnAppearing and the summary refresh run only after unit info has been pulled;
            // otherwise the method does nothing.
            if (Constants.PulledUnitInfo)
            {
                base.OnAppearing();
                viewModel.UpdateDamageSummaries();
                if (ClaimsRadioGroup != null && ClaimsRadioGroup.Children.Count > 0)
                    (ClaimsRadioGroup.Children[0] as Plugin.InputKit.Shared.Controls.RadioButton).ApplyIsChecked(true);
            }
        }

        private void Button_Clicked(object sender, System.EventArgs e)
        {
            if (HandleModelAndAnimationDirection(sender))
            {
                PlayAnimation(sender);
            }
        }

        /// <summary>
        /// Returns whether the animation should play: true for the arrow, and true for a side
        /// animation when not in read-only mode. The side comes from the label that is the first
        /// child of the StackLayout three parents up. Its text is checked for Front, Rear, Driver
        /// and Passenger in that order.
        /// </summary>
        private bool HandleModelAndAnimationDirection(object sender)
        {
            var animationView = sender as Lottie.Forms.AnimationView;
            var handleViewModel = animationView.Animation != "Arrow.json";
            if (handleViewModel)
            {
                if (!Constants.READ_ONLY_MODE)
                {
                    var title = ((animationView.Parent.Parent.Parent as StackLayout).Children[0] as Label);
                    if (title.Text.Contains("Front"))
                    {
                        // A speed of -1 plays backward when the side was already clear, and 1
                        // plays forward when it was not. The flag then flips: if FrontClear is
                        // true, the speed becomes -1 and FrontClear becomes false.
                        animationView.Speed = viewModel.FrontClear ? -1 : 1;
                        viewModel.FrontClear = !viewModel.FrontClear;
                    }
                    else if (title.Text.Contains("Rear"))
                    {
                        animationView.Speed = viewModel.BackClear ? -1 : 1;
                        viewModel.BackClear = !viewModel.BackClear;
                    }
                    else if (title.Text.Contains("Driver"))
                    {
                        animationView.Speed = viewModel.DriverClear ? -1 : 1;
                        viewModel.DriverClear = !viewModel.DriverClear;
                    }
                    else if (title.Text.Contains("Passenger"))
                    {
                        animationView.Speed = viewModel.PassengerClear ? -1 : 1;
                        viewModel.PassengerClear = !viewModel.PassengerClear;
                    }
                }
            }

            return !handleViewModel || !Constants.READ_ONLY_MODE;
        }

        private void Front_Details_Finished(object sender, System.EventArgs e)
        {
            ChangePage(new DamagePageFront(viewModel.SelectedClaimNumber));
        }

        private void Back_Details_Finished(object sender, System.EventArgs e)
        {
            ChangePage(new DamagePageBack(viewModel.SelectedClaimNumber));
        }

        private void Driver_Details_Finished(object sender, System.EventArgs e)
        {
            ChangePage(new DamagePageLeft(viewModel.SelectedClaimNumber));
        }

        private void Passenger_Details_Finished(object sender, System.EventArgs e)
        {
            ChangePage(new DamagePageRight(viewModel.SelectedClaimNumber));
        }

        private static void PlayAnimation(object sender)
        {
            (sender as Lottie.Forms.AnimationView).Play();
        }

        private void ChangePage(Page page)
        {
            // PushAsync is not awaited, so the handler returns before navigation completes.
            Navigation.PushAsync(page);
        }

        private void ClaimsRadioGroup_SelectedItemChanged(object sender, System.EventArgs e)
        {
            var radioButtonGroup = sender as Plugin.InputKit.Shared.Controls.RadioButtonGroupView;
            // Finds the checked button through SelectedIndex. A button text of "#42" gives a
            // SelectedClaimNumber of "42".
            var radioBtn = radioButtonGroup.Children[radioButtonGroup.SelectedIndex] as Plugin.InputKit.Shared.Controls.RadioButton;
            viewModel.SelectedClaimNumber = radioBtn.Text.Substring(1);
        }
    }
}
