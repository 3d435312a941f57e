/*
 * Shows the company choice. Each button records its company through the view model and then
 * replaces the app's main page with a new LoginPage.
 */
using System;
using ShopInspection.Login;
using Xamarin.Forms;

namespace ShopInspection.Screens.CompanySelect
{

    public partial class CompanySelectPage : ContentPage
    {
        CompanySelectViewModel viewModel;
        public CompanySelectPage()
        {
            // The view model is created and set as the BindingContext before InitializeComponent,
            // so the XAML bindings resolve against it.
            viewModel = new CompanySelectViewModel();
            BindingContext = viewModel;
            InitializeComponent();
        }

        void Swift_Button_Clicked(object sender, EventArgs e)
        {
            viewModel.SwiftSelected = true;
            Application.Current.MainPage = new LoginPage();
        }

        void Knight_Button_Clicked(object sender, EventArgs e)
        {
            viewModel.KnightSelected = true;
            Application.Current.MainPage = new LoginPage();
        }
    }
}
