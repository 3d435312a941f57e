/*
 * Shows the rear side of a truck as a grid of tappable cells and draws the recorded damage for one
 * claim onto it. Each time the page appears, it sets a busy flag and builds the cells after a 200
 * ms delay. Once built, the grid is revealed and every uncleared rear damage item for the claim is
 * added as an image. Taps on cells go to the shared base handler with the rear side. GetQuadrant
 * sorts a cell into a region numbered 1 to 3, or 0 if it lies in none of them.
 */
using TordeRa;
using ShopInspection.CustomViews;
using ShopInspection.Enums;
using ShopInspection.Gestures;
using ShopInspection.Globals;
using ShopInspection.Models.DamageModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ShopInspection.DamageData
{
    public partial class DamagePageBack : DamagePageBase
    {
        #region fields
        
        DamageViewModel viewModel;
        #endregion
        public DamagePageBack (string selectedClaimNumber)
		{
            this.ClaimNumber = selectedClaimNumber;
            viewModel = new DamageViewModel();
            this.BindingContext = viewModel;
            InitializeComponent ();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // CreateLayouts clears this flag again after the delayed build.
            viewModel.AttemptingLogin = true;
            Utils.RunDelayed(200, CreateLayouts);
        }

        void CreateLayouts()
        {
            // Cells are added only while the grid holds fewer than four children, so appearing
            // again does not stack a second set of cells. The flag reset, the reveal and the
            // damage redraw below still run every time.
            if (BackgroundGrid.Children.Count < 4)
            {
                List<GridStackLayout> layouts = new List<GridStackLayout>();
                for (var row = 0; row < NumRows; row++)
                {
                    for (var col = 0; col < NumCols; col++)
                    {
                        // Each cell gets its own DamageViewModel, so its CanvasTappedCommand
                        // binding resolves against that instance and not the page's view model.
                        GridStackLayout layout = new GridStackLayout(row, col)
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            BindingContext = new DamageViewModel()
                        };
                        layout.SetBinding(Gesture.TappedProperty, "CanvasTappedCommand");
                        Grid.SetRow(layout, row);
                        Grid.SetColumn(layout, col);
                        layout.GestureRecognizers.Add(new TapGestureRecognizer(HandleAction));
                        layouts.Add(layout);
                    }
                }
                layouts.ForEach(layout => BackgroundGrid.Children.Add(layout));  
            }
            viewModel.AttemptingLogin = false;
            BackgroundGrid.IsVisible = true;
            DisplayKnownDamage();
        }

        public override void DisplayKnownDamage()
        {
            // Damage items marked cleared are skipped below and are not drawn.
            var list = Functions.Damage.GetDamageListBySideByClaimNumber(TruckSide.Rear, ClaimNumber);
            foreach (var item in list)
            {
                if (!item.DamageCleared)
                    AddImages(item, BackgroundGrid, TruckSide.Rear);
            }
        }

        public override int GetQuadrant(int row, int col)
        {
            int quad = 0;
            // Rectangles are tested in order 3, 2, 1, and the first match decides, so a cell
            // inside more than one gets the earlier number.
            if (CheckRectangle(3, 14, 3, 9, row, col))
            {
                quad = 3;
            }
            else if (CheckRectangle(3, 14, 10, 18, row, col))
            {
                quad = 2;
            }
            else if (CheckRectangle(5, 12, 20, 24, row, col))
            {
                quad = 1;
            }            
            return quad;
        }

        [Obsolete]
        async void HandleAction(View view, object args)
        {
            await BaseHandle(view, TruckSide.Rear);
        }
    }
}
