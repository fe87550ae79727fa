/*
 * Optional reader settings: an order status, a nullable record count, and an order id.
 */
namespace ObviNo.Connectors45.OroCommerce.Entities
{
    public class ReaderOptions
    {
        public string OrderStatus { get; set; }

        public int? OrderRecordCount { get; set; }

        public string OrderId { get; set; }

    }
}
