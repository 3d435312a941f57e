/*
 * Base page that saves the current inspection data each time a derived page disappears, before the
 * base handling runs.
 */
using TordeRa;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ShopInspection
{
    public partial class BaseContentPage : ContentPage
    {
        public BaseContentPage()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            ShopInspection.Globals.Functions.Inspections.SaveCurrentInspectionData();

            base.OnDisappearing();
        }
    }
}
