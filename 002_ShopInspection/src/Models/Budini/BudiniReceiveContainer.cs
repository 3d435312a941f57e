/*
 * Wraps a received payload under a single DATA property, which starts null.
 */
namespace ShopInspection.Models.Budini
{
    public class BudiniReceiveContainer
    {
        

        public BudiniReceive DATA { get; set; }
    }
}
