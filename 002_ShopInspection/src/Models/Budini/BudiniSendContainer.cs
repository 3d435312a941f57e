/*
 * Wraps an outgoing payload under DATA, which starts null.
 */
namespace ShopInspection.Models.Budini
{
    public class BudiniSendContainer
    {
        public BudiniSend DATA { get; set; }
    }
}
