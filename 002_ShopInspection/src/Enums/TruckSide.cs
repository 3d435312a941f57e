/*
 * Front is 65740, and the rest follow consecutively up to All at 65744.
 */
namespace ShopInspection.Enums
{
    public enum TruckSide { Front = 65740, Rear, Passenger, Driver, All}
}
