/*
 * Holds driver and dispatch data and rates the driver's license expiry. Only DriverCode raises
 * PropertyChanged; the other properties change silently. GetDriverLicenseExpStatus parses the
 * stored date string on each call and sorts the days remaining, measured against the current
 * clock, into a status.
 */
using System;
using ShopInspection.Enums;
using ShopInspection.Globals.Functions;

namespace ShopInspection.Models
{
    public class OperationDataModel : BaseModel
    {
        String _driverCode;
        public String DriverCode
        {
            set
            {
                _driverCode = value;
                OnPropertyChanged("DriverCode");
            }
            get { return _driverCode; }
        }
        public String DriverName { set; get; }
        public String DriverPhone { set; get; }
        public String DriverManager { set; get; }
        public Double DriverHoursRemaining { set; get; }
        public String DriversLicenseExpirationDate { set; get; }
        public String MedicalCardExpirationDate { set; get; }
        public String DispatchStatus { set; get; }
        public OrderStop OrderNextStop { set; get; }

        public DriverLicenseExpStatus GetDriverLicenseExpStatus()
        {
            DriverLicenseExpStatus driverLicenseExpStatus;
            if (!string.IsNullOrEmpty(DriversLicenseExpirationDate))
            {
                // The cast truncates toward zero: 45.9 days left becomes 45, which falls in the
                // warning band, and 0.7 days left becomes 0, which counts as expired.
                int daysLeftToExpire = (int)(General.DateTimeParseSafe(DriversLicenseExpirationDate) - DateTime.Now).TotalDays;
                // More than 45 days is GOOD, 1 to 45 days gives the warning status, and 0 or fewer
                // days is EXPIRED.
                if (daysLeftToExpire > 45)
                {
                    driverLicenseExpStatus = DriverLicenseExpStatus.GOOD;
                }
                else if (daysLeftToExpire > 0)
                {
                    driverLicenseExpStatus = DriverLicenseExpStatus.EXPIRES_45_DAYS_OR_LESS;
                }
                else
                {
                    driverLicenseExpStatus = DriverLicenseExpStatus.EXPIRED;
                }
            }
            else
            {
                // A null or empty date counts as expired rather than unknown.
                driverLicenseExpStatus = DriverLicenseExpStatus.EXPIRED;
            }

            return driverLicenseExpStatus;
        }
    }
}
