using TordeRa;
using ShopInspection.Globals;
using ShopInspection.Models.Units;
using ShopInspection.UnitApproval;
using Xamarin.Forms;
using static ShopInspection.Globals.Constants;

namespace ShopInspection.TireData
{
    public class TireDataPageViewModel : BaseViewModel
    {
        public TireDataPageViewModel()
        {

        }
    }
}
