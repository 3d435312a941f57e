using Xamarin.Forms;

namespace ShopInspection.Inspections
{
    //Details of the dynamic inspection items; the page has no content yet.
    public class DynamicInspectionDetailsPage : ContentPage
    {
    }
}
