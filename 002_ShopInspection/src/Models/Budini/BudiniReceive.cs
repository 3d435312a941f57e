/*
 * Holds received vehicles; the constructor starts VEHICLES as an empty list rather than null.
 */
using System.Collections.Generic;

namespace ShopInspection.Models.Budini
{
    public class BudiniReceive
    {
        public BudiniReceive()
        {
            VEHICLES = new List<BudiniReceiveVehicle>();
        }

        public List<BudiniReceiveVehicle> VEHICLES { get; set; }
    }
}
