/*
 * Builds and drives the driver-side damage page. When the page appears, it fills BackgroundGrid
 * with tappable cells after a short delay, then draws every uncleared driver-side damage item for
 * the selected claim. A tap on a cell goes to the base class's BaseHandle with TruckSide.Driver.
 * GetQuadrant maps a cell's row and column to a numbered zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TordeRa;
using ShopInspection.CustomViews;
using ShopInspection.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ShopInspection.Globals;
using ShopInspection.Gestures;
// ReSharper disable All

namespace ShopInspection.DamageData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DamagePageLeft : DamagePageBase
    {
        /// <summary>
        /// Page-level view model. Its AttemptingLogin flag stays true while the cells are being
        /// built.
        /// </summary>
        private DamageViewModel viewModel;

        public DamagePageLeft(string selectedClaimNumber)
        {
            // ClaimNumber must be set here because DisplayKnownDamage filters damage by it.
            ClaimNumber = selectedClaimNumber;
            viewModel = new DamageViewModel();
            BindingContext = viewModel;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.AttemptingLogin = true;
            // Cell building is deferred through Utils.RunDelayed with 200. AttemptingLogin stays
            // true until CreateLayouts clears it.
            Utils.RunDelayed(200, CreateLayouts);
        }
        
        private void CreateLayouts()
        {
            // no need to add these layouts again if they have been added once...
            if (BackgroundGrid.Children.Count < 4)
            {
                // Cells are collected first and added to the grid in one pass at the end.
                List<GridStackLayout> layouts = new List<GridStackLayout>();
                for (var row = 0; row < NumRows; row++)
                {
                    for (var col = 0; col < NumCols; col++)
                    {

                        GridStackLayout layout = new GridStackLayout(row, col)
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                        };
                        // Each cell binds to its own new DamageViewModel rather than the page's,
                        // so CanvasTappedCommand resolves against that instance.
                        layout.BindingContext = new DamageViewModel();
                        layout.SetBinding(Gesture.TappedProperty, "CanvasTappedCommand");

                        Grid.SetRow(layout, row);
                        Grid.SetColumn(layout, col);

                        // The tap recognizer routes every cell tap to HandleAction, which passes
                        // the tapped view on to BaseHandle.
                        layout.GestureRecognizers.Add(new TapGestureRecognizer(HandleAction));

                        layouts.Add(layout);
                    }
                }

                layouts.ForEach(layout => { BackgroundGrid.Children.Add(layout);  });
            }

            // This runs on every appearance, even when the cells were kept, so known damage is
            // redrawn each time the page shows.
            viewModel.AttemptingLogin = false;
            BackgroundGrid.IsVisible = true;
            DisplayKnownDamage();
        }

        public override void DisplayKnownDamage()
        {
            foreach (var damageItem in Functions.Damage.GetDamageListBySideByClaimNumber(TruckSide.Driver, ClaimNumber))
            {
                // Damage already marked cleared is skipped and never drawn.
                if (!damageItem.DamageCleared)
                {
                    AddImages(damageItem, BackgroundGrid, TruckSide.Driver);
                }
            }
        }

        [Obsolete]
        private async void HandleAction(View view, object args)
        {
            await BaseHandle(view, TruckSide.Driver);
        }

        /// <summary>
        /// Rectangles are tested in the listed order and the first match wins. Quadrant 2 is the
        /// union of two rectangles. A cell inside none of them returns 0.
        /// </summary>
        public override int GetQuadrant(int row, int col)
        {
            var quad = 0;

            if (CheckRectangle(0, 1, 19, 20, row, col))
            {
                quad = 1;
            }
            else if (CheckRectangle(0, 1, 18, 18, row, col) || CheckRectangle(0, 3, 16, 17, row, col))
            {
                quad = 2;
            }
            else if (CheckRectangle(4, 11, 18, 19, row, col))
            {
                quad = 3;
            }
            else if (CheckRectangle(4, 8, 14, 17, row, col))
            {
                quad = 4;
            }
            else if (CheckRectangle(4, 8, 10, 13, row, col))
            {
                quad = 5;
            }
            else if (CheckRectangle(9, 10, 10, 13, row, col))
            {
                quad = 6;
            }
            else if (CheckRectangle(9, 10, 14, 17, row, col))
            {
                quad = 7;
            }
            else if (CheckRectangle(2, 3, 18, 20, row, col))
            {
                quad = 8;
            }
            else if (CheckRectangle(12, 14, 18, 20, row, col))
            {
                quad = 9;
            }
            else if (CheckRectangle(15, 17, 18, 20, row, col))
            {
                quad = 10;
            }

            return quad;
        }

    }
}
