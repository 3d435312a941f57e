/*
 * Plain holder of five per-vehicle string values for sending; none has a default.
 */
namespace ShopInspection.Models.Budini
{
    public class BudiniSendVehicle
    {
        public string VehicleID { get; set; }
        public string VehicleType { get; set; }
        public string Odometer { get; set; }
        public string ATI { get; set; }
        public string VIN { get; set; }
    }
}
