using ShopInspection.Globals;
using Xamarin.Forms;

namespace ShopInspection.QualifyingInfo
{
    /// <summary>
    /// This ContentPage provides the UI for the user to enter truck and Trailer numbers as well as 
    /// Odometer value
    /// </summary>
    public partial class QualifyingInfoPage : BaseContentPage
    {
        public QualifyingInfoPage()
        {
            // Create a ViewModel, assigned the the BindingContext property
            BindingContext = new QualifyingInfoViewModel();
            InitializeComponent();
            if (HAS_NOTCH)
            {
                OperationFrame.WidthRequest = 310;
            }
            
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
