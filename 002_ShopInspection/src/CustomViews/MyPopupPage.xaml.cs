/*
 * Runs a popup for editing the damage recorded on one quadrant of one truck side under a claim
 * number, holding its comments and photos in a view model bound to the page. The constructor loads
 * any existing record from the shared Damage store. Save adds a record only when none exists and
 * draws a marker image into the grid that holds the tapped cell, while Delete removes that marker
 * and either flags or drops the record. A selection mode is shared by the back button, background
 * tap, Cancel and the camera button, which deletes the selected photos while the mode is on.
 */
namespace ShopInspection.CustomViews
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using TordeRa;
    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using Rg.Plugins.Popup.Services;
    using ShopInspection.Enums;
    using ShopInspection.Globals;
    using ShopInspection.Globals.Functions;
    using ShopInspection.Models.DamageModels;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Rg.Plugins.Popup.Pages;

    public partial class MyPopupPage : PopupPage
    {
        private MyPopupViewModel viewModel;
        private DamageImage image;
        private TruckSide side;

        private int row;
        private int col;
        private int quad;
        private string claimNumber;

        /// <summary>
        /// Grid cell that was tapped; Save and Delete treat its Parent as a Grid and add or remove
        /// the marker there.
        /// </summary>
        private GridStackLayout layout;

        public MyPopupPage(TruckSide side, GridStackLayout layout, int quad, string claimNumber)
        {
            this.claimNumber = claimNumber;
            this.side = side;
            this.layout = layout;
            // Row and column are copied from the cell once here, and Save uses these copies for a
            // new record.
            this.row = layout.Row;
            this.col = layout.Col;
            this.quad = quad;

            // The view model is built and bound before InitializeComponent so the XAML bindings
            // find it when the page loads.
            this.viewModel = new MyPopupViewModel(this, quad);
            this.BindingContext = this.viewModel;
            InitializeComponent();

            // For a quadrant and side that already has a record, its comments and images replace
            // the empty view model state.
            if (!Damage.NewDamage(quad, side))
            {
                DamageItem tempItem = Damage.GetDamage(quad, side);
                this.viewModel.Description = tempItem.Comments;
                this.viewModel.Images = tempItem.Images;
                this.viewModel.ResetImagesSources();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }

        protected override void OnDisappearingAnimationBegin()
        {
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
            // In selection mode the back button only leaves that mode, and returning true keeps
            // the popup open.
            if (this.viewModel.InSelectionMode)
            {
                this.ExitSelectMode();
                return true;
            }
            // Return true if you don't want to close this popup page when a back button is pressed
            return base.OnBackButtonPressed();
        }

        // Invoked when background is clicked
        protected override bool OnBackgroundClicked()
        {
            if (this.viewModel.InSelectionMode)
            {
                // A background tap in selection mode likewise only leaves the mode.
                this.ExitSelectMode();
                return false;
            }
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// Restores the normal state: clears Selected on every image, clears READ_ONLY and puts
        /// back the "Take Photo" label that the camera button shows when it is not deleting photos.
        /// </summary>
        internal void ExitSelectMode()
        {
            Utils.CorrectNavBarColor(this);
            viewModel.InSelectionMode = false;
            foreach (DamageImage tempImage in viewModel.Images)
            {
                tempImage.Selected = false;
            }
            viewModel.READ_ONLY = false;
            PhotoButton.Text = "Take Photo";
        }

        private void Delete_Clicked(object sender, EventArgs e)
        {
            // The marker is found by comparing each Image child's Source text with a newly built
            // marker for the same side and quadrant, such as "F3.png" for Front and 3; if several
            // match, the last one is removed.
            Grid parentGrid = this.layout.Parent as Grid;
            DamageItem tempItem = Damage.GetDamage(quad, side);
            if (tempItem != null)
            {
                Image tempImage = null;

                foreach (View child in parentGrid.Children)
                {
                    if (child is Image)
                    {
                        var childImage = child as Image;
                        if (childImage.Source.ToString() == this.GetDamageImage(side, quad).Source.ToString())
                        {
                            tempImage = childImage;
                        }
                    }
                }
                if (tempImage != null)
                {
                    parentGrid.Children.Remove(tempImage);
                }
                // A record flagged as ExistingDamage is kept and marked DamageCleared, while any
                // other record is removed from the side's list for this claim.
                if (tempItem.ExistingDamage)
                {
                    tempItem.DamageCleared = true;
                }
                else
                {
                    Damage.GetDamageListBySideByClaimNumber(side, claimNumber).Remove(tempItem);
                }
            }
            // Closes the popup through Cancel_Clicked, which in selection mode only leaves the
            // mode and keeps the popup open.
            this.Cancel_Clicked(sender, e);
        }

        [Obsolete]
        private void Save_Clicked(object sender, EventArgs e)
        {
            // Only a quadrant with no record gets a new DamageItem here.
            if (Damage.NewDamage(quad, side))
            {
                DamageItem item = new DamageItem
                {
                    Comments = this.viewModel.Description,

                    Row = this.row,
                    Col = this.col,
                    Quadrant = this.quad,
                    Images = this.viewModel.Images,
                    ClaimNumber = claimNumber
                };
                Damage.GetDamageListBySideByClaimNumber(side, claimNumber).Add(item);

                // add damage image here
                if (quad > 0)
                {
                    // A marker is drawn only for quadrants above zero and only when the tapped
                    // cell has no children.
                    if (this.layout.Children.Count == 0)
                    {
                        Grid parentGrid = this.layout.Parent as Grid;

                        Image damageImage = this.GetDamageImage(side, quad);
                        Grid.SetRow(damageImage, 0);
                        Grid.SetColumn(damageImage, 0);
                        // The marker starts at row 0, column 0 and spans 32 rows and 18 columns of
                        // the parent grid.
                        Grid.SetRowSpan(damageImage, 32);
                        Grid.SetColumnSpan(damageImage, 18);

                        // Inserting at index 1 places the marker directly after the grid's first
                        // child in drawing order.
                        parentGrid.Children.Insert(1, damageImage);
                    }
                }
            }
            this.Cancel_Clicked(sender, e);
        }


        /// <summary>
        /// Builds the marker image name from a side letter and the quadrant, such as Rear and 2
        /// giving "R2.png"; a side not listed leaves the letter empty, giving "2.png".
        /// </summary>
        private Image GetDamageImage(TruckSide side, int quad)
        {
            string sideStr = "";
            switch (side)
            {
                case TruckSide.Front:
                    sideStr = "F";
                    break;
                case TruckSide.Rear:
                    sideStr = "R";
                    break;
                case TruckSide.Passenger:
                    sideStr = "P";
                    break;
                case TruckSide.Driver:
                    sideStr = "D";
                    break;
            }

            Image tempImage = new Image
            {
                Source = sideStr + quad.ToString() + ".png"
            };
            return tempImage;
        }

        [Obsolete]
        private void Cancel_Clicked(object sender, EventArgs e)
        {
            if (viewModel.InSelectionMode)
            {
                ExitSelectMode();
            }
            else
            {
                // Outside selection mode Cancel closes this popup with animation.
                PopupNavigation.RemovePageAsync(this, true);
            }
        }

        private async void CameraButton_Clicked(object sender, EventArgs e)
        {
            // In selection mode this button deletes every selected photo instead of taking a new
            // one.
            if (viewModel.InSelectionMode)
            {
                //remove all selected images
                for (int i = viewModel.Images.Count - 1; i >= 0; i--)
                {
                    if (viewModel.Images[i].Selected)
                    {
                        viewModel.Images.RemoveAt(i);
                    }
                }

                ExitSelectMode();
            }
            else
            {
                // The media plugin is initialized before its camera capability flags are read.
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable ||
                    !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera", "No camera available.", Constants.DISPLAY_ALERT_OK_BUTTON_TEXT);
                    return;
                }
                // The file name is the UTC time down to milliseconds, which keeps photos taken in
                // quick succession from sharing a name.
                var filename = DateTime.UtcNow.ToString("yyyyMMdd_HHmmss_fff") + ".jpg";
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "ShopInspection",
                    Name = filename,
                    PhotoSize = Constants.PHOTO_SIZE,
                    CompressionQuality = Constants.PHOTO_COMPRESSION
                });

                // A cancelled capture gives a null file, and nothing is added.
                if (file == null)
                    return;

                string b64 = "";
                using System.IO.MemoryStream memStream = new System.IO.MemoryStream();
                using (var photoStream = file.GetStream())
                    photoStream.CopyTo(memStream);
                byte[] bytes = memStream.ToArray();
                b64 = Convert.ToBase64String(bytes);

                if (file != null)
                {
                    // The image source reopens the saved file each time it needs the data instead
                    // of holding one stream.
                    var temp = ImageSource.FromStream(() =>
                    {
                        return file.GetStream();
                    });
                    // The index passed is the list count before the add, so it matches the
                    // position the photo takes in the list.
                    this.image = new DamageImage(temp, file.Path, b64, this.viewModel.Images.Count);
                    this.viewModel.Images.Add(this.image);
                    this.viewModel.PhotoListHeight = 0;
                }
            }
        }
        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A null argument means the tap was cleared and is ignored.
            if (e == null)
            {
                return; // has been set to null, do not 'process' tapped event
            }
            var listView = sender as ListView;
            var temp = listView.SelectedItem as DamageImage;
            // The item is read before the selection is cleared, and clearing it lets the same row
            // be tapped again.
            listView.SelectedItem = null; // de-select the row

            if (this.viewModel.InSelectionMode)
            {
                // Taps toggle a photo's Selected flag only in selection mode and do nothing
                // otherwise.
                temp.Selected = !temp.Selected;
            }
        }
    }
}
