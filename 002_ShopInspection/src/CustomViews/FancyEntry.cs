/*
 * Adds to Entry a method that moves the cursor to the end of its text, when there is any text.
 */
using Xamarin.Forms;

namespace ShopInspection.CustomViews
{
    public class FancyEntry : Entry
    {
        public void SetCursorLastPostion()
        {
            if (!string.IsNullOrEmpty(Text) && Text.Length > 0)
                CursorPosition = Text.Length;
        }
    }
}
