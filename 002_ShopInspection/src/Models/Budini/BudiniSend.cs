/*
 * Outgoing payload holding a driver value and vehicles; VEHICLES starts empty, so callers can add
 * to it directly.
 */
using System.Collections.Generic;

namespace ShopInspection.Models.Budini
{
    public class BudiniSend
    {
        public BudiniSend()
        {
            VEHICLES = new List<BudiniSendVehicle>();
        }

        public string Driver { get; set; }

        public List<BudiniSendVehicle> VEHICLES { get; set; }
    }
}
