/*
 * Small UI helpers, chiefly showing and hiding a single loading popup through Rg.Plugins.Popup.
 * ShowLoadingAsync keeps the page and its push task in static fields. HideLoadingAsync waits for
 * that push before removing the page, so a hide that comes while the popup is still being pushed
 * does not miss it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using ShopInspection.CustomViews;
using ShopInspection.Models.Units.Services;
using Xamarin.Forms;

namespace ShopInspection.Globals.Functions
{
    public static class UI
    {
        static LoadingAnimationPopupPage loadingPage;
        /// <summary>
        /// Starts as a completed task, so awaiting it never blocks before the first push.
        /// </summary>
        static Task loadingPush = Task.CompletedTask;

        public static async Task ShowLoadingAsync(string text)
        {
            // A second show overwrites both fields, so only the latest popup is removed by a later
            // hide.
            loadingPage = new LoadingAnimationPopupPage(text);
            loadingPush = PopupNavigation.Instance.PushAsync(loadingPage, true);
            await loadingPush;
        }

        //Removes only the loading page; safe to call twice or before the page is shown.
        public static async Task HideLoadingAsync()
        {
            var page = loadingPage;
            // The field is cleared before any await, so a second, overlapping hide sees null and
            // returns at once.
            loadingPage = null;
            if (page == null)
            {
                return;
            }

            await loadingPush;
            // Removal is only attempted while the page is still on the popup stack, in case
            // something else already took it off.
            if (PopupNavigation.Instance.PopupStack.Contains(page))
            {
                await PopupNavigation.Instance.RemovePageAsync(page, true);
            }
        }

        public static void AddAndSetGridRowCol(int row, int col, View view, Grid grid)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, col);
            grid.Children.Add(view);
        }

        public static string GetServicesDueDisplayString(ObservableCollection<TMTService> services)
        {
            return services == null ? "" : string.Join(", ", services.Select(s => s.CombinedString));
        }
    }
}
