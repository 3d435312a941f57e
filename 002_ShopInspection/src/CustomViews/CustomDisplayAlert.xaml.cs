/*
 * Shows a popup alert with a title, message and one confirm button on top of the Rg.Plugins.Popup
 * page type. The constructor wraps its three strings in a CustomDisplayAlertViewModel that serves
 * as the binding context.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ShopInspection.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomDisplayAlert : Rg.Plugins.Popup.Pages.PopupPage
    {
        CustomDisplayAlertViewModel viewModel;

        public CustomDisplayAlert(string title, string message, string ok)
        {
            viewModel = new CustomDisplayAlertViewModel(title, message, ok);
            BindingContext = viewModel;

            // The binding context is set before the XAML loads, so the page's bindings resolve
            // against the view model as soon as they are created.
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            // Closes the alert by popping the topmost popup, with animation.
            await PopupNavigation.PopAsync(true);
        }
    }
}
