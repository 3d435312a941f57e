/*
 * One received vehicle with its ID and tire entries; TIRES starts as an empty list, not null.
 */
using System.Collections.Generic;

namespace ShopInspection.Models.Budini
{
    public class BudiniReceiveVehicle
    {
        public BudiniReceiveVehicle()
        {
            TIRES = new List<BudiniTire>();
        }

        public string VehicleID { get; set; }

        public List<BudiniTire> TIRES { get; set; }
    }
}
