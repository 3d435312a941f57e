/*
 * Holds a trailer's identity, service, campaign, tire and status data, which DryTrailerWC reads to
 * fill a work card. It does not derive from BaseModel, so property edits raise no PropertyChanged,
 * though the ObservableCollections still report adds and removes.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using ShopInspection.Globals;
using ShopInspection.Models.InspectionItems;
using ShopInspection.Models.Units.Services;

namespace ShopInspection.Models.Units
{
    public class Trailer
    {
        /// <summary>
        /// Kept out of JSON, so every deserialized copy starts with this set to false.
        /// </summary>
        [JsonIgnore]
        public bool ReviewWorkCardChecked = false;

        public string TrailerNumber { get; set; }
        public string LineOfBusiness { get; set; }
        public string TireConfigCode { get; set; }
        public ObservableCollection<TMTService> ServicesDue { set; get; }
        public ObservableCollection<TrailerPMService> Services { get; set; }
        public ObservableCollection<Campaign> Campaigns { set; get; }
        public ObservableCollection<Tire> Tires { get; set; }
        public int ReeferHours { get; set; }
        public String AnnualDue { set; get; }
        public bool ATISystem { get; set; }
        public bool SpareTire = Constants.CAN_HAVE_SPARE_TIRE_DEFAULT;
        public String Status { get; set; }
        public int WorkPendings { get; set; }
        public int OTRRoCountSinceLastPM { get; set; }
        public string VIN { set; get; }
        /// <summary>
        /// Creates all four collections so callers can add items and read Count without a null
        /// check.
        /// </summary>
        public Trailer()
        {
            Services = new ObservableCollection<TrailerPMService>();
            ServicesDue = new ObservableCollection<TMTService>();
            Campaigns = new ObservableCollection<Campaign>();
            Tires = new ObservableCollection<Tire>();
        }

        /// <summary>
        /// The comparison is exact and case-sensitive: "reefer" or "Reefer " returns false.
        /// </summary>
        internal bool IsReefer()
        {
            return this.LineOfBusiness == "Reefer";
        }
    }
}
