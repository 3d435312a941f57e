/*
 * Binds the inspection held in Constants.CurrentInspection to a form. It copies the truck and
 * trailer numbers into editable properties and exposes read-only display values derived from the
 * inspection's operations data: next-stop location, licence and medical-card dates, and a licence
 * warning colour. Odometer and reefer-hour entries are written straight back onto the inspection's
 * truck and trailers. The auto-open setting is persisted through Xamarin.Essentials Preferences.
 * The constructor must assign Inspection before UpdateUI runs, because every getter and UpdateUI
 * read through it.
 */
using System;
using System.Collections.ObjectModel;
using ShopInspection.Enums;
using ShopInspection.Globals;
using ShopInspection.Globals.Functions;
using Xamarin.Essentials;

using ShopInspection.Models.InspectionModels;
using ShopInspection.Models.Units;

using Xamarin.Forms;


namespace ShopInspection.QualifyingInfo
{
    public class QualifyingInfoViewModel : ViewModelBase 
    {
        #region fields
        InspectionModel _inspectionModel;
        string _unitNumber;
        string _odometerEntry;
        string _unitNumberErrorText;
        string _trailerNumberErrorText;
        string _trailerNumber;
        string _trailer2Number;
        string _trailer3Number;
        int _reeferHourMeter;
        int _reeferHourMeter2;
        int _reeferHourMeter3;
        bool _isEnabled;
        bool _trailer2Visible;
        bool _trailer3Visible;
        bool _reeferMeterVisible;
        bool _reeferMeter2Visible;
        bool _reeferMeter3Visible;
        bool _autoOpenBudini;
        #endregion

        #region properties
        /// <summary>
        /// Raising the change here refreshes only this property; derived getters such as Trailers
        /// or OdometerSys are not re-notified when the inspection is replaced.
        /// </summary>
        public InspectionModel Inspection
        {
            get => _inspectionModel;
            set
            {
                _inspectionModel = value;
                OnPropertyChanged(nameof(Inspection));
            }
        }

        public ObservableCollection<Trailer> Trailers
        {
            // Returns the inspection's own collection instance, so changes to it are seen by both
            // sides; it is null when there is no inspection.
            get => Inspection?.Trailers;
        }

        public DateTime InspectionDateTime
        {
            // Yields DateTime.MinValue when there is no inspection.
            get => Inspection?.InspectionDateTime ?? default;
        }

        public string UnitNumberErrorText
        {
            get => _unitNumberErrorText;
            set
            {
                _unitNumberErrorText = value;
                OnPropertyChanged(nameof(UnitNumberErrorText));
            }
        }

        public string TrailerNumberErrorText
        {
            get => _trailerNumberErrorText;
            set
            {
                _trailerNumberErrorText = value; 
                OnPropertyChanged(nameof(TrailerNumberErrorText));
            }
        }

        public string UnitNumber
        {
            get => _unitNumber;
            set
            {
                _unitNumber = value;
                OnPropertyChanged(nameof(UnitNumber));
            }
        }

        public string TrailerNumber
        {
            get => _trailerNumber;
            set
            {
                _trailerNumber = value;
                OnPropertyChanged(nameof(TrailerNumber));
            }
        }

        public string Trailer2Number
        {
            get => _trailer2Number;
            set
            {
                _trailer2Number = value;
                OnPropertyChanged(nameof(Trailer2Number));
            }
        }

        public string Trailer3Number
        {
            get => _trailer3Number;
            set
            {
                _trailer3Number = value;
                OnPropertyChanged(nameof(Trailer3Number));
            }
        }

        /// <summary>
        /// Formats the next stop from its city and state, skipping whichever is empty. For example,
        /// city "Reno" with state "NV" gives "Reno, NV", and state "NV" alone gives "NV". Both
        /// empty, or any missing link in the chain, gives "".
        /// </summary>
        public string OrderNextStopLocation
        {
            get
            {
                if (Inspection != null && Inspection.OperationsData != null && Inspection.OperationsData.OrderNextStop != null)
                {
                    if (String.IsNullOrEmpty(Inspection.OperationsData.OrderNextStop.LocationCity) && !String.IsNullOrEmpty(Inspection.OperationsData.OrderNextStop.LocationState))
                        return Inspection.OperationsData.OrderNextStop.LocationState;
                    if (!String.IsNullOrEmpty(Inspection.OperationsData.OrderNextStop.LocationCity) && String.IsNullOrEmpty(Inspection.OperationsData.OrderNextStop.LocationState))
                        return Inspection.OperationsData.OrderNextStop.LocationCity;
                    if (!String.IsNullOrEmpty(Inspection.OperationsData.OrderNextStop.LocationCity) && !String.IsNullOrEmpty(Inspection.OperationsData.OrderNextStop.LocationState))   
                        return Inspection.OperationsData.OrderNextStop.LocationCity + ", " + Inspection.OperationsData.OrderNextStop.LocationState;

                    return "";
                }
                return "";
            }
            // The assigned value is ignored; assigning anything only tells bindings to re-read the
            // computed getter, as UpdateUI does.
            set => OnPropertyChanged(nameof(OrderNextStopLocation));
        }
        public bool HaltecOn
        {
            // Read from Constants on every access; the setter, like TestMode's, only raises a
            // change notification.
            get => Constants.HALTEC_ON;
            set => OnPropertyChanged(nameof(HaltecOn));
        }

        public bool TestMode
        {
            get => Constants.TEST_MODE;
            set => OnPropertyChanged(nameof(TestMode));
        }

        public bool ReeferMeterVisible
        {
            get => _reeferMeterVisible;
            set
            {
                _reeferMeterVisible = value;
                OnPropertyChanged(nameof(ReeferMeterVisible));
            }
        }

        public bool ReeferMeter2Visible
        {
            get => _reeferMeter2Visible;
            set
            {
                _reeferMeter2Visible = value;
                OnPropertyChanged(nameof(ReeferMeter2Visible));
            }
        }

        public bool ReeferMeter3Visible
        {
            get => _reeferMeter3Visible;
            set
            {
                _reeferMeter3Visible = value;
                OnPropertyChanged(nameof(ReeferMeter3Visible));
            }
        }

        public bool Trailer2Visible
        {
            get => _trailer2Visible;
            set
            {
                _trailer2Visible = value;
                OnPropertyChanged(nameof(Trailer2Visible));
            }
        }

        public bool Trailer3Visible
        {
            get => _trailer3Visible;
            set
            {
                _trailer3Visible = value;
                OnPropertyChanged(nameof(Trailer3Visible));
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// The getter returns only the in-memory field, while the setter also persists the choice.
        /// True stores the key constant as its own value, and false stores an empty string.
        /// </summary>
        public bool AutoOpenBudini
        {
            get => _autoOpenBudini;
            set
            {
                if(value)
                {
                    Preferences.Set(Constants.AUTO_OPEN_BUDINI_KEY, Constants.AUTO_OPEN_BUDINI_KEY);
                }
                else
                {
                    Preferences.Set(Constants.AUTO_OPEN_BUDINI_KEY, "");
                }

                _autoOpenBudini = value;
                OnPropertyChanged(nameof(AutoOpenBudini));   
            }
        }

        public Color LicenseBackgroundColor
        {
            // Reads the global Constants.CurrentInspection rather than Inspection, so it reflects
            // whatever inspection is current when bindings query it. GOOD and any unlisted status
            // give no highlight.
            get
            {
                if ((ShopInspection.Globals.Constants.CurrentInspection != null) && (ShopInspection.Globals.Constants.CurrentInspection.OperationsData != null))
                {
                    DriverLicenseExpStatus expStatus = ShopInspection.Globals.Constants.CurrentInspection.OperationsData.GetDriverLicenseExpStatus();

                    if (expStatus == DriverLicenseExpStatus.GOOD)
                    {
                        return Color.Transparent;
                    }
                    else if (expStatus == DriverLicenseExpStatus.EXPIRES_45_DAYS_OR_LESS)
                    {
                        return Color.Yellow;
                    }
                    else if (expStatus == DriverLicenseExpStatus.EXPIRED)
                    {
                        return Color.Red;
                    }
                    else
                    {
                        return Color.Transparent;
                    }
                }
                else
                {
                    return Color.Transparent;
                }
            }
            set => OnPropertyChanged(nameof(LicenseBackgroundColor));
        }

        /// <summary>
        /// Read-only mirror of the truck's system odometer; 0 when there is no inspection or truck.
        /// </summary>
        public int OdometerSys
        {
            get
            {
                if (Inspection != null && Inspection.Truck != null)
                {
                    return Inspection.Truck.OdometerSys;
                }
                return 0;
            }
            set => OnPropertyChanged(nameof(OdometerSys));
        }

        public string OdometerEntry
        {
            get => _odometerEntry;
            // Empty input or "0" clears the box to "" and stores 0 on the truck. Other input is
            // parsed and clamped at 0. Because of that, a negative parse result displays "0"
            // rather than "", while a valid number is shown in its normalised integer form.
            set
            {
                if(String.IsNullOrEmpty(value) || value == "0")
                {
                    // With no truck, the entry is still kept for display but is not recorded
                    // anywhere on the inspection.
                    if (Inspection != null && Inspection.Truck != null)
                        Inspection.Truck.OdometerEntry = 0;
                    _odometerEntry = "";
                }
                else
                {
                    int odometerEntryInt = General.IntParseSafe(value);
                    if (odometerEntryInt < 0)
                    {
                        odometerEntryInt = 0;
                    }
                    if (Inspection != null && Inspection.Truck != null)
                        Inspection.Truck.OdometerEntry = odometerEntryInt;
                    _odometerEntry = odometerEntryInt.ToString();
                }
                OnPropertyChanged(nameof(OdometerEntry));
            }
        }

        public string DriversLicenseExpirationDate
        {
            get
            {
                // A null date string shows nothing, whereas an empty or unparseable one shows the
                // error text. Parsing and the short-date format both follow the device's current
                // culture.
                if ((Inspection != null) && (Inspection.OperationsData != null) && (Inspection.OperationsData.DriversLicenseExpirationDate != null))
                {
                    DateTime exp;
                    if (DateTime.TryParse(Inspection.OperationsData.DriversLicenseExpirationDate, out exp))
                        return exp.ToShortDateString();
                    return "No Data or Error Parsing";
                }
                else
                    return "";
            }
            set => OnPropertyChanged(nameof(DriversLicenseExpirationDate));
        }

        public string MedicalCardExpirationDate
        {
            get
            {
                // Same rules as DriversLicenseExpirationDate: null gives "", and an unparseable
                // string gives the error text.
                if ((Inspection != null) && (Inspection.OperationsData != null) && (Inspection.OperationsData.MedicalCardExpirationDate != null))
                {
                    DateTime exp;
                    if (DateTime.TryParse(Inspection.OperationsData.MedicalCardExpirationDate, out exp))
                        return exp.ToShortDateString();
                    return "No Data or Error Parsing";
                }
                else
                    return "";
            }
            set => OnPropertyChanged(nameof(MedicalCardExpirationDate));
        }

        public int ReeferHourMeter
        {
            get => _reeferHourMeter;
            // The value always goes into the field, so the form keeps what was typed. It is copied
            // onto the first trailer only when that trailer exists and is a reefer.
            // ReeferHourMeter2 and 3 do the same for indexes 1 and 2.
            set
            {
                if(Inspection != null && Inspection.Trailers != null && Inspection.Trailers.Count > 0 && Inspection.Trailers[0].IsReefer())
                {
                    Inspection.Trailers[0].ReeferHours = value;
                }
                _reeferHourMeter = value;
                OnPropertyChanged(nameof(ReeferHourMeter));
            }
        }

        public int ReeferHourMeter2
        {
            get => _reeferHourMeter2;
            set
            {
                if (Inspection != null && Inspection.Trailers != null && Inspection.Trailers.Count > 1 && Inspection.Trailers[1].IsReefer())
                {
                    Inspection.Trailers[1].ReeferHours = value;
                }
                _reeferHourMeter2 = value;
                OnPropertyChanged(nameof(ReeferHourMeter2));
            }
        }

        public int ReeferHourMeter3
        {
            get => _reeferHourMeter3;
            set
            {
                if (Inspection != null && Inspection.Trailers != null && Inspection.Trailers.Count > 2 && Inspection.Trailers[2].IsReefer())
                {
                    Inspection.Trailers[2].ReeferHours = value;
                }
                _reeferHourMeter3 = value;
                OnPropertyChanged(nameof(ReeferHourMeter3));
            }
        }
        #endregion


        public QualifyingInfoViewModel()
        {
            // Captures the global inspection once, so a later change to
            // Constants.CurrentInspection is not picked up by this instance.
            Inspection = Constants.CurrentInspection;
            UpdateUI();
            if (ShopInspection.Globals.Constants.TEST_MODE)
            {
                SetUnitsToHardCodedValues();
            }
        }

        private void UpdateUI()
        {
            // Trailer numbers are copied only for trailers that exist. With one trailer, for
            // example, Trailer2Number and Trailer3Number keep their previous values, which are
            // null on first load.
            if (Inspection != null)
            {
                UnitNumber = (Inspection.Truck != null) ? Inspection.Truck.UnitNumber : "";
                if (Inspection.Trailers != null)
                {
                    if (Inspection.Trailers.Count > 0)
                    {
                        TrailerNumber = Inspection.Trailers[0].TrailerNumber;
                    }

                    if (Inspection.Trailers.Count > 1)
                    {
                        Trailer2Number = Inspection.Trailers[1].TrailerNumber;
                    }

                    if (Inspection.Trailers.Count > 2)
                    {
                        Trailer3Number = Inspection.Trailers[2].TrailerNumber;
                    }
                }
                OrderNextStopLocation = "";
            }
        }

        private void SetUnitsToHardCodedValues()
        {
        }
    }
}
