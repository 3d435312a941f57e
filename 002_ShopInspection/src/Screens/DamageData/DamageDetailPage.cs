using Xamarin.Forms;

namespace ShopInspection.DamageData
{
    //Details of a damage; the page has no content yet.
    public class DamageDetailPage : ContentPage
    {
    }
}
