/*
 * Empty view model that only gives the loading popup a binding context.
 */
using ShopInspection.Globals;

namespace ShopInspection.CustomViews
{
    public class LoadingAnimationPopupPageViewModel : ViewModelBase
    {
        public LoadingAnimationPopupPageViewModel()
        {
        }
    }
}
