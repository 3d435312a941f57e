/*
 * Runs the passenger-side damage page. On appearing it sets a busy flag, then after a short delay
 * builds a grid of tappable cells and draws the damage recorded for the claim that has not been
 * cleared. Each cell sends its taps to the shared base handler with the passenger side.
 * GetQuadrant turns a tapped cell's row and column into a numbered truck region.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using TordeRa;
using ShopInspection.CustomViews;
using ShopInspection.Enums;
using ShopInspection.Gestures;
using ShopInspection.Models.DamageModels;
using ShopInspection.Globals;
using ShopInspection.DamageData;

namespace ShopInspection.DamageData
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DamagePageRight : DamagePageBase
	{
		private DamageViewModel viewModel;

		public DamagePageRight (string selectedClaimNumber)
		{
			ClaimNumber = selectedClaimNumber;
			viewModel = new DamageViewModel ();
			this.BindingContext = viewModel;
			InitializeComponent ();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing ();
			viewModel.AttemptingLogin = true;				
			// CreateLayouts runs 200 ms later, and the busy flag stays set until it finishes.
			Utils.RunDelayed (200, CreateLayouts);
		}

		private void CreateLayouts()
		{
			// Cells are added only while the grid holds fewer than four children, so coming back
			// to the page adds no second set, though known damage is drawn again on every
			// appearance.
			if (BackgroundGrid.Children.Count < 4) {
				List<GridStackLayout> layouts = new List<GridStackLayout> ();

				for (int i = 0; i < NumRows; i++) {
					for (int j = 0; j < NumCols; j++) {
						var layout = new GridStackLayout (i,j);
						layout.HorizontalOptions = LayoutOptions.FillAndExpand;
						layout.VerticalOptions = LayoutOptions.FillAndExpand;
						// Each cell binds its tap command to its own new view model, not to the
						// page's one.
						layout.BindingContext = new DamageViewModel ();
						layout.SetBinding (Gesture.TappedProperty, "CanvasTappedCommand");
						Grid.SetRow (layout, i);
						Grid.SetColumn (layout, j);
						layout.GestureRecognizers.Add (new TapGestureRecognizer (HandleAction));
						layouts.Add (layout);
					}
				}
				layouts.ForEach (layout => BackgroundGrid.Children.Add (layout));
			}
			viewModel.AttemptingLogin = false;
			BackgroundGrid.IsVisible = true;
			DisplayKnownDamage ();
		}

		public override void DisplayKnownDamage()
		{			
			// Only passenger-side entries for this claim are read, and cleared ones are skipped.
			foreach (var item in Functions.Damage.GetDamageListBySideByClaimNumber(TruckSide.Passenger, ClaimNumber)) {
				if (!item.DamageCleared) {
					AddImages (item, BackgroundGrid, TruckSide.Passenger);
				}
			}
		}

		/// <summary>
		/// check which rectangle is being touched
		/// </summary>
		/// <returns>an integer quadrant</returns>
		/// <param name="row">Row.</param>
		/// <param name="col">Col.</param>
		public override int GetQuadrant(int row, int col){
			// The checks run in order and the first match wins; a cell outside every rectangle
			// returns 0.
			int quadrant = 0;
			if (CheckRectangle (16, 17, 19, 20, row, col)) { //frontTire
				quadrant = 1;
			} else if (CheckRectangle (16, 17, 18, 18, row, col) || CheckRectangle (14, 17, 15, 17, row, col)) { //front edge
				quadrant = 2;
			} else if (CheckRectangle (6, 13, 18, 20, row, col)) { //bottom edge
				quadrant = 3;
			} else if (CheckRectangle (9, 13, 14, 17, row, col)) {
				quadrant = 4;
			} else if (CheckRectangle (9, 13, 10, 13, row, col)) { //back edge
				quadrant = 5;
			} else if (CheckRectangle (7, 8, 10, 13, row, col)) {  
				quadrant = 6;
			} else if (CheckRectangle (7, 8, 14, 17, row, col)) {
				quadrant = 7;
			} else if (CheckRectangle (14, 15, 18, 20, row, col)) {
				quadrant = 8;
			} else if (CheckRectangle (3, 5, 18, 20, row, col)) {
				quadrant = 9;
			} else if (CheckRectangle (0, 2, 18, 20, row, col)) { //back tire
				quadrant = 10;
			}
			return quadrant;
		}

		[Obsolete]
		async void HandleAction (View view, object args)
		{
			// The shared base handler gets the tapped view with the passenger side fixed.
			await BaseHandle (view, TruckSide.Passenger);
		}
	}
}
