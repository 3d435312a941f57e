/*
 * Describes a stop's city, state and time, with the time kept as text.
 */
namespace ShopInspection.Models
{
    public class OrderStop: BaseModel
    {
        public string LocationCity { set; get; }
        public string LocationState { set; get; }
        public string DateTime { set; get; }
    }
}
