/*
 * Shows a popup for entering data one tire at a time, stepping through the ordered list of tires
 * passed in. Each step makes a new view model from the current tire, sets it as the binding
 * context, and then focuses the tread editor for the spare-code tire or the tire editor for any
 * other tire. Before it goes next, goes back or closes, it compares the typed tread depth with the
 * tire's initial depth. If the typed depth is higher, an alert offers "Go Back" or "Override", and
 * choosing override carries on with the action that was held up. When the popup closes, the tapped
 * image is reset or the owning page redraws its tire images.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using ShopInspection.Globals;
using ShopInspection.Globals.Functions;
using ShopInspection.Models.Units;
using ShopInspection.TireData;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static ShopInspection.Globals.Constants;

namespace ShopInspection.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TireDataPopupPage : PopupPage
    {
        /// <summary>
        /// The tire being edited. Next and previous replace it, while image keeps pointing at the
        /// image that opened the popup.
        /// </summary>
        Tire tire;
        TireImage image;
        TireDataPopupPageViewModel viewModel;

        TireDataPage page;
        /// <summary>
        /// Navigation follows the order of this list, and positions are found with IndexOf.
        /// </summary>
        List<Tire> allTires;
        public TireDataPopupPage(TireImage image, Tire tire, TireDataPage page, List<Tire> allTires)
        {
            this.tire = tire;
            this.image = image;
            this.page = page;
            this.allTires = allTires;
            this.viewModel = new TireDataPopupPageViewModel(tire);

            BindingContext = viewModel;
            InitializeComponent();

            // An empty list gives index -1 here, so the indexer throws. When the opening tire is
            // the last one, the button reads Finish from the start.
            if (allTires[allTires.Count-1] == tire) {
                NextButton.Text = "Finish";
            }
        }

        #region -- Overrided methods --
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Moves focus on to the tread editor and puts the cursor after its text.
        /// </summary>
        private void Handle_Completed(object sender, EventArgs e)
        {
            TreadEditor.Focus();
            TreadEditor.SetCursorLastPostion();
        }


        private void TreadEditor_Completed(object sender, EventArgs e)
        {
            if (CheckIntialTreadDepth()) {
                NextAction();
            } else {
                ShowTreadWarning(1);
            }
        }

        /// <summary>
        /// callbackNum chooses the held-up action: 0 closes the popup, 1 goes next and 2 goes back.
        /// DisplayAlert returns true for "Go Back", so only "Override" runs an action. Any other
        /// number does nothing.
        /// </summary>
        private async void ShowTreadWarning(int callbackNum) {
            var res = await DisplayAlert("Warning", "Tread depth is higher than initial value. Please double check your reading. You can select override if you are certain.", "Go Back", "Override");
            if (!res) {
                if (callbackNum == 0) {
                    PopupNavigation.RemovePageAsync(this, true);
                } else if (callbackNum == 1) {
                    NextAction();
                } else if (callbackNum == 2) {
                    PreviousAction();
                }
            }
        }

        private Boolean CheckIntialTreadDepth() {
            // An initial depth of 0 or less turns the check off. For example, an initial depth of
            // 8 with "9" entered gives 8 < 9, so the method returns false and the warning is
            // shown.
            if (tire.InitialTreadDepth > 0 && tire.InitialTreadDepth < tire.treadDepth.IntParseSafe()) {
                return false;
            }
            return true;
        }
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
            // The spare tire starts on the tread editor. Every other tire starts on the tire
            // editor, with the cursor at the end of its text.
            if (tire != null && tire.Code == Constants.SPARE_CODE)
            {
                if (TreadEditor != null)
                {
                    TreadEditor.Focus();
                    if (TreadEditor.Text != null)
                    {
                        TreadEditor.CursorPosition = TreadEditor.Text.Length;
                    }
                }
            }
            else if (TireEditor != null)
            {
                TireEditor.Focus();
                if (TireEditor.Text != null)
                {
                    TireEditor.CursorPosition = TireEditor.Text.Length;
                }
            }
        }

        protected override void OnDisappearingAnimationBegin()
        {
            // Compares the image source's string form. The selected rotated image goes back to the
            // plain rotated image, and any other image makes the page rebuild its tire images.
            if (image.Source.ToString() == "File: TireSelectedRotated.png") {
                image.Source = "TireRotated.png";
            } else {
                page.UpdateTireImages();
            }
            base.OnDisappearingAnimationBegin();
        }

        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }

        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }

        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to close this popup page when a back button is pressed
            if (CheckIntialTreadDepth()) { return base.OnBackButtonPressed(); }
            // Returning true keeps the popup open while the alert is up. Choosing override then
            // closes it through callback 0.
            ShowTreadWarning(0);
            return true;
        }

        // Invoked when the background is clicked
        protected override bool OnBackgroundClicked()
        {
            if (CheckIntialTreadDepth()) { return base.OnBackgroundClicked(); }
            ShowTreadWarning(0);
            // Returning false keeps the popup open when the tread check fails.
            return false;
        }
        #endregion

        
        private void NextTireButtonClicked(object sender, EventArgs e)
        {
            if (CheckIntialTreadDepth()) {
                NextAction();
            } else {
                ShowTreadWarning(1);
            }
        }

        private void NextAction() {
            // The button text marks the last tire. Finish closes the popup without moving to
            // another tire.
            if (NextButton.Text == "Finish") {
                // Remove single page
                PopupNavigation.RemovePageAsync(this, true);
                return;
            }
            int index = allTires.IndexOf(tire);
            // A guard against running past the end of the list.
            if (index == allTires.Count - 1) { return; }
            tire = allTires[index+1];

            // With 4 tires, moving from index 1 to 2 shows "Next Tire", and moving from index 2 to
            // 3 (the last index) shows "Finish".
            if (index+1 == allTires.Count - 1) {
                NextButton.Text = "Finish";
            } else {
                NextButton.Text = "Next Tire";
            }
            // A new view model is needed so the bound editors show the new tire's values.
            this.viewModel = new TireDataPopupPageViewModel(tire);
            BindingContext = viewModel;

            if (tire != null && tire.Code == Constants.SPARE_CODE)
            {
                if (TreadEditor != null)
                {
                    TreadEditor.Focus();
                    if (TreadEditor.Text != null)
                    {
                        TreadEditor.CursorPosition = TreadEditor.Text.Length;
                    }
                }
            }
            else if (TireEditor != null)
            {
                TireEditor.Focus();
                if (TireEditor.Text != null)
                {
                    TireEditor.CursorPosition = TireEditor.Text.Length;
                }
            }
        }

        private void PreviousAction() {
            int index = allTires.IndexOf(tire);
            // On the first tire, going back does nothing.
            if (index == 0) { return; }
            tire = allTires[index-1];
            // After a step back there is always a later tire, so the button never needs to read
            // Finish here.
            NextButton.Text = "Next Tire";
            this.viewModel = new TireDataPopupPageViewModel(tire);
            BindingContext = viewModel;

            if (tire != null && tire.Code == Constants.SPARE_CODE)
            {
                if (TreadEditor != null)
                {
                    TreadEditor.Focus();
                    if (TreadEditor.Text != null)
                    {
                        TreadEditor.CursorPosition = TreadEditor.Text.Length;
                    }
                }
            }
            else if (TireEditor != null)
            {
                TireEditor.Focus();
                if (TireEditor.Text != null)
                {
                    TireEditor.CursorPosition = TireEditor.Text.Length;
                }
            }
        }
        private void PreviousTireButtonClicked(object sender, EventArgs e)
        {
            // Runs the same tread check as going next, with callback 2 so that override still goes
            // back.
            if (CheckIntialTreadDepth()) {
                PreviousAction();
            } else {
                ShowTreadWarning(2);
            }
        }
    }
}
