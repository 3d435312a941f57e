/*
 * Front-side damage page that, once shown, fills BackgroundGrid with one tappable cell per grid
 * position, then draws the claim's uncleared front damage on top. OnAppearing sets AttemptingLogin
 * on the page model, waits, and calls CreateLayouts, which clears that flag, reveals the grid and
 * calls DisplayKnownDamage. Each cell tap goes to HandleAction, which hands the tapped view and
 * the Front side to BaseHandle. GetQuadrant maps a cell's row and column to a quadrant number from
 * fixed rectangles.
 */
using System;
using System.Collections.Generic;
using TordeRa;
using ShopInspection.CustomViews;
using ShopInspection.Enums;
using ShopInspection.Globals;
using ShopInspection.Models.DamageModels;
using Xamarin.Forms;

namespace ShopInspection.DamageData
{
    public partial class DamagePageFront : DamagePageBase
    {
        DamageViewModel viewModel;
        bool showCells = false;

        public DamagePageFront(string selectedClaimNumber)
        {
            ClaimNumber = selectedClaimNumber;
            viewModel = new DamageViewModel();
            BindingContext = viewModel;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Cleared again at the end of CreateLayouts, so it stays set only while the delayed
            // build is pending.
            viewModel.AttemptingLogin = true;
            Utils.RunDelayed(200, CreateLayouts);
        }

        void CreateLayouts()
        {
            // Cells are built only while the grid holds fewer than four children, so appearing
            // again does not add a second set of cells on top of the first.
            if (BackgroundGrid.Children.Count < 4)
            {
                List<GridStackLayout> cells = new List<GridStackLayout>();
                for (int row = 0; row < NumRows; row++)
                {
                    for (int col = 0; col < NumCols; col++)
                    {
                        GridStackLayout layout = new GridStackLayout(row, col)
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };

                        // When showCells is true, each cell shows its own "row, col" label. It is
                        // false here, so cells stay empty.
                        if (showCells)
                        {
                            var text = new Label
                            {
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                Text = row.ToString() + ", " + col.ToString()
                            };

                            layout.Children.Add(text);
                        }
                        // Each cell gets a fresh DamageViewModel, so the CanvasTappedCommand
                        // binding resolves against that instance and not the page's viewModel.
                        layout.BindingContext = new DamageViewModel();
                        layout.SetBinding(ShopInspection.Gestures.Gesture.TappedProperty, "CanvasTappedCommand");
                        layout.SetValue(Grid.RowProperty, row);
                        layout.SetValue(Grid.ColumnProperty, col);
                        layout.GestureRecognizers.Add(new TapGestureRecognizer((view, arg) => HandleAction(view, arg)));
                        cells.Add(layout);
                    }
                }

                // Cells are gathered first and added to the grid afterwards.
                cells.ForEach(layout => BackgroundGrid.Children.Add(layout));
            }

            viewModel.AttemptingLogin = false;
            BackgroundGrid.IsVisible = true;
            DisplayKnownDamage();
        }

        public override void DisplayKnownDamage()
        {
            var damageItems = Functions.Damage.GetDamageListBySideByClaimNumber(TruckSide.Front, ClaimNumber);
            foreach (DamageItem item in damageItems)
            {
                // Cleared damage is skipped, so only open damage gets images.
                if (item.DamageCleared)
                {
                    continue;
                }

                AddImages(item, BackgroundGrid, TruckSide.Front);
            }
        }

        public override int GetQuadrant(int row, int col)
        {
            int quadrant = 0;
            // Rectangles are tested in order and the first match wins, so where they overlap the
            // earlier one decides. A cell that matches none returns 0.
            if (CheckRectangle(4, 13, 4, 9, row, col))
            {
                quadrant = 4;
            }
            else if (CheckRectangle(1, 2, 10, 15, row, col))
            {
                quadrant = 3;
            }
            else if (CheckRectangle(15, 17, 10, 15, row, col))
            {
                quadrant = 3;
            }
            else if (CheckRectangle(3, 14, 10, 14, row, col))
            {
                quadrant = 3;
            }
            else if (CheckRectangle(2, 14, 15, 23, row, col))
            {
                quadrant = 2;
            }
            else if (CheckRectangle(2, 14, 24, 27, row, col))
            {
                quadrant = 1;
            }
            return quadrant;
        }

        [Obsolete]
        async void HandleAction(View view, object args)
        {
            // The tapped view and TruckSide.Front go to the shared base handler.
            await BaseHandle(view, TruckSide.Front);
        }
    }
}
