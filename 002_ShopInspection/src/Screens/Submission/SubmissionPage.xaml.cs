/*
 * Submits the current inspection when the page appears. On success it animates a progress bar
 * through status messages, then plays a success animation and replaces the main page with the main
 * menu. On failure it restores the inspection model, shows an alert and pops back. The constructor
 * prepares the inspection model before OnAppearing starts the upload.
 */
using System;
using System.Threading.Tasks;
using Lottie.Forms;
using ShopInspection.Globals;
using ShopInspection.Globals.Functions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ShopInspection.Submission
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmissionPage : BaseContentPage
    {
        public SubmissionPage()
        {
            InitializeComponent();
            // Must run before the upload in AnimateProgressAsync; a failed upload calls
            // ResetInspectionModelAfterFailedSubmission to reverse this preparation.
            Functions.Inspections.PrepInspectionModelForSubmission();
        }

        /// <summary>
        /// Animated fraction of the bar, starting at 0 and advanced by 0.03 on each timer tick.
        /// </summary>
        private double progress;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await AnimateProgressAsync();
        }

        private async Task AnimateProgressAsync()
        {
            var httpResponseMessage = await API.SubmitShopInspectionAsync(Constants.CurrentInspection, this);
            if (httpResponseMessage != null && httpResponseMessage.IsSuccessStatusCode)
            {
                // Returning true from the callback keeps the timer repeating; returning false
                // stops it after the success steps run.
                Device.StartTimer(
                    TimeSpan.FromMilliseconds(Constants.SUBMISSION_ANIMATION_TIMER_INTERVAL_SPEED_MILLISECONDS),
                    () =>
                    {
                        // Animates to the value from before this tick's increment, so the bar
                        // trails progress by one step.
                        ProgressBar.ProgressTo(progress, (uint)Constants.SUBMISSION_ANIMATION_TIMER_INTERVAL_SPEED_MILLISECONDS,
                            Easing.Linear);

                        progress += .03;

                        // Ticks continue while progress is below 1.02, so the timer ends roughly
                        // 34 ticks in.
                        var result = progress - 0.02 < 1;
                        if (progress < .2)
                            Label.Text = "Packaging inspection Info...";
                        else if(progress < .5)
                            Label.Text = "Compressing Images...";
                        else if(progress <= 1)
                            Label.Text = "Delivering Data...";

                        if (result) return result;
                        Label.Text = "Successfully Submitted";
                        TruckAni.AbortAnimation("AbortCode");
                        TruckAni.IsVisible = false;
                        Success.IsVisible = true;
                        // When the success animation finishes, the navigation stack is replaced by
                        // a new one rooted at the main menu.
                        Success.OnFinish += (sender, e) =>
                        {
                            Application.Current.MainPage = new NavigationPage(new MainMenu.MainMenuPage());
                        };
                        Success.Play();
                        return result;
                    });
                return;
            }

            Functions.Inspections.ResetInspectionModelAfterFailedSubmission();

            if (httpResponseMessage != null)
            {
                // Title shows both the numeric and the named status, for example "500
                // InternalServerError".
                await DisplayAlert((int)httpResponseMessage.StatusCode + " " + httpResponseMessage.StatusCode,
                    "Something went wrong with the submission. Send the log file for debugging.", "Go Back");
            }
            else
            {
                await DisplayAlert("Error", "Something went wrong with the submission. Response is null.", "Go Back");
            }

            await Navigation.PopAsync();
        }

        private void Handle_OnClick(object sender, EventArgs e)
        {
            // Tapping replays the success animation only when it is not already playing.
            if (!Success.AnimationIsRunning("Success"))
            {
                Success.Play();
            }
        }
    }
}
