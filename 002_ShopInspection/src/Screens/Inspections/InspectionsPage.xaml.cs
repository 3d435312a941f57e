/*
 * Builds a two-column grid of inspection cards in code, one per entry of
 * Constants.INSPECTIONS_LIST, each holding a label, an image and a pair of Lottie animations for
 * "good" and "review". Every card has the fixed shape Frame > StackLayout > [Label, Image,
 * StackLayout of two AnimationViews], and handlers find an InspectionItem by walking from an
 * animation back to its card's label text. Tapping check or review sets IsGood on that item, plays
 * one animation forward and the other in reverse, and saves through the view model. The page also
 * keeps a list of additional issues with a selection mode in which the add button deletes the
 * selected ones.
 */
using System;
using ShopInspection.Globals;
using ShopInspection.Models.InspectionItems;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using TordeRa;
using ShopInspection.CustomViews;
using Lottie.Forms;

namespace ShopInspection.Inspections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectionsPage : BaseContentPage
    {
        private InspectionsViewModel viewModel;
        
        /// <summary>
        /// Becomes true 700 ms after the first replay of stored states in OnAppearing; until then
        /// ReviewAnimation_OnFinish opens no popup, so replayed review animations don't pop up the
        /// details.
        /// </summary>
        private bool CheckedData;
        
        /// <summary>
        /// TrailerOnlyMode as it was when the cards were last built, compared in OnAppearing to
        /// decide whether to rebuild.
        /// </summary>
        private bool trailerOnlyList;

        public InspectionsPage()
        {
            viewModel = new InspectionsViewModel(this);
            BindingContext = viewModel;

            InitializeComponent();
            trailerOnlyList = Constants.CurrentInspection.TrailerOnlyMode;
            CreateInspectionCards();
        }

        protected override void OnDisappearing()
        {
            ExitSelectMode();

            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The mode changed since the cards were built, so children and row definitions are
            // both cleared; otherwise CreateInspectionCards would append rows to the old grid.
            // viewModel.Inspections is kept, so existing answers survive the rebuild.
            if (trailerOnlyList != Constants.CurrentInspection.TrailerOnlyMode)
            {
                trailerOnlyList = Constants.CurrentInspection.TrailerOnlyMode;
                CardGrid.Children.Clear();
                CardGrid.RowDefinitions.Clear();
                
                CreateInspectionCards();
            }

            // Assigns a new empty collection, so the additional issues list starts empty each time
            // the page appears.
            RefreshAdditionIssuesList();

            if (!CheckedData)
            {
                foreach (var child in CardGrid.Children)
                {
                    var frame = child as Frame;
                    // Index 2 is the horizontal stack holding the check animation (0) and the
                    // review animation (1).
                    var stack = ((frame.Content as StackLayout).Children[2] as StackLayout);
                    var goodValueAnim = (stack.Children[0] as AnimationView);
                    var badValueAnim = (stack.Children[1] as AnimationView);

                    var inspectionItem = GetInspectionItemByAnimationView(goodValueAnim);
                    
                    if (inspectionItem == null)
                    {
                        continue;
                    }

                    // IsGood is a nullable bool: null means unanswered, and then neither animation
                    // is played.
                    if (inspectionItem.IsGood == true)
                    {
                        goodValueAnim.Play();
                    }
                    else if (inspectionItem.IsGood == false)
                    {
                        badValueAnim.Play();
                    }
                }

                TordeRa.Utils.RunDelayed(700,() =>
                {
                    CheckedData = true;
                });              
            }
           
            SetSpareTireFrameVisibility();
        }

        private void SetSpareTireFrameVisibility()
        {
            foreach (var child in CardGrid.Children)
            {
                var frame = child as Frame;
                
                var inspectionItem =
                    GetInspectionItemByAnimationView(
                        (((((frame.Content as StackLayout).Children[2] as StackLayout).Children[0])) as AnimationView));

                // Only the spare tire card changes visibility; it shows when the truck has a spare
                // or, with TRAILER_ONLY set, the trailer has one.
                if (inspectionItem.Label == Constants.SPARE_TIRE)
                {
                    if ((Constants.CurrentInspection.Truck != null && Constants.CurrentInspection.Truck.HasSpare()) ||
                        (Constants.TRAILER_ONLY && Constants.CurrentInspection.Trailer != null &&
                         Constants.CurrentInspection.Trailer.SpareTire))
                    {
                        frame.IsVisible = true;
                    }
                    else
                    {
                        frame.IsVisible = false;
                    }
                }
            }
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing SelectedItem keeps the row from staying highlighted.
            if (e == null)
            {
                return;
            }

            ((ListView) sender).SelectedItem = null;
        }

        private void Handle_Details_Clicked(object sender, EventArgs e)
        {
            TordeRa.Navigation.ChangePage(this, new DynamicInspectionDetailsPage());
        }

        private void Handle_Clicked(object sender, EventArgs e)
        {
            TordeRa.Navigation.ChangePage(this, new TireData.TireDataPage());
        }

        private async void AddAdditionalIssue_Clicked(object sender, EventArgs e)
        {
            // In selection mode the add button deletes instead of adding.
            if (viewModel.InSelectionMode)
            {
                // Walks backwards so RemoveAt doesn't shift items not yet visited; with 4 items
                // and 1 and 2 selected, removing 2 first leaves index 1 still pointing at its
                // item.
                for (int i = viewModel.AdditionalIssues.Count - 1; i >= 0; i--)
                {
                    if (viewModel.AdditionalIssues[i].Selected)
                    {
                        viewModel.AdditionalIssues.RemoveAt(i);
                    }
                }
                ExitSelectMode();
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new AdditionalIssuePopupPage());
                RefreshAdditionIssuesList();
            }
        }

        private void RefreshAdditionIssuesList()
        {
            viewModel.AdditionalIssues = new System.Collections.ObjectModel.ObservableCollection<InspectionAdditionalItem>();
        }

        private void CreateInspectionCards()
        {
            
            // Two cards per row, rounded up: 7 image names give 4 rows.
            int cardRows =
                (int) Math.Ceiling((double) viewModel.imageNames.Length / 2);
            const int cardCols = 2;

            int inspectionsIndex = 0;

            // In trailer-only mode, when the first trailer has no spare tire, one row is dropped.
            if (Constants.CurrentInspection.TrailerOnlyMode && Constants.CurrentInspection.Trailers != null && Constants.CurrentInspection.Trailers.Count>0 && !Constants.CurrentInspection.Trailers[0].SpareTire)
            {
                cardRows--;
            }

            for (int i = 0; i < cardRows; i++)
            {
                CardGrid.RowDefinitions.Add(new RowDefinition() {Height = 350});

                for (int j = 0; j < cardCols; j++)
                {
                    // When the row count is odd, the last row gets only one card; 5 rows give 9
                    // cards.
                    if (cardRows%2 == 1 && i == cardRows - 1 && j == cardCols - 1)
                    {
                        break;
                    }

                    // Items are created only if no item with this label exists, so a rebuild
                    // reuses earlier answers.
                    if (GetInspectionItemByLabel(Constants.INSPECTIONS_LIST[inspectionsIndex]) == null)
                    {
                        viewModel.Inspections.Add(new InspectionItem()
                        {
                            Label = Constants.INSPECTIONS_LIST[inspectionsIndex]
                        });
                    }

                    var card = new Frame
                    {
                        Padding = new Thickness(8)
                    };
                    Grid.SetRow(card, i);
                    Grid.SetColumn(card, j);

                    var stack = new StackLayout();

                    var label = new Label
                    {
                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                        Text = Constants.INSPECTIONS_LIST[inspectionsIndex],
                        Margin = new Thickness(0, 0, 0, 8),
                        HorizontalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Center
                    };

                    var image = new Image()
                    {
                        Source = ImageSource.FromFile(viewModel.imageNames[inspectionsIndex]),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = 170,
                        Margin = new Thickness(0, 0, 0, 8)
                    };

                    var animStack = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Center
                    };

                    var goodValueAnim = new AnimationView()
                        {Animation = "CheckButton.json", Loop = false, HeightRequest = 100, WidthRequest = 100};

                    var badValueAnim = new AnimationView()
                        {Animation = "ReviewButton.json", Loop = false, HeightRequest = 100, WidthRequest = 100};

                    // In read-only mode the check animation gets no click handler; the review one
                    // still does, and its handler then only replays.
                    if (!Constants.READ_ONLY_MODE)
                    {
                        goodValueAnim.OnClick += CheckAnimation_OnClick;
                    }

                    badValueAnim.OnClick += ReviewAnimation_OnClick;
                    // Finishing the review animation is what opens the item's details popup.
                    badValueAnim.OnFinish += ReviewAnimation_OnFinish;
                    
                    animStack.Children.Add(goodValueAnim);
                    animStack.Children.Add(badValueAnim);

                    // One counter indexes INSPECTIONS_LIST and imageNames together, so both must
                    // list the inspections in the same order.
                    inspectionsIndex++;

                    // Child order matters: label at 0 and the animation stack at 2 are read by
                    // index elsewhere.
                    stack.Children.Add(label);
                    stack.Children.Add(image);
                    stack.Children.Add(animStack);

                    card.Content = stack;
                    CardGrid.Children.Add(card);
                }
            }
        }

        private async void ReviewAnimation_OnFinish(object sender, EventArgs e)
        {
            var animationView = sender as AnimationView;
            var inspectionItem = GetInspectionItemByAnimationView(animationView);
            // The reverse playback started from CheckAnimation_OnClick also raises this event, but
            // by then IsGood is true, so no popup opens.
            if (inspectionItem.IsGood == null || inspectionItem.IsGood == false)
            {
                if (CheckedData)
                {
                    await PopupNavigation.PushAsync(new InspectionItemPopupPage(inspectionItem));
                }
            }
             
        }

        private void ReviewAnimation_OnClick(object sender, EventArgs e)
        {
            var animationView = sender as AnimationView;
            var inspectionItem = GetInspectionItemByAnimationView(animationView);

            // Read-only: play forward so the finish opens the popup for viewing, and return before
            // saving.
            if (Constants.READ_ONLY_MODE)
            {
                animationView.Speed = 1;
                animationView.Play();
                return;
            }
            else
            {
                // Already marked for review: replay, which on finish reopens the popup.
                if (inspectionItem.IsGood == false)
                {
                    animationView.Play();
                }
                else
                {
                    // The check animation is the first child of the same stack; Speed -1 plays it
                    // backwards to undo the check.
                    var goodValueAnim =
                        ((animationView.Parent as StackLayout).Children[0] as AnimationView);
                    goodValueAnim.Speed = -1;
                    animationView.Speed = 1;

                    animationView.Play();

                    // The check is reversed only if it was set; for an unanswered item only the
                    // review animation plays.
                    if (inspectionItem.IsGood == true)
                    {
                        goodValueAnim.Play();
                    }

                    inspectionItem.IsGood = false;
                }
            }

            // Persists the item's new state after either branch.
            viewModel.SaveToInspectionObject(inspectionItem);
        }

        private void CheckAnimation_OnClick(object sender, EventArgs e)
        {
            var animationView = sender as AnimationView;
            var inspectionItem = GetInspectionItemByAnimationView(animationView);

            if (inspectionItem.IsGood == true)
            {
                animationView.Play();
            }
            else
            {
                // Mirrors ReviewAnimation_OnClick: the review animation (child 1) is played
                // backwards only if the item was marked bad.
                var badValueAnim =
                    ((animationView.Parent as StackLayout).Children[1] as AnimationView);
                badValueAnim.Speed = -1;
                animationView.Speed = 1;

                animationView.Play();

                if (inspectionItem.IsGood == false)
                {
                    badValueAnim.Play();
                }

                inspectionItem.IsGood = true;
            }

            viewModel.SaveToInspectionObject(inspectionItem);
        }

        /// <summary>
        /// Resets the nav bar color, clears every Selected flag and the view model's selection and
        /// READ_ONLY flags, and restores the button text.
        /// </summary>
        internal void ExitSelectMode()
        {
            TordeRa.Utils.CorrectNavBarColor(this);
            viewModel.InSelectionMode = false;
            foreach (var item in viewModel.AdditionalIssues)
            {
                item.Selected = false;
            }

            viewModel.READ_ONLY = false;
            AddIssueButton.Text = "Add Issue";
        }

        private async void OnAdditionalItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // The tapped item is read before SelectedItem is cleared.
            var inspectionItem = ((ListView) sender).SelectedItem as InspectionAdditionalItem;

            ((ListView) sender).SelectedItem = null;

            // In selection mode a tap toggles the item's Selected flag; otherwise it opens the
            // item in a popup for editing.
            if (viewModel.InSelectionMode)
                inspectionItem.Selected = !inspectionItem.Selected;
            else
                await PopupNavigation.PushAsync(new AdditionalIssuePopupPage(inspectionItem));
        }

        private InspectionItem GetInspectionItemByAnimationView(AnimationView animation)
        {
            // animation.Parent is the animation stack, and its Parent is the card's StackLayout,
            // whose first child is the label.
            var label = ((animation.Parent.Parent as StackLayout).Children[0]) as Label;
            return GetInspectionItemByLabel(label.Text);
        }

        private InspectionItem GetInspectionItemByLabel(string label)
        {
            // Linear search by label text; returns the first match, or null when none matches.
            foreach (var model in viewModel.Inspections)
            {
                if (model.Label == label)
                {
                    return model;
                }
            }

            return null;
        }
    }
}
