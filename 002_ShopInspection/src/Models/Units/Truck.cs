/*
 * Holds a truck's identity, odometer, service, campaign, tire and status data, and HasSpare
 * reports whether a spare position is present. Unlike Trailer it derives from BaseModel, yet none
 * of its setters raise PropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using ShopInspection.Models.Units.Services;
using Newtonsoft.Json;

namespace ShopInspection.Models.Units
{
    public class Truck : BaseModel
    {
        [JsonIgnore]
        public bool ReviewWorkCardChecked = false;

        public String UnitNumber { set; get; }
        public String SecurityCode { set; get; }
        public String Make { set; get; }
        public String Model { set; get; }
        public String VIN { set; get; }
        public String EngineSerialNum { set; get; }
        public String Age { set; get; }
        public String InService { set; get; }
        public String TireConfigCode { set; get; }
        public int OdometerSys { set; get; }
        public int OdometerEntry { set; get; }
        public TruckPMService Service { set; get; }
        public ObservableCollection<TMTService> ServicesDue { set; get; }
        public bool ATISystem { set; get; }
        public bool SpareTire = Globals.Constants.CAN_HAVE_SPARE_TIRE_DEFAULT;
        public String Status { get; set; }
        public int WorkPendings { get; set; }
        public int OTRRoCountSinceLastPM { get; set; }
        public ObservableCollection<Campaign> Campaigns { set; get; }
        public ObservableCollection<Tire> Tires { get; set; }

        /// <summary>
        /// Only ServicesDue is created here; Campaigns and Tires stay null until assigned, which is
        /// why HasSpare checks Tires for null.
        /// </summary>
        public Truck()
        {
            this.ServicesDue = new ObservableCollection<TMTService>();
        }

        /// <summary>
        /// Returns true at the first tire with Axle 0 and Seq 0 and stops scanning there. For
        /// example, tires at (1,1) and (0,0) give true, and an empty or null list gives false.
        /// </summary>
        public bool HasSpare()
        {
            bool result = false;
            if (this.Tires != null)
            {
                foreach (var tire in Tires)
                {
                    if (tire.Axle == 0 && tire.Seq == 0)
                    {
                        result = true; break;
                    }
                }
            }
            return result;
        }
    }
}
