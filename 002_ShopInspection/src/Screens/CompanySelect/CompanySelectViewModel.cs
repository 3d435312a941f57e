/*
 * Tracks which of two companies is chosen. Setting either flag sets the other to the opposite
 * value, records the company globally through General.SetCompany and notifies only the property
 * that was set.
 */
using ShopInspection.Enums;
using ShopInspection.Globals.Functions;

namespace ShopInspection.Screens.CompanySelect
{
    public class CompanySelectViewModel : ViewModelBase
    {
        bool _swiftSelected;
        bool _knightSelected;

        public bool SwiftSelected
        {
            set
            {
                // SetCompany runs before the notification, so handlers of the change already see
                // the new company set.
                _swiftSelected = value;
                _knightSelected = !value;
                General.SetCompany(Company.Swift);
                OnPropertyChanged("SwiftSelected");
            }
            get { return _swiftSelected; }
        }

        public bool KnightSelected
        {
            set
            {
                _knightSelected = value;
                _swiftSelected = !value;
                General.SetCompany(Company.Knight);
                OnPropertyChanged("KnightSelected");
            }
            get { return _knightSelected; }
        }
    }
}
