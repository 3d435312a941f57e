/*
 * A StackLayout that stores the row and column numbers given at construction, for other code to
 * read.
 */
using Xamarin.Forms;

namespace ShopInspection.CustomViews
{
    public class GridStackLayout : StackLayout
    {
        public int Row { get; set; }
        public int Col { get; set; }

        public GridStackLayout(int row, int col)
        {
            this.Row = row;
            this.Col = col;
        }
    }
}
