/*
 * Pushes newPage onto currentPage's navigation stack, with or without the transition, and does not
 * await the returned task.
 */
using Xamarin.Forms;

namespace TordeRa
{
    public static class Navigation
    {
        public static void ChangePage(Page currentPage, Page newPage)
        {
            currentPage.Navigation.PushAsync(newPage);
        }
        public static void ChangePage(Page currentPage, Page newPage, bool animate)
        {
            currentPage.Navigation.PushAsync(newPage, animate);
        }
    }
}
