/*
 * Groups maintenance data: one truck PM service, a list of trailer PM services, and truck and
 * trailer campaign lists; none raise change notification.
 */
using System.Collections.Generic;
using ShopInspection.Models.Units.Services;

namespace ShopInspection.Models
{
    public class MaintenanceDataModel : BaseModel
    {
        public TruckPMService TruckPMServices {
            set; get;
        }
        public List<TrailerPMService> TrailerPMServices { set; get; }
        public List<Campaign> TruckCampaigns { set; get; }
        public List<Campaign> TrailerCampaigns { set; get; }
    }
}
