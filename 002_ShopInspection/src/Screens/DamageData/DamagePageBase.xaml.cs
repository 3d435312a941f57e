/*
 * Base page for damage-entry screens, where a picture of one truck side sits over a grid of
 * tappable cells. Subclasses map a cell's row and column to a quadrant and redraw stored damage.
 * BaseHandle turns a tapped cell into a quadrant and opens a popup for it. AddImages layers a
 * side-and-quadrant picture across the whole grid. DisplayRemove asks before clearing a cell and
 * dropping its item from the Front damage list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ShopInspection.CustomViews;
using ShopInspection.Globals.Functions;
using ShopInspection.Enums;
using ShopInspection.Models.DamageModels;
using ShopInspection.Globals;
using Xfx;

namespace ShopInspection.DamageData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class DamagePageBase : BaseContentPage
    {
    public int NumCols = 18, NumRows = 32;
    public string ClaimNumber = "";
    public DamagePageBase()
    {
        InitializeComponent();
    }

    protected override void OnAppearing() {
        base.OnAppearing();
    }
    public abstract int GetQuadrant(int row, int col);
    public abstract void DisplayKnownDamage();

    public void AddImages(DamageItem item, Grid grid, TruckSide side)
    {
        Image img = GetDamageImage(side, item.Quadrant);
        Grid.SetRow(img, 0);
        Grid.SetColumn(img, 0);
        Grid.SetRowSpan(img, NumRows);
        Grid.SetColumnSpan(img, NumCols);

        // Inserting at index 1 places the overlay just above the grid's first child; the grid must
        // already hold at least one child, or Insert throws.
        grid.Children.Insert(1, img);
    }
    
    Image GetDamageImage(TruckSide side, int quad) {
        string sideChar = "";
        switch(side)
        {
            case TruckSide.Front:
                sideChar = "F";
                break;
            case TruckSide.Rear:
                sideChar = "R";
                break;
            case TruckSide.Passenger:
                sideChar = "P";
                break;
            case TruckSide.Driver:
                sideChar = "D";
                break;
        }

        // The file name joins the side letter and the quadrant: Passenger with quadrant 3 gives
        // "P3.png", and a side outside the switch gives just "3.png".
        return new Image {
            Source = sideChar + quad.ToString() + ".png"
        };
    }

    public async Task BaseHandle(View view, TruckSide side)
    {
        var layout = (GridStackLayout)view;
        Console.WriteLine("Row = " + layout.Row + ", Col = " + layout.Col);
        int quad = GetQuadrant(layout.Row, layout.Col);
        Console.WriteLine("Quad = " + quad);
        // A quadrant of zero or less means the cell maps to no region, so the tap is ignored.
        if (quad <= 0)
            return;
        else
        {
                // NewDamage is called first, so it always runs; the popup is skipped only when it
                // returns true and read-only mode is on.
                if (Damage.NewDamage(quad, side) && Constants.READ_ONLY_MODE)
                    return;
                

                await PopupNavigation.PushAsync(new MyPopupPage(side, layout, quad, ClaimNumber));
        }
    }

    

    public async void DisplayRemove(GridStackLayout layout)
    {
        bool answer = await DisplayAlert("Remove Damage", "Do you want to remove this damage?", "Yes", "No");

        if (answer)
        {
            layout.Children.Clear();
            DamageItem toRemove = null;
            // Only the Front list is searched, and the loop stops at the first row-and-column
            // match, so at most one item is removed.
            foreach (var i in Constants.CurrentInspection.Damages.Front)
            {
                if (i.Row == layout.Row && i.Col == layout.Col)
                {
                        toRemove = i;
                        break;
                }
            }
                

                if (toRemove != null)
                    Constants.CurrentInspection.Damages.Front.Remove(toRemove);
        }
    }

        public bool CheckRectangle(int left, int right, int top, int bottom, int row, int col)
        {
            // Both bounds are inclusive: with left 2, right 5, top 0 and bottom 3, row 3 col 5 is
            // inside but col 6 is not.
            return (row >= top && row <= bottom) && (col >= left && col <= right);
        }
    }
}
